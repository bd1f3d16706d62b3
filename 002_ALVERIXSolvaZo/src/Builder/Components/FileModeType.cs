/*
 * Declares builder contracts with no behavior of their own: callback interfaces for build and
 * export stages, refresh hooks that take an upload flag, file-selection delegates, format and
 * alignment enums, and a generic pair holding a found object with its path.
 */
using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public interface IExportable
    {
        void SetFilePath(bool isUpload);
    }

    public interface IBuildProcessInitHandler
    {
        void OnBuildProcessInit();
    }

    public interface IBuildProcessFailHandler
    {
        void OnBuildProcessFail();
    }

    public interface IExportProcessFailHandler
    {
        void OnExportProcessFail();
    }

    public interface IBuildProcessEndHandler
    {
        void OnBuildProcessEnd();
    }

    public interface IExportProcessEndHandler
    {
        void OnExportProcessEnd();
    }

    public interface IBuildProcessBeginHandler
    {
        void OnBuildProcessBegin();
    }

    public interface IClickable
    {
        void SetLatestInfo(bool isUpload);

        object GetContents();
    }

    public interface IHavingShowFlag
    {
        void CollectShowFlags();
    }

    public interface ISpawn
    {
        void SetLatestInfo();
    }

    public delegate void OnSelectFile(UnityEngine.Object file);
    /// <summary>
    /// Takes the asset path and the loaded object together, whereas FileNameFilter below is given
    /// only the path string.
    /// </summary>
    public delegate bool FileFilter(string path, UnityEngine.Object obj);
    public delegate bool FileNameFilter(string path);

    public enum FileModeType
    {
        heo,
        vrm,
        hrm,
        glb
    }

    public enum AvatarFileMode
    {
        VRM,
        HRM
    }

    /// <summary>
    /// Visible only inside this assembly; pairs a found object of type T with the path it was found
    /// at.
    /// </summary>
    internal struct SearchedFileInfo<T>
    {
        internal T obj;
        internal string path;
    }

    public enum TextAlignment
    {
        LT,
        CT,
        RT,
        LM,
        CM,
        RM,
        LB,
        CB,
        RB
    }
}

/*
 * Declares builder item contracts: refresh hooks that take an upload flag, layout drawing for
 * motions and avatars, preview hide and show calls around a build, and an item with a settable
 * priority that lists its model's components.
 */
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public interface IJsonable
    {
        void SetLatestJsonableValue(bool isUpload);
    }

    public interface IMotion
    {
        void ShowComponentLayout();
    }

    public interface IAvatar
    {
        void ShowComponentLayout();
    }

    public interface IHavingNameplateList
    {
        void SetLatestInfo(bool isUpload);
    }

    public interface IHavingClickable
    {
        void CollectClickables(bool isUpload);
    }

    public enum ObjectMode
    {
        None,
        Pose,
        Motion
    }

    /// <summary>
    /// Unity's API updater and serializer use MovedFrom to map references stored under the given
    /// old namespace onto this type; here the old and new namespaces are the same string.
    /// </summary>
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    public interface IPreview
    {
        void OnBuildingHidePreviewObject();
        void OnBuildShowPreviewObject();
    }

    public interface IItem
    {
        int Priority { get; set; }

        void SetLatestInfo(bool isUpload);

        List<string> GetComponentsInModel();
    }
}

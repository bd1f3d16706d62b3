/*
 * Contract for an object that creates, force-draws and destroys a scene preview and reports
 * whether it is drawing.
 */
namespace ALVERIX.SolvaZo.Components
{
    public interface IScenePreviewHandler
    {
        bool Drawing { get; }

        void CreateScenePreviewIfNeeded();

        void DestroyScenePreview();

        void ForceDrawScenePreview();
    }
}

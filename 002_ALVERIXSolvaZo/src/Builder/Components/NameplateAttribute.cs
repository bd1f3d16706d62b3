/*
 * Tags a nameplate class with its type label and optional settings: a count limit and method names
 * held as strings.
 */
using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Limited to classes and not inherited, so a subclass needs its own tag.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class , Inherited = false)]
    public class NameplateAttribute : Attribute
    {
        public string NameplateType;
        public int MaxCount = 0;
        public string BuildExportMethodName = "";
        public string UploadExportMethodName = "";
        public string SetImageViewerTexture = "";
        public NameplateAttribute(string nameplateType)
        {
            NameplateType = nameplateType;
        }
    }
}

// Stand-in for the Unity editor's main toolbar (UnityEditor.Toolbar, internal to Unity): one toolbar object whose element tree (m_Root)
// holds the zones Unity's has; extensions add their elements to them. It is laid out as on a 1600-pixel-wide editor window.
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityEditor
{
    internal sealed class Toolbar : ScriptableObject
    {
        static Toolbar instance;
        VisualElement m_Root;

        /// <summary>The editor's toolbar, made on first use; the host makes it when the editor starts.</summary>
        internal static Toolbar Open()
        {
            if (instance) return instance;
            instance = CreateInstance<Toolbar>();
            instance.name = "Toolbar";
            instance.hideFlags = HideFlags.DontSave;
            var root = new VisualElement { name = "ToolbarRoot" };
            root.style.width = 1600;
            root.style.flexDirection = FlexDirection.Row;
            foreach (var zone in new[] { "ToolbarZoneLeftAlign", "ToolbarZonePlayMode", "ToolbarZoneRightAlign" })
            {
                var z = new VisualElement { name = zone };
                z.style.width = new Length(zone == "ToolbarZonePlayMode" ? 10 : 45, LengthUnit.Percent);
                root.Add(z);
            }
            instance.m_Root = root;
            return instance;
        }

        /// <summary>Adds the toolbar's elements to the screen being drawn (`window Toolbar`).</summary>
        internal void Record() => m_Root.Record();
    }
}

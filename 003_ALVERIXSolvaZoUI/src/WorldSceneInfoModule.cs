/*
 * Tracks whether each of two scene-info kinds is visible, starting from EditorPrefs values stored
 * under the enum names and defaulting to true. SetVisibility updates the flag, saves it and raises
 * OnVisibilityChanged. ToggleVisibility flips the flag in memory only, with no save and no event.
 * SetIcons must run before GetIcon, because _infoIcons stays null until then.
 * ShowConfigurationPopup places the popup at Event.current's mouse position, so it can only be
 * called while a GUI event is being processed.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class WorldSceneInfoModule
    {
        public enum InformationType
        {
            TextureSize,
            TriangleNumbers
        }

        /// <summary>
        /// These values are read from EditorPrefs once, when the instance is built; changes made
        /// elsewhere later are not picked up.
        /// </summary>
        private readonly Dictionary<InformationType, bool> _infoToggles = new()
        {
            { InformationType.TextureSize, EditorPrefs.GetBool(InformationType.TextureSize.ToString(), true) },
            { InformationType.TriangleNumbers, EditorPrefs.GetBool(InformationType.TriangleNumbers.ToString(), true) }
        };

        private Dictionary<InformationType, Texture2D> _infoIcons;

        public event Action OnVisibilityChanged;

        public void SetIcons()
        {
            _infoIcons = new Dictionary<InformationType, Texture2D>
            {
                { InformationType.TextureSize, EditorGUIUtility.IconContent("d_Image Icon").image as Texture2D },
                { InformationType.TriangleNumbers, EditorGUIUtility.IconContent("d_PolygonCollider2D Icon").image as Texture2D },
            };
        }

        public void SetVisibility(InformationType type, bool visibility)
        {
            _infoToggles[type] = visibility;
            EditorPrefs.SetBool(type.ToString(), visibility);
            OnVisibilityChanged?.Invoke();
        }

        public bool IsVisible(InformationType type)
        {
            // Both enum values are always in the dictionary, so the EditorPrefs fallback only runs
            // for a type missing from it.
            return _infoToggles.ContainsKey(type) ? _infoToggles[type] : EditorPrefs.GetBool(type.ToString(), true);
        }

        public void ToggleVisibility(InformationType type)
        {
            // This change is not written to EditorPrefs and raises no event, so listeners and the
            // next session do not see it.
            _infoToggles[type] = !_infoToggles[type];
        }

        public void ShowConfigurationPopup()
        {
            PopupWindow.Show(new Rect(Event.current.mousePosition, Vector2.zero), new WorldSceneInfoPopupContent(this));
        }

        public Texture2D GetIcon(InformationType type)
        {
            // Returns null for a type with no icon. Calling this before SetIcons throws, because
            // _infoIcons is still null.
            return _infoIcons.ContainsKey(type) ? _infoIcons[type] : null;
        }
    }
}

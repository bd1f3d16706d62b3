/*
 * Provides the base type for settings pages and the GUIAction record. A GUIAction pairs a keyword
 * tag with a draw callback and optional enable and disable callbacks. Subclasses set Title and
 * Icon, add GUIActions in their constructors, and override OnEnable, OnDisable and OnGUI as
 * needed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ALVERIX.SolvaZo.UI
{
    public class GUIAction
    {
        public string Tag { get; set; }
        public Action GUIFunction { get; set; }
        public Action OnEnable { get; set; }
        public Action OnDisable { get; set; }

        /// <summary>
        /// Both lifecycle callbacks default to null, so callers must check for null before invoking
        /// them.
        /// </summary>
        public GUIAction(string tag, Action guiFunction, Action onEnable = null, Action onDisable = null)
        {
            Tag = tag;
            GUIFunction = guiFunction;
            OnEnable = onEnable;
            OnDisable = onDisable;

        }
    }
    public abstract class Setting
    {
        public string Title { get; set; }
        public Texture2D Icon { get; set; }
        public List<GUIAction> GUIActions { get; set; }
        public Pane RightPane { get; set; }

        public virtual void OnEnable()
        {
        }
        public virtual void OnDisable()
        {
        }
        public virtual void OnGUI()
        {
        }

        public Setting()
        {
            // Both constructors create the list, so subclass constructors, which run after this
            // one, can add to GUIActions right away.
            GUIActions = new List<GUIAction>();
        }
        public Setting(Pane rightPane)
        {
            GUIActions = new List<GUIAction>();
            RightPane = rightPane;
        }

    }
}

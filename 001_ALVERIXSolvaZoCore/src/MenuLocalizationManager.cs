/*
 * Keeps a list of wanted menu items and mirrors it into the editor menu through
 * MenuLocalizationHelper. Add and Remove change only that list unless forceUpdate is set. Update
 * removes every entry it registered last time and registers the current list again, so the
 * helper's menu always matches the list after each Update.
 */
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Core
{
    public static class MenuLocalizationManager
    {
        private struct MenuItem
        {
            public string menupath;
            public string name;
            public string shortcut;
            public bool isChecked;
            public int priority;
            public System.Action execute;
            public System.Func<bool> validate;
        }

        /// <summary>
        /// Full paths (menupath + name) registered with the helper by the last Update, kept so they
        /// can be removed later.
        /// </summary>
        private static readonly List<string> currentMenuNames = new List<string>();
        private static readonly List<MenuItem> menuItems = new List<MenuItem>();

        public static void Add(string menupath, string name, string shortcut, bool isChecked, int priority, System.Action execute, System.Func<bool> validate = null, bool forceUpdate = false)
        {
            // Declared without new, so every field must be assigned before the struct is used,
            // which the lines below do.
            MenuItem menuItem;
            menuItem.menupath = menupath;
            menuItem.name = name;
            menuItem.shortcut = shortcut;
            menuItem.isChecked = isChecked;
            menuItem.priority = priority;
            menuItem.execute = execute;
            menuItem.validate = validate;
            menuItems.Add(menuItem);
            if (forceUpdate)
                Update();
        }

        public static void Remove(string name, bool forceUpdate = false)
        {
            // Matches on name only, not on the full path, and removes just the first match.
            var index = menuItems.FindIndex(x => x.name == name);
            if (index >= 0)
            {
                menuItems.RemoveAt(index);
            }
            if (forceUpdate)
                Update();
        }

        /// <summary>
        /// Also removes the top-level menu root, the text before the first "/", for paths under
        /// SolvaZo. Afterwards both lists are empty.
        /// </summary>
        public static void RemoveAll()
        {
            foreach(var menuName in currentMenuNames)
            {
                MenuLocalizationHelper.RemoveMenuItem(menuName);
                // For "SolvaZo/Tutorials/ Intro", the root "SolvaZo" is removed as well.
                if (menuName.Contains("SolvaZo/"))
                {
                    MenuLocalizationHelper.RemoveMenuItem(menuName.Substring(0, menuName.IndexOf("/")));
                }
            }
            currentMenuNames.Clear();
            menuItems.Clear();
            MenuLocalizationHelper.Update();
        }

        public static void Update()
        {
            currentMenuNames.ForEach(x => MenuLocalizationHelper.RemoveMenuItem(x));
            currentMenuNames.Clear();
            menuItems.ForEach(x =>
            {
                // Path and name are joined directly: "SolvaZo/Tools/" with "Build" gives
                // "SolvaZo/Tools/Build".
                MenuLocalizationHelper.AddMenuItem(x.menupath + x.name, x.shortcut, x.isChecked, x.priority, x.execute, x.validate);
                currentMenuNames.Add(x.menupath + x.name);
            });
            MenuLocalizationHelper.Update();
        }
    }
}

/*
 * Holds the menu path, translation key, shortcut, checked state and priority that turn a static
 * method into a localized menu item.
 */
using System;
namespace ALVERIX.SolvaZo.Core
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class LocalizedMenuItemAttribute : Attribute
    {
        /// <summary>
        /// Joined to the translated Name with no separator, so the path needs its own trailing "/".
        /// </summary>
        public string MenuPath { get; private set; }
        public string Name { get; private set; }
        public string Shortcut { get; private set; }
        public bool IsChecked { get; private set; }
        public int Priority { get; private set; }

        public LocalizedMenuItemAttribute(string menupath, string name, string shortcut = "", bool isChecked = false, int priority = 0)
        {
            this.MenuPath = menupath;
            this.Name = name;
            this.Shortcut = shortcut;
            this.IsChecked = isChecked;
            this.Priority = priority;
        }
    }

}

/*
 * Adds and removes editor menu items at runtime, and redraws the menus, by calling non-public
 * static methods of Menu and EditorUtility through reflection. Each method is looked up again on
 * every call. If the lookup returns null, the ?. turns the call into a no-op rather than an error.
 * The argument arrays must match the internal method signatures in order and type.
 */
using System.Reflection;
using UnityEditor;

namespace ALVERIX.SolvaZo.Core
{
    public static class MenuLocalizationHelper
    {
        /// <summary>
        /// メニューアイテムを動的に追加
        /// </summary>
        /// <param name="name">メニューアイテム名</param>
        /// <param name="shortcut">ショートカット</param>
        /// <param name="isChecked">チェックされているかどうか</param>
        /// <param name="priority">表示順序</param>
        /// <param name="execute">実行する内容</param>
        /// <param name="validate">実行するかどうか</param>
        public static void AddMenuItem(string name, string shortcut, bool isChecked, int priority, System.Action execute, System.Func<bool> validate)
        {
            // Arguments are passed in the order name, shortcut, checked, priority, execute,
            // validate.
            MethodInfo _menuInfo = typeof(Menu).GetMethod("AddMenuItem", BindingFlags.NonPublic | BindingFlags.Static);
            _menuInfo?.Invoke(null, new object[] { name, shortcut, isChecked, priority, execute, validate });
        }

        /// <summary>
        /// メニューアイテムを動的に削除
        /// </summary>
        /// <param name="name">削除するメニューアイテム名</param>
        public static void RemoveMenuItem(string name)
        {
            MethodInfo _menuInfo = typeof(Menu).GetMethod("RemoveMenuItem", BindingFlags.NonPublic | BindingFlags.Static);
            _menuInfo?.Invoke(null, new object[] { name });
        }

        /// <summary>
        /// Call after adding or removing items so the menu bar shows the change.
        /// </summary>
        public static void Update()
        {
            MethodInfo _editorInfo = typeof(EditorUtility).GetMethod("Internal_UpdateAllMenus", BindingFlags.NonPublic | BindingFlags.Static);
            _editorInfo?.Invoke(null, null);
        }
    }
}

// Stand-in for UnityEditor.ScriptableSingleton<T>: one instance per editor session, made on first use.
using UnityEngine;

namespace UnityEditor
{
    public class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        private static T s_instance;

        public static T instance => s_instance != null ? s_instance : (s_instance = CreateInstance<T>());
    }
}

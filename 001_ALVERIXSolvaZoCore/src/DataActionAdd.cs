/*
 * Small editor window for entering an integer and a string and sending them as one object to the
 * "DataAction" path through FirebaseDatabaseHelper.SaveAsync, which applies the analytics consent
 * check first.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public class DataActionAdd : EditorWindow
    {
        private class MyData
        {
            public int Value;
            public string Data;
        }

        private readonly DataActionAdd.MyData _data = new DataActionAdd.MyData();

        public void OnGUI()
        {
            _data.Value = EditorGUILayout.IntField("Value", _data.Value);
            _data.Data = EditorGUILayout.TextField("Data", _data.Data);

            if (GUILayout.Button("Add"))
            {
                // The save is not awaited, so the button returns at once and its result is
                // ignored.
                FirebaseDatabaseHelper.SaveAsync("DataAction", _data);
            }
        }

        public static void Init()
        {
            DataActionAdd window = GetWindow<DataActionAdd>();
            window.titleContent = new GUIContent("Add Data Action");
            window.Show();
        }
    }
}

/*
 * Editor window that lets the user pick one string from a list and returns the choice as an
 * awaitable task.
 */
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;

public class FileDeploymentConfigSelectionWindow : EditorWindow
{
    private string[] _options;
    private int _selectedIndex;
    private TaskCompletionSource<string> _tcs;

    /// <summary>
    /// The returned task completes only when the button is pressed. assetsList needs at least one
    /// entry, because the button reads _options[_selectedIndex] directly.
    /// </summary>
    public static Task<string> ShowWindowAsync(string[] assetsList)
    {
        var tcs = new TaskCompletionSource<string>();
        var window = CreateInstance<FileDeploymentConfigSelectionWindow>();
        window._tcs = tcs;
        window.titleContent = new GUIContent("Choose existing FileDeploymentConfig from list");
        window._options = assetsList;
        window.Show();
        return tcs.Task;
    }

    private void OnGUI()
    {
        GUILayout.Label("Choose existing asset:", EditorStyles.boldLabel);

        _selectedIndex = EditorGUILayout.Popup(_selectedIndex, _options);

        if (GUILayout.Button("Select and continue"))
        {
            var selectedValue = _options[_selectedIndex];
            _tcs?.SetResult(selectedValue);
            Close();
        }
    }
}

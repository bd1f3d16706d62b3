/*
 * Builds the package info page, which shows release notes for a selected package version in the
 * user's language. OnEnable takes the installed version from the package that contains this
 * assembly. It then starts an async download of a docs index and uses every "vX.Y" it finds to
 * replace the built-in version list. On every call, DrawPackageInfo rebuilds the changelog URL
 * from the version and the language code. When _infoDownloaded is false it starts a coroutine,
 * pumped by EditorApplication.update, that downloads the markdown into _changeLog for the text
 * box. Picking another version or switching TranslationSettings.Language clears _infoDownloaded,
 * so the next frame fetches again.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.UI
{
    using Version = ALVERIX.SolvaZo.Core.Version;

    public class PackageInfoSetting : Setting
    {
        /// <summary>
        /// Base of each release-note URL. The full address is built as
        /// "{base}-{version}.{language}.md".
        /// </summary>
        private static readonly string ChangeLogUrlBase = WebServiceUrl.Map("https://docs.example/sdk-documents/master/docs/releasenote/releasenote");
        /// <summary>
        /// Docs index that FetchVersions downloads and ParseVersions scans for version numbers.
        /// </summary>
        private static readonly string MkDocUrl = WebServiceUrl.Map("https://docs.example/sdk-documents/master/mkdocs.yml");

        /// <summary>
        /// Used when no package info is found for this assembly.
        /// </summary>
        private Version _version = new Version("4.1");
        
        /// <summary>
        /// Popup position within _versions. DrawPackageInfo recomputes it from _version on every
        /// frame.
        /// </summary>
        private int _index;

        /// <summary>
        /// Built-in list, newest first, shown until FetchVersions succeeds. It stays in place if
        /// the fetch throws.
        /// </summary>
        private Version[] _versions =
        {
            new Version("13.4"),
            new Version("13.3"),
            new Version("13.2"),
            new Version("13.1"),
            new Version("13.0"),
            new Version("12.3"),
            new Version("9.0"),
            new Version("8.0"),
            new Version("4.1"),
            new Version("4.0"),
            new Version("3.9"),
            new Version("3.8"),
            new Version("3.7"),
            new Version("3.6"),
            new Version("3.5"),
            new Version("3.4"),
            new Version("3.3"),
            new Version("3.2")
        };

        private readonly PackageInfo _packageInfo;
        
        private readonly List<UnityEditor.PackageManager.UI.Sample> _sampleList = new List<UnityEditor.PackageManager.UI.Sample>();

        private Vector2 _scrollPosition;
        private Vector2 _scrollChangeLogPosition;
        private string _changeLogUrl;
        private string _changeLog;
        /// <summary>
        /// Request currently in flight. StartRequest assigns it and the success callback reads its
        /// downloaded text.
        /// </summary>
        private UnityWebRequest _request;
        private string _selectLanguage = "en";
        private TranslationSettings _settings;
        /// <summary>
        /// When false, the next DrawPackageInfo call starts a new changelog download.
        /// </summary>
        private bool _infoDownloaded = false;
        /// <summary>
        /// Language seen on the previous SetLanguageCode call, used to detect a language switch.
        /// </summary>
        private SystemLanguage _oldLanguage;
        
        public PackageInfoSetting()
        {
            Title = TranslationDatabase.GetTranslation("Setting_PackageInfo");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_package@2x.png");
            
            GUIActions.Add(new GUIAction(
                $"Package Info,\u3000パッケージ情報, Latest Update, 最新アップデート, Log Version, ログバージョン",
                DrawPackageInfo
            ));
        }

        /// <summary>
        /// OnEnable returns at the first await, so frames drawn before the fetch completes use the
        /// built-in list.
        /// </summary>
        public override async void OnEnable()
        {
            _infoDownloaded = false;
            PackageInfo packageInfo = PackageInfo.FindForAssembly(typeof(PackageInfoSetting).Assembly);
            // The version string is parsed only when a package was found; otherwise the field
            // keeps its previous value.
            if (packageInfo != null) _version = new Version(packageInfo.version);

            SetLanguageCode();

            try
            {
                _versions = await FetchVersions();
                // Gives -1 when the installed version is not in the fetched list; DrawPackageInfo
                // then falls back to 13.4.
                _index = Array.IndexOf(_versions, _version);
            }
            catch (Exception e)
            {
                // Only the message is logged, and the built-in list stays.
                Debug.LogError(e.Message);
            }
        }

        public override void OnGUI()
        {
            using (var scrollView = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = scrollView.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("Setting_PackageInfo"));

                DrawPackageInfo();

                EditorGUILayout.Space();
            }
        }


        public void DrawPackageInfo()
        {
            // Runs every frame, so a language change in TranslationSettings is noticed and
            // triggers a new download.
            UpdateChangelogURL();

            if (!_infoDownloaded)
            {
                // The flag is set before the request starts so that later frames do not start
                // duplicate downloads.
                _infoDownloaded = true;
                StartBackgroundTask(StartRequest(() =>
                {
                    // Runs inside StartRequest's using block, before the request is disposed. An
                    // empty body keeps the changelog already shown.
                    string _text = _request.downloadHandler.text;
                    
                    if (!string.IsNullOrEmpty(_text))
                    {
                        _changeLog = @_text;
                    }
                }));
            }
            
            Label.Header1(TranslationDatabase.GetTranslation("ControlPanel_LatestUpdate"));

            using(new EditorGUILayout.HorizontalScope())
            {

                EditorGUI.BeginChangeCheck();
                GUILayout.Label(TranslationDatabase.GetTranslation("ControlPanel_LogVersion"));
                // Recomputed from _version so the popup follows a list that FetchVersions has
                // replaced.
                _index = Array.IndexOf(_versions, _version);
                _index = EditorGUILayout.Popup(_index, _versions.Select(x => x.PopupValue).ToArray(), GUILayout.Width(70));

                // An index outside the list, such as -1 when _version is missing from it, falls
                // back to version 13.4.
                if (_index >= 0 && _index < _versions.Length)
                {
                    _version = _versions[_index];
                }
                else
                {
                    _version = new Version("13.4");
                }
                
                if (EditorGUI.EndChangeCheck())
                {
                    // Rebuilds the URL and clears the flag so the notes for the newly chosen
                    // version download on the next frame.
                    _changeLogUrl = string.Format("{0}-{1}.{2}.md", ChangeLogUrlBase, _version,_selectLanguage);
                    _infoDownloaded = false;
                }

                GUILayout.FlexibleSpace();
            }
            
            Label.LabelTextbox(_changeLog, new []
            {
                GUILayout.ExpandHeight(true),
                GUILayout.ExpandWidth(true),
            });
        }

        /// <summary>
        /// The using block disposes the request only after the callback runs, so the callback can
        /// still read the response text.
        /// </summary>
        private IEnumerator StartRequest(Action success = null)
        {
            using (_request = UnityWebRequest.Get(_changeLogUrl))
            {
                yield return _request.SendWebRequest();

                // StartBackgroundTask only advances one step per editor tick and ignores what is
                // yielded, so this loop is what actually waits for completion.
                while (!_request.isDone)
                    yield return null;

                if (success != null)
                    success();
            }
        }

        /// <summary>
        /// Drives an IEnumerator outside play mode by calling MoveNext once per
        /// EditorApplication.update tick. The callback removes itself when the enumerator ends or
        /// throws, and calls end in both cases. closureCallback is declared before it is assigned
        /// so the lambda can refer to itself when unsubscribing.
        /// </summary>
        public static void StartBackgroundTask(IEnumerator update, Action end = null)
        {
            EditorApplication.CallbackFunction closureCallback = null;

            closureCallback = () =>
            {
                try
                {
                    if (update.MoveNext() == false)
                    {
                        if (end != null)
                            end();
                        EditorApplication.update -= closureCallback;
                    }
                }
                catch (Exception ex)
                {
                    if (end != null)
                        end();
                    Debug.LogException(ex);
                    EditorApplication.update -= closureCallback;
                }
            };

            EditorApplication.update += closureCallback;
        }
        
        
        private void UpdateChangelogURL()
        {
            SetLanguageCode();
            // For example, with Japanese selected, the language part of the URL is "ja".
            _changeLogUrl = string.Format("{0}-{1}.{2}.md", ChangeLogUrlBase,_version, _selectLanguage);
        }

        private void SetLanguageCode()
        {
            _settings = TranslationSettings.instance;
            // Only English and Japanese are mapped; every other language uses "en".
            switch (_settings.Language)
            { 
                case SystemLanguage.English:
                    _selectLanguage = "en";
                    break;
                case SystemLanguage.Japanese:
                    _selectLanguage = "ja";
                    break;
                default:
                    _selectLanguage = "en";
                    break;
            }

            // A language switch resets the flag so the release notes are fetched again in the new
            // language.
            if (_oldLanguage != _settings.Language)
            {
                _infoDownloaded = false;
            }
            
            _oldLanguage = _settings.Language;
        }
        
        /// <summary>
        /// Polls the operation every 100 ms rather than blocking the editor, then parses the body
        /// once it is done.
        /// </summary>
        private async Task<Version[]> FetchVersions()
        {
            using (var _request = UnityWebRequest.Get(MkDocUrl))
            {
                UnityWebRequestAsyncOperation operation = _request.SendWebRequest();

                while (!operation.isDone)
                {
                    await Task.Delay(100);
                }

                return ParseVersions(_request.downloadHandler.text);
            }
        }
        
        
        private Version[] ParseVersions(string mkdocsContent)
        {
            // The capture group holds the digits after "v", so "v13.4" gives "13.4". Duplicates
            // are kept, and a text with no matches produces an empty array.
            MatchCollection matches = Regex.Matches(mkdocsContent, @"v([0-9]+\.[0-9]+)");
            List<Version> versions = new List<Version>();
            foreach (Match match in matches)
            {
                versions.Add(new Version(match.Groups[1].Value));
            }

            return versions.ToArray();
        }
    }
}

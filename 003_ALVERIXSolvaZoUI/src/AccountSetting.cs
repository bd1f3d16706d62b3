/*
 * Shows the signed-in user's account in an editor settings page: a circular avatar with a ring
 * frame, the user name, one line per license with its plan name, and a centred login or logout
 * button. The constructor builds a first icon from a placeholder asset, and OnGUI then swaps in
 * the downloaded user icon once at enable time, again whenever the icon cache is empty, and again
 * whenever the login state changes. Texts come from TranslationSettings and TranslationDatabase.
 * User and LoginManager supply the data and the login actions.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;
using System.IO;

namespace ALVERIX.SolvaZo.UI
{
    public class AccountSetting : Setting
    {
        /// <summary>
        /// Fixed size in pixels of the login/logout button, used for both states despite the name.
        /// </summary>
        static readonly float s_logoutButtonWidth = 200f;

        static readonly float s_logoutButtonHeight = 50f;

        /// <summary>
        /// File name of the ring frame, joined with the icon folder path in GetIconFrame.
        /// </summary>
        static readonly string s_iconPath = "ring.png";

        // 赤背景色
        static readonly Color s_bgRedColor = new Color(
            0.9f,
            0.3f,
            0.3f,
            1.0f);

        /// <summary>
        /// Caches the frame texture so GetIconFrame loads the asset only while this field is null.
        /// </summary>
        Texture2D _iconFrame;

        Vector2 _scrollPosition;

        /// <summary>
        /// Static, so every AccountSetting instance shares one icon and a load started by any of
        /// them replaces it for all.
        /// </summary>
        static Texture2D _cacheIcon;

        /// <summary>
        /// Last login state seen by OnGUI; a difference from LoginManager.isLogin triggers one icon
        /// reload. It starts false, so the first frame drawn while logged in reloads too.
        /// </summary>
        private bool _isLogined;

        public AccountSetting()
        {
            var icond = new GUIContent();
            // The placeholder is cropped at once, so the page has a round icon before any user
            // icon has loaded.
            Texture2D texture2D = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetUserIconPlaceholderPath);
            _cacheIcon = this.CropToCircle(texture2D);
            _iconFrame = GetIconFrame();
            icond.image = _cacheIcon;

            var settings = TranslationSettings.instance;
            var titleFilter = new Dictionary<SystemLanguage, string>
            {
                { SystemLanguage.Japanese, User.name_ja },
                { SystemLanguage.English, User.name_en },
            };
            // The language lookups here and in the draw methods only have Japanese and English
            // keys, so any other setting makes the indexer throw KeyNotFoundException.
            Title = titleFilter[settings.Language];
            Icon = _cacheIcon;

            // The first argument is a comma-separated list of search words in both languages,
            // paired with the draw method for this page.
            GUIActions.Add(new GUIAction("account, アカウント, user,　ユーザー, login, ログイン, logout,　ログアウト", DrawAccountComponents));
        }

        public override void OnEnable()
        {
            // The load is started without awaiting; Icon is set to whatever is cached now, which
            // may still be the placeholder.
            LoadIconImageAsync().Forget();
            Icon = _cacheIcon;
        }

        public override void OnGUI()
        {
            // Retries the load when no icon is cached yet.
            if (_cacheIcon == null)
            {
                LoadIconImageAsync().Forget();
            }
            // Reloading on a login change lets the icon follow the account that is now signed in.
            if (_isLogined != LoginManager.isLogin)
            {
                _isLogined = LoginManager.isLogin;
                LoadIconImageAsync().Forget();
            }

            // The scroll position is read back each frame so user scrolling persists between
            // repaints.
            using var scrollView = new EditorGUILayout.ScrollViewScope(_scrollPosition);
            _scrollPosition = scrollView.scrollPosition;

            Label.Title(TranslationDatabase.GetTranslation("AccountWindow_Title"));
            DrawAccountComponents();
            EditorGUILayout.Space();
        }

        GUIStyle GetLoginBtnStyle()
        {
            return new GUIStyle(GUI.skin.button)
            {
                fontSize = 24,
            };
        }

        /// <summary>
        /// Lays out the icon beside the name and license lines, then puts the button below them.
        /// </summary>
        public void DrawAccountComponents()
        {
            var iCond = new GUIContent();
            EditorGUILayout.BeginHorizontal();
            {
                var iCon = new GUIContent(_cacheIcon);
                var iConF = new GUIContent(GetIconFrame());
                // Icon and frame share one 64x64 rect, and the frame is drawn second so it lies on
                // top of the round icon.
                var rect = EditorGUILayout.GetControlRect(GUILayout.Height(64), GUILayout.Width(64));
                EditorGUI.LabelField(rect, iCon);
                EditorGUI.LabelField(rect, iConF);
                EditorGUILayout.BeginVertical();
                {
                    this.DrawUserName();
                    this.DrawLabelAndLicensePlanName();
                }
                EditorGUILayout.EndVertical();
            }
            EditorGUILayout.EndHorizontal();

            this.DrawChangeLoginStateButton();
        }

        /// <summary>
        /// ユーザーネームの表示
        /// </summary>
        private void DrawUserName()
        {
            string labelName, value;
            var userNameDict = new Dictionary<SystemLanguage, string[]>()
            {
                {
                    SystemLanguage.Japanese, new[]
                    {
                        "ユーザー名", User.name_ja
                    }
                },
                {
                    SystemLanguage.English, new[]
                    {
                        "User", User.name_en
                    }
                }
            };

            labelName = userNameDict[TranslationSettings.instance.Language][0];
            value = userNameDict[TranslationSettings.instance.Language][1];

            // A null name means the user data has not arrived yet, so nothing is drawn for it;
            // later repaints try again.
            if (value == null)
            {
                // 第一段階の情報が取得できていない場合に描画完了してしまうので
                return;
            }

            // ユーザーネームの表示
            if (User.licenese != null && User.licenese.Length > 0)
            {
                // ライセンスプランまで情報が読み込まれている場合はリンクボタンとして表示する
                this.LinkLabel(labelName + ": " + value, "https://portal.example/account/admin/info");
            }
            else
            {
                // ライセンスプランまで情報が取得できていない場合はリンクボタンを出さない
                EditorGUILayout.LabelField(labelName + ": " + value);
            }
        }

        /// <summary>
        /// ユーザーのライセンスプラン名
        /// </summary>
        private void DrawLabelAndLicensePlanName()
        {
            // Draws nothing until licenses are loaded; an empty array also draws nothing.
            if (User.licenese == null)
            {
                return;
            }

            for (var i = 0; i < User.licenese.Length; i++)
            {
                var planNameDict = new Dictionary<SystemLanguage, string>()
                {
                    { SystemLanguage.Japanese, User.licenese[i]._LicensePlan._Name },
                    { SystemLanguage.English, User.licenese[i]._LicensePlan._Name_en },
                };
                var planName = planNameDict[TranslationSettings.instance.Language];

                // Each license gets one 250-pixel line of its label and its plan name in the
                // current language.
                EditorGUILayout.LabelField(" " + User.licenese[i]._Label + ": " + planName, GUILayout.Width(250));
            }
        }

        /// <summary>
        /// ログイン状況に応じてログイン・ログアウトボタンを切り替える
        /// </summary>
        private void DrawChangeLoginStateButton()
        {
            // Label and action both come from the same isLogin read, so the button text always
            // matches what a click does.
            var label = LoginManager.isLogin ? "AccountWindow_Logout" : "AccountWindow_Login";
            var action = LoginManager.isLogin
                ? new Action(LoginManager.LogoutMenu)
                : new Action(LoginManager.ShowLoginBrowser);

            // The background color is saved here and restored at the end so the red tint only
            // colors the logout button.
            var backColor = GUI.backgroundColor;

            // ログイン中
            if (LoginManager.isLogin)
            {
                GUI.backgroundColor = s_bgRedColor;
            }

            GUILayout.FlexibleSpace();

            // 以下、ログアウトボタンの表示
            using (new EditorGUILayout.HorizontalScope())
            {
                // 左右を開けてどちらも中央によったボタンを表示　
                GUILayout.FlexibleSpace();
                // The flexible spaces on both sides keep the button centred in the row.
                if (GUILayout.Button(TranslationDatabase.GetTranslation(label), this.GetLoginBtnStyle(),
                        GUILayout.Width(s_logoutButtonWidth), GUILayout.Height(s_logoutButtonHeight)))
                {
                    action();
                }

                GUILayout.FlexibleSpace();
            }

            // ボタンの表示の下に間をあける
            EditorGUILayout.GetControlRect(GUILayout.Height(50));

            // 後片付け
            GUI.backgroundColor = backColor;
        }

        private void LinkLabel(string text, string url)
        {
            if (GUILayout.Button(text, EditorStyles.linkLabel))
            {
                Application.OpenURL(url);
            }
        }

        /// <summary>
        /// アイコン画像をキャッシュしておく
        /// </summary>
        private async Task LoadIconImageAsync()
        {
            // A null result keeps the icon already cached rather than clearing it.
            var icond = await User.GetIconAsync();
            if (icond != null)
                _cacheIcon = this.CropToCircle((Texture2D)icond);
        }

        private Texture2D GetIconFrame()
        {
            // The asset is loaded once and then served from _iconFrame.
            if (_iconFrame != null)
            {
                return _iconFrame;
            }
            var assetPath = Path.Combine(PathManager.GetIconFolderPath, s_iconPath);
            _iconFrame = AssetDatabase.LoadAssetAtPath<Texture2D>(assetPath);
            return _iconFrame;
        }

        /// <summary>
        /// アイコンを丸くする
        /// </summary>
        private Texture2D CropToCircle(Texture2D texture)
        {
            // Turns everything outside a circle into transparent pixels and returns a new texture,
            // leaving the source unchanged. GetPixels32 needs a readable texture. The radius and
            // centre come from the width only, so with a 64x64 input the radius is 32, the centre
            // pixel (32,32) is kept, and the corner (0,0) has 32*32+32*32 = 2048 > 1024 and
            // becomes transparent.
            Texture2D croppedTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
            Color32[] originalPixels = texture.GetPixels32();
            Color32[] croppedPixels = new Color32[originalPixels.Length];

            int radius = texture.width / 2;

            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < texture.width; x++)
                {
                    // 位置を配列状の位置に変換
                    int index = y * texture.width + x;

                    // 中心線からの距離
                    int dx = radius - x;
                    int dy = radius - y;

                    if (dx * dx + dy * dy <= radius * radius)
                    {
                        // 円の内側の場合、元の画像のピクセルを適用
                        croppedPixels[index] = originalPixels[index];
                    }
                    else
                    {
                        // 円の外側の場合、透明にする
                        croppedPixels[index] = new Color32(0, 0, 0, 0);
                    }
                }
            }

            // 丸く切り抜いたピクセルを適用
            croppedTexture.SetPixels32(croppedPixels);
            // Apply uploads the changed pixels so the editor draws the cropped image.
            croppedTexture.Apply();

            return croppedTexture;
        }
    }
}

/*
 * A small UI Toolkit window that shows a header image and a Login button. The button only invokes
 * OnClickLoginButton, which the owner assigns after creating the window. The window closes itself
 * when the editor enters play mode.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ALVERIX.SolvaZo.Core
{
    public class LoginIntroductionWindow : EditorWindow
    {
        VisualElement _root;

        Action _onClickLoginButton;
        /// <summary>
        /// Plain wrapper around the field, so callers using += add to the same delegate that the
        /// button invokes.
        /// </summary>
        public Action OnClickLoginButton
        {
            get
            {
                return _onClickLoginButton;
            }
            set
            {
                _onClickLoginButton = value;
            }
        }

        /// <summary>
        /// Uses GetWindow, which reuses an open instance of this type or creates one, and does not
        /// affect the instance it is called on.
        /// </summary>
        public void CreateWindow()
        {
            var window = (LoginIntroductionWindow)GetWindow(typeof(LoginIntroductionWindow));
            window.titleContent = new GUIContent("LoginIntroduction");
        }

        /// <summary>
        /// Rebuilds the layout each time the window is enabled; the image aligns to the top and the
        /// button to the right.
        /// </summary>
        void OnEnable()
        {
            // rootElement取得
            _root = rootVisualElement;
            var element = new VisualElement();
            element.style.justifyContent = Justify.FlexStart;
            element.style.alignItems = Align.FlexEnd;

            // Loaded from the package's resource folder; if no texture is at that path the image
            // stays blank.
            var introHeaderImageTexture = AssetDatabase.LoadAssetAtPath("Packages/com.alverix.solvazo/PackageResources/data/icon/ControlPanelTop.png", typeof(Texture2D)) as Texture2D;
            var introHeaderImage = new Image() { image = introHeaderImageTexture, scaleMode = ScaleMode.ScaleToFit };

            element.Add(introHeaderImage);

            var loginbutton = new Button(() =>
            {
                // Does nothing if no handler has been assigned yet.
                _onClickLoginButton?.Invoke();
            })
            { text = "Login/ログイン" };

            // Offsets keep a 3-pixel margin from the bottom and right edges.
            loginbutton.style.bottom = 3;
            loginbutton.style.right = 3;
            loginbutton.style.width = 100;
            loginbutton.style.height = 40;

            element.Add(loginbutton);

            _root.Add(element);
        }

        void OnGUI()
        {
            // Checked on every GUI event, so entering play mode closes the window.
            if (EditorApplication.isPlaying) this.Close();
        }
    }
}

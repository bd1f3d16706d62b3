/*
 * Declares four parameterless callback interfaces, one each for login success, login error, logout
 * success and logout error, plus an enum listing Rename, Skip and RenameAll as actions for a
 * prohibited asset name.
 */
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using ALVERIX.EditorTutorialSystem;
using Needle.Deeplink;
using ALVERIX.SolvaZo.Core;
using HideFlags = UnityEngine.HideFlags;
using VisualElement = UnityEngine.UIElements.VisualElement;
using Button = UnityEngine.UIElements.Button;
using Label = UnityEngine.UIElements.Label;
using Toggle = UnityEngine.UIElements.Toggle;
using TextField = UnityEngine.UIElements.TextField;


namespace ALVERIX.SolvaZo.Core
{
    public interface ILoginErrorHandler
    {
        void OnLoginError();
    }

    public interface ILoginSuccessHandler
    {
        void OnLoginSuccess();
    }

    public interface ILogoutSuccessHandler
    {
        void OnLogoutSuccess();
    }

    public interface ILogoutErrorHandler
    {
        void OnLogoutError();
    }

    /// <summary>
    /// Values follow declaration order from zero, so Rename is 0 and RenameAll is 2.
    /// </summary>
    public enum ProhibitedAsestNameAction
    {
        Rename,
        Skip,
        RenameAll,
    }
}

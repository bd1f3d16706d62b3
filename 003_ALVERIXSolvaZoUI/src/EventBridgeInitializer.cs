/*
 * Connects core EventBridge events to editor handlers when the editor loads. A prohibited asset
 * name opens a skippable three-button dialog whose choice is turned into a rename or skip action.
 * Essential-object generation is passed on to EssentialObjectsGenerator, and cleaning the release
 * folder first shuts down all local servers.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
	public static class EventBridgeInitializer
	{
		/// <summary>
		/// Filled by the static constructor and holds exactly the three dialog selections.
		/// </summary>
		private static Dictionary<SelectionsWhenSkip, ProhibitedAsestNameAction> s_map;

		[InitializeOnLoadMethod]
		private static void Initialize()
		{
			// ダイアログ表示
			EventBridge.OnDetectedProhibitedAssetName += ShowSkippableDialog;

			// EssentialObjectsGenerator実行
			EventBridge.OnGenerateEssentialObjects += GenerateEssentialObjects;

			// ビルド前、ローカルサーバーをシャットダウン
			EventBridge.OnBeforeCleanReleaseFolder += ShutdownAllServers;
		}

		/// <summary>
		/// Returns the action chosen for a prohibited asset name. Closing the dialog or choosing No
		/// maps to Skip, which is also the default selection.
		/// </summary>
		private static ProhibitedAsestNameAction ShowSkippableDialog(string fileName)
		{
			string title = TranslationDatabase.GetTranslation("AssetNameValidator_WindowTitle");
			// fileName is the only argument given to the translated format string.
			string message = string.Format(TranslationDatabase.GetTranslation("AssetNameValidator_ProhibitedCharacterFound"), fileName);
			string okText = TranslationDatabase.GetTranslation("General_Yes");
			string cancelText = TranslationDatabase.GetTranslation("General_No");
			string altText = TranslationDatabase.GetTranslation("General_YesForAll");
			// Buttons Yes, No and Yes for All come back as Ok, Cancel and Alt, which s_map turns
			// into Rename, Skip and RenameAll.
			SelectionsWhenSkip res = DisableDialog.SkippableDisplayDialogComplex(
				SelectionsWhenSkip.Cancel,
				title,
				message,
				okText,
				cancelText,
				altText
				);
			return s_map[res];
		}

		private static void GenerateEssentialObjects()
		{
			EssentialObjectsGenerator.Execution();
		}

		private static void ShutdownAllServers()
		{
			LocalServerLauncher.ShutdownAllServers();
		}

		/// <summary>
		/// The static constructor runs before Initialize or any handler uses the class, so s_map is
		/// ready before any event can fire.
		/// </summary>
		static EventBridgeInitializer()
		{
			s_map = new Dictionary<SelectionsWhenSkip, ProhibitedAsestNameAction>
			{
				{ SelectionsWhenSkip.Ok,		ProhibitedAsestNameAction.Rename		},
				{ SelectionsWhenSkip.Cancel,	ProhibitedAsestNameAction.Skip			},
				{ SelectionsWhenSkip.Alt,		ProhibitedAsestNameAction.RenameAll	},
			};
		}
	}
}

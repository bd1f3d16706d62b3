/*
 * Draws the inspector for VKCActivityExporter and runs the export. OnInspectorGUI shows
 * reorderable lists for scripts and motions plus a thumbnail field, and its Export button turns
 * the chosen save path into a folder named after the activity. ExportJson then builds the data
 * with BuildBefore and has CopyFile and HEOJsonUtility write into a fresh temporary folder. It
 * copies that folder to the destination and deletes it. OnEnable creates both lists once, and
 * their callbacks read and write through serializedObject.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Pipeline;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
	[CustomEditor(typeof(VKCActivityExporter))]
	public class VKCActivityExporterEditor : UnityEditor.Editor
	{
		/// <summary>
		/// Width of the Select buttons beside the motion file row and the action toggle row; those
		/// fields are narrowed by this amount to make room.
		/// </summary>
		public static readonly float SELECT_BUTTON_WIDTH = 60;
		public ReorderableList HeliScripts;
		public ReorderableList Motions;

		public void OnEnable()
		{
			InitReoaderList();
		}

		public override void OnInspectorGUI()
		{
			// The scope is a using declaration, so it stays open to the end of the method and
			// cache.changed covers both lists and the thumbnail field.
			using var cache = new EditorGUI.ChangeCheckScope();
			serializedObject.Update();
			HeliScripts.DoLayoutList();
			serializedObject.ApplyModifiedProperties();
			
			serializedObject.Update();
			Motions.DoLayoutList();
			serializedObject.ApplyModifiedProperties();
			
			var icon = serializedObject.FindProperty("thumbnail");
			var iconLabel = TranslationDatabase.GetTranslation("HEOAcrivity_Thumbnail");
			EditorGUILayout.PropertyField(icon, new GUIContent(iconLabel));
			// The extension check is case-sensitive, so a ".PNG" file also shows the warning; the
			// assignment itself goes through.
			if (icon.objectReferenceValue is Texture2D iconTexture) {
				if (Path.GetExtension(AssetDatabase.GetAssetPath(iconTexture)) != ".png") {
					const string iconModeWarning = "HEOActivity_Signature_Png_Only_Warning";
					EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation(iconModeWarning), MessageType.Warning);
				}
			}
			
			if (cache.changed) {
				serializedObject.ApplyModifiedProperties();
			}
			if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOActivity_Export"))) {
				// Example: choosing "D:/out/demo" gives parent "D:/out" and activity name "demo",
				// so "D:/out/demo" is created and the JSON target is "D:/out/demo/demo.json". A
				// cancelled dialog returns an empty path and nothing happens.
				var savePath = EditorUtility.SaveFilePanel("Export Activity", Application.dataPath, "activity", "");
				var parent = string.IsNullOrEmpty(savePath) ? null : Directory.GetParent(savePath)?.FullName;
				if (!string.IsNullOrEmpty(parent)) {
					parent = parent.Replace("\\", "/");
					savePath = savePath.Replace("\\", "/");
					var activityName = savePath.Substring(savePath.LastIndexOf('/') + 1);
					var savePathAtLast = Path.Combine(parent, activityName + "/" + activityName + ".json");
					if (!Directory.Exists(Path.Combine(parent, activityName))) {
						Directory.CreateDirectory(Path.Combine(parent, activityName));
					}
					AssetDatabase.Refresh();

					// The task is discarded, so OnInspectorGUI does not wait for the export to
					// finish.
					_ = ExportJson(savePathAtLast, parent);
				}
			}
		}

		public async Task ExportJson(string path, string folderPath, string specifiedFolder = "")
		{
			try {
				var exporter = (VKCActivityExporter)serializedObject.targetObject;
				// Output is assembled in a uniquely named folder under the system temp directory
				// and copied to the destination only after the JSON has been written there.
				var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());				
				Directory.CreateDirectory(root);
				var fileName = Path.GetFileNameWithoutExtension(path);
				// BuildBefore gets the final path, so the helpers it calls use the destination
				// folder as root. CopyFile gets the temp JSON path and so works in the temp
				// folder.
				ExpandoObject exportObj = exporter.BuildBefore(path);
				var jsonPath = Path.Combine(root, fileName + ".json");
				await exporter.CopyFile(jsonPath, fileName);
				HEOJsonUtility.WriteJson(exportObj, jsonPath, false);
				// With no specifiedFolder this is folderPath/fileName, which for the Export button
				// is the folder already holding the target JSON path.
				var folderName = string.IsNullOrEmpty(specifiedFolder) ? Path.Combine(folderPath, fileName) : specifiedFolder;
				CopyDirectory(root, folderName);

				try {
					// A failed delete of the temp folder is only logged, and the export still
					// reports success.
					Directory.Delete(root, true);
				} catch (IOException e) {
					Debug.LogError(e);
				}
				AssetDatabase.Refresh();
				var str = TranslationDatabase.GetTranslation("HEOActivity_ExportSuccess");
				EditorUtility.DisplayDialog("Activity", str, "OK");
			} catch (Exception e) {
				Debug.LogError(e);
				// Logged and rethrown so the failure reaches both the console and the returned task.
				throw;
			}
		}
		
		private void CopyDirectory(string sourceDir, string destinationDir)
		{
			// Copies recursively and overwrites existing files; on macOS, .bat files are left out
			// at every level.
			var dir = new DirectoryInfo(sourceDir);

			if (!dir.Exists)
				throw new DirectoryNotFoundException(
					"Source directory does not exist or could not be found: "
					+ sourceDir);

			// Subfolders are listed before the destination is created, so a destination inside the
			// source is not walked and copied into itself.
			var dirs = dir.GetDirectories();

			Directory.CreateDirectory(destinationDir);

			foreach (var file in dir.GetFiles()) {
				if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX &&
				    file.Extension.Equals(".bat", StringComparison.OrdinalIgnoreCase))
					continue;

				var tempPath = Path.Combine(destinationDir, file.Name);
				// A file whose folder string equals destinationDir would be copied onto itself, so
				// it is skipped; the test is plain string equality.
				if(Path.GetDirectoryName(file.FullName) != destinationDir)
					file.CopyTo(tempPath, true);
			}

			foreach (var subdir in dirs) {
				var tempPath = Path.Combine(destinationDir, subdir.Name);
				CopyDirectory(subdir.FullName, tempPath);
			}
		}

		/// <summary>
		/// Builds each list only while it is null, so repeated OnEnable calls reuse the existing
		/// lists.
		/// </summary>
		public void InitReoaderList()
		{
			if (HeliScripts == null) {
				InitializeHeliScriptList();
			}

			if (Motions == null) {
				InitialzeMotionList();
			}
		}

		public void InitializeHeliScriptList()
		{
			var prop = serializedObject.FindProperty("scripts");
			HeliScripts = new ReorderableList(serializedObject, prop, draggable: true, displayHeader: true,
				displayAddButton: true, displayRemoveButton: true);
			HeliScripts.drawHeaderCallback = rect => EditorGUI.LabelField(rect, "HeliScript");
			HeliScripts.elementHeightCallback = index => (EditorStyles.textField.lineHeight +
			                                              EditorGUIUtility.standardVerticalSpacing);
			HeliScripts.onAddCallback = l => l.serializedProperty.InsertArrayElementAtIndex(l.serializedProperty.arraySize);
			// Each one-line row is split into a 70% object field and a Select button in the rest.
			// The selector lists only names ending in ".hs", and its callback writes the picked
			// asset into this row's property and applies it immediately.
			HeliScripts.drawElementCallback = (rect, index, active, focused) => {
				var element = serializedObject.FindProperty("scripts").GetArrayElementAtIndex(index);
				var labelRect = rect;
				var buttonRect = rect;
				labelRect.width = rect.width * 0.7f;
				buttonRect.xMin = labelRect.xMax + EditorGUIUtility.standardVerticalSpacing;
				buttonRect.width = rect.width * 0.3f - EditorGUIUtility.standardVerticalSpacing;
				EditorGUI.PropertyField(labelRect, element, new GUIContent($"Element {index}"));
				if (GUI.Button(buttonRect, "Select"))
				{
					var selector = EditorWindow.GetWindow<FilteredObjectSelector>(true,
							TranslationDatabase.GetTranslation("General_Select"));
					selector.Set(new FileNameFilter(s => s.EndsWith(".hs")),
							asset =>
							{
								element.objectReferenceValue = asset;
								serializedObject.ApplyModifiedProperties();
							});
				}
			};
			HeliScripts.drawNoneElementCallback = rect =>
				EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
			HeliScripts.onRemoveCallback = list => { list.serializedProperty.DeleteArrayElementAtIndex(list.index); };
		}
		
		public void InitialzeMotionList()
		{
			var prop = serializedObject.FindProperty("motions");
			Motions = new ReorderableList(serializedObject, prop, draggable: true, displayHeader: true,
					displayAddButton: true, displayRemoveButton: true);
			Motions.drawHeaderCallback = rect =>
					EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"));
			Motions.drawNoneElementCallback = rect =>
					EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
			Motions.elementHeightCallback = index => MotionHeightCallback(index);
			Motions.drawElementCallback = (rect, index, selected, focused) => MotionBlockDrawCallback(rect, index);
		}

		private float MotionHeightCallback(int index)
		{
			// An empty list still needs one line for its empty label. Otherwise a motion has six
			// rows, each with spacing above it, plus one spacing below: 6 line heights + 7
			// spacings.
			if(serializedObject.FindProperty("motions").arraySize <= 0) return EditorStyles.textField.lineHeight;
			return (EditorStyles.textField.lineHeight*6) +
			       (EditorGUIUtility.standardVerticalSpacing*7);
		}
		
		private void MotionBlockDrawCallback(Rect rect, int index)
		{
			// Rows stack top to bottom, each one spacing below the previous row's yMax, matching
			// the six rows counted in MotionHeightCallback; the file and action rows give up
			// SELECT_BUTTON_WIDTH on the right for their buttons.
			var motionProp = serializedObject.FindProperty("motions").GetArrayElementAtIndex(index);

			var motionNameRect = new Rect(rect.x,
					rect.y + EditorGUIUtility.standardVerticalSpacing,
					rect.width,
					EditorStyles.textField.lineHeight);
			
			var motionHemRect = new Rect(rect.x,
					motionNameRect.yMax + EditorGUIUtility.standardVerticalSpacing,
					rect.width - SELECT_BUTTON_WIDTH,
					EditorStyles.objectField.lineHeight);
			var motionHemButtonRect = new Rect(motionHemRect.xMax + EditorGUIUtility.standardVerticalSpacing,
					motionHemRect.y,
					SELECT_BUTTON_WIDTH,
					EditorStyles.objectField.lineHeight);
			var loopRect = new Rect(rect.x,
					motionHemRect.yMax + EditorGUIUtility.standardVerticalSpacing,
					rect.width,
					EditorStyles.toggle.lineHeight);
			var useActionRect = new Rect(rect.x,
					loopRect.yMax + EditorGUIUtility.standardVerticalSpacing,
					rect.width - SELECT_BUTTON_WIDTH,
					EditorStyles.toggle.lineHeight);
			var useActionListButtonRect = new Rect(useActionRect.xMax + EditorGUIUtility.standardVerticalSpacing,
					useActionRect.y,
					SELECT_BUTTON_WIDTH,
					useActionRect.height);
			var circleShadowRect = new Rect(rect.x,
					useActionRect.yMax + EditorGUIUtility.standardVerticalSpacing,
					rect.width,
					EditorStyles.toggle.lineHeight);
			var collisionDetectionRect = new Rect(rect.x,
					circleShadowRect.yMax + EditorGUIUtility.standardVerticalSpacing,
					rect.width,
					EditorStyles.toggle.lineHeight);
			
			EditorGUI.PropertyField(motionNameRect, motionProp.FindPropertyRelative("motionName"),
					new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionName")));
			EditorGUI.PropertyField(motionHemRect, motionProp.FindPropertyRelative("hem"),
					new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM")));
			if (VKCEditorUIHelper.ChangelessButton(motionHemButtonRect))
			{
				var selector = EditorWindow.GetWindow<FilteredObjectSelector>(true,
						TranslationDatabase.GetTranslation("General_Select"));
				selector.Set(new FileNameFilter(l => l.EndsWith(".hem")),
						asset =>
						{
							motionProp.FindPropertyRelative("hem").objectReferenceValue = asset;
							serializedObject.ApplyModifiedProperties();
						});
			}
			// The toggles write boolValue directly; OnInspectorGUI applies these edits after
			// DoLayoutList returns.
			motionProp.FindPropertyRelative("loop").boolValue = EditorGUI.Toggle(loopRect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), motionProp.FindPropertyRelative("loop").boolValue);
			motionProp.FindPropertyRelative("isUseAction").boolValue = EditorGUI.Toggle(useActionRect,
					TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"),
					motionProp.FindPropertyRelative("isUseAction").boolValue);
			if (VKCEditorUIHelper.ChangelessButton(useActionListButtonRect))
			{
				// The action list comes from the live component rather than from serializedObject,
				// so the dialog edits motions[index].actions on the object itself.
				MotionActionDialog.OpenDialog((serializedObject.targetObject as VKCActivityExporter).motions[index].actions);
			}
			EditorGUI.PropertyField(circleShadowRect, motionProp.FindPropertyRelative("drawcircleshadow"), new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_DrawCircleShadow")));
			EditorGUI.PropertyField(collisionDetectionRect, motionProp.FindPropertyRelative("collisiondetection"), new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_CollisionDetection")));
		}
		
		
		/// <summary>
		/// Writes an English and a Japanese readme with the same section layout into dirPath,
		/// overwriting existing files.
		/// </summary>
		private void CreateReadmeFiles(string activityName, string dirPath)
		{
			var originStr = ExportMDFileEN(activityName);
			File.WriteAllText(Path.Combine(dirPath, "READ_ME_en.md"), originStr);
			var jp = ExportMDFileJP(activityName);
			File.WriteAllText(Path.Combine(dirPath, "READ_ME.md"), jp);
		}
		
		private string ExportMDFileEN(string name)
		{
			// Each file holds a title line, five section headings each followed by an empty tab
			// line, a rule of 30 dashes, and the current date in the "yyyy/MM/dd" format.
			var builder = new StringBuilder("#" + name + "\n");
			builder.Append("## Update History\n\t\n");
			builder.Append("## Operating Environment\n\t\n");
			builder.Append("## Acitivty Overview\n\t\n");
			builder.Append("## How to Install\n\t\n");
			builder.Append("## Activity Settings\n\t\n");
			GetLine(builder);
			GetDate(builder);

			return builder.ToString();
		}
		
		private string ExportMDFileJP(string name)
		{
			var builder = new StringBuilder("#" + name + "\n");
			builder.Append("## 更新履歴\n\t\n");
			builder.Append("## 動作環境\n\t\n");
			builder.Append("## アクティビティ概要\n\t\n");
			builder.Append("## インストール方法\n\t\n");
			builder.Append("## アクティビティ設定\n\t\n");
			GetLine(builder);
			GetDate(builder);

			return builder.ToString();
		}

		private static void GetDate(StringBuilder builder)
		{
			builder.Append(DateTime.Now.ToString("yyyy/MM/dd"));
			builder.Append("\n");
		}

		private static void GetLine(StringBuilder builder)
		{
			for (var i = 0; i < 30; i++) {
				builder.Append("-");
			}

			builder.Append("\n");
		}

	}
}

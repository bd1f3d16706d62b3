/*
 * Drives the editor's build-and-export pipeline. The menu commands first check the known logs for
 * errors, then either report the failure through a dialog, the log console and analytics, or run
 * ComposeProject. ComposeProject prepares the release folder, copies the favicon, IBL cubemaps and
 * canvas list, runs the build and export stages in order, and either launches a local server or
 * shows a result dialog. Preview objects and the scene preview are hidden before the stages and
 * restored in the finally block, and a static running flag blocks a second run while one is
 * active. Separately, a lightmap-bake hook adds a read/write texture import override beside the
 * baked scene.
 */
using System;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using System.Threading.Tasks;
using System.IO;
using ALVERIX.SolvaZo.DebugLog;
using ALVERIX.SolvaZo.Builder.Components;
using Debug = UnityEngine.Debug;
using ALVERIX.SolvaZo.FileManagement;
using ALVERIX.SolvaZo.Pipeline;
using ALVERIX.SolvaZo.Components;
using System.Collections.Generic;
using System.Linq;
using ComponentsWorldSetting = ALVERIX.SolvaZo.Builder.DalnevikCloudSetting;

namespace ALVERIX.SolvaZo.UI
{
	public class BuildAndRun
	{
		public static string customJavaScript;
		public static string customCanvasDatas;
		public static string customGUIDatas;
		public static string customComicViewerDatas;
		/// <summary>
		/// Shared progress-bar fraction from 0 to 1; ComposeProject resets it to 0 on each run, and
		/// only specular IBL copies advance it.
		/// </summary>
		private static float progress = 0;
		/// <summary>
		/// When true, ComposeProject shuts down the current local server and rebuilds the release
		/// folder from a full project copy, instead of refreshing only the main HTML.
		/// </summary>
		public static bool autoClearCacheMode = false;
		/// <summary>
		/// When true, an existing CanvasList.json in the release folder is overwritten with an
		/// empty JSON object instead of the project's copy.
		/// </summary>
		public static bool canvasEmptyMode = false;
		// Create HTTP Server Port
		[SerializeField]
		private static int _portNumber;
		/// <summary>
		/// Held in memory only; ComposeProject reloads it from PlayerPrefs before each server
		/// launch and saves the port it actually used.
		/// </summary>
		public static int portNumber
		{
			get => _portNumber;
			set => _portNumber = value;
		}

		[InitializeOnLoadMethod]
		public static void InitializeOnLoad()
		{
			// Registered once per domain load; the handler runs after every completed lightmap
			// bake.
			UnityEditor.Lightmapping.bakeCompleted += () =>
			{
				var worldSetting = UnityEngine.Object.FindObjectOfType<ComponentsWorldSetting>();

				if (worldSetting == null)
				{
					return;
				}

				var scenePath = worldSetting.gameObject.scene.path;

				// Only scenes saved as assets qualify; an unsaved scene has no asset at its path.
				if (AssetDatabase.LoadAssetAtPath<SceneAsset>(scenePath) != null)
				{

					// The folder is the scene path without its extension, e.g.
					// "Assets/Scenes/World.unity" gives "Assets/Scenes/World" with the platform
					// separator.
					var folderPath = Path.GetDirectoryName(scenePath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(scenePath);
					Debug.Log("Lighting Data Folder Path : " + folderPath);
					if (Directory.Exists(folderPath))
					{
						var fileSettingPath = folderPath + Path.DirectorySeparatorChar + "TexImportSetting.asset";
						// An existing override asset is never replaced, so repeated bakes leave
						// its settings as they are.
						if (AssetDatabase.LoadAssetAtPath<FolderTextureImportSettingOverride>(fileSettingPath) == null)
						{
							var data = ScriptableObject.CreateInstance<FolderTextureImportSettingOverride>();
							data.readWriteEnabled.doOverride = true;
							data.readWriteEnabled.value = true;
							AssetDatabase.CreateAsset(data, fileSettingPath);
							AssetDatabase.Refresh();
							AssetDatabase.ImportAsset(folderPath);
						}
					}

				}
			};
		}

		// HTML自動生成、ビルド処理を行う（サーバーは起動しない）
		[LocalizedMenuItem("SolvaZo/", "BuildOnly_Title", "", false, 1)]
		public static async void BuildOnly()
		{
			if (CheckKnownLogsForError()) // ERROR があると中断する
			{
				ShowDialogIfNeeded();
				DebugLogConsoleWindow.ShowWindow();
				// The console's own manager must receive the known logs before OutputBuildError
				// runs, because OutputBuildError reads its log list from that manager.
				DebugLogConsoleWindow._logManager.KnownLogsMessageReceived();
				OutputBuildError();

				return;
			}

			// Success analytics are sent after the awaited pipeline returns; the pipeline itself
			// shows the success or error dialog.
			await ComposeProject(false);
			OutputBuildSucceed();
		}

		[LocalizedMenuItem("SolvaZo/", "BuidAndRun_Title", "", false, 0)]
		// HTML自動生成、ビルド処理、成功した場合はサーバーを起動まで行う
		public static async void ComposeProject()
		{
			if (CheckKnownLogsForError()) // ERROR があると中断する
			{
				ShowDialogIfNeeded();
				DebugLogConsoleWindow.ShowWindow();
				DebugLogConsoleWindow._logManager.KnownLogsMessageReceived();
				OutputBuildError();

				return;
			}

			await ComposeProject(true);
			OutputBuildSucceed();
		}

		/// <summary>
		/// A dialog opens only when the known logs hold exactly one error; zero or several errors
		/// return without one. Pressing OK runs that error's resolver and then starts a full
		/// build-and-run directly, without a new error check or analytics.
		/// </summary>
		public static async void ShowDialogIfNeeded()
		{
			_logManager = new LogManager();
			_logManager.KnownLogsMessageReceived();
			var errorLogs = _logManager.Logs.Where(x => x.LogType == LogType.Error);
			if (errorLogs.Count() == 0)
			{
				return;
			}

			if (errorLogs.Count() > 1)
			{
				return;
			}

			var errorLog = errorLogs.First();

			// Errors without their own dialog context fall back to the shared default text and
			// resolver.
			var s_context = errorLog.DialogContext ?? ErrorDialogContext.Default;

			if (EditorUtility.DisplayDialog(s_context.Title, s_context.Detail, "OK"))
			{
				s_context.Resolver();
				await ComposeProject(true);

			}
		}

		/// <summary>
		/// Clears the editor logs and rebuilds the shared log manager from the known logs, so only
		/// errors found now count; any Error-type entry stops the build.
		/// </summary>
		public static bool CheckKnownLogsForError()
		{
			LogManager.ClearEditorLogs();
			_logManager = new LogManager();
			_logManager.KnownLogsMessageReceived();
			return _logManager.Logs.Any(x => x.LogType == LogType.Error);
		}

		/// <summary>
		/// Reports every Error or Exception log that has a stack trace, keeping only the trace's
		/// first line; e.g. "A\nB" is sent as "A".
		/// </summary>
		private static void OutputBuildError()
		{
			var logs = DebugLogConsoleWindow._logManager.Logs;
			var details = new List<object>();

			foreach (var log in logs)
			{
				if (log.LogType == LogType.Error || log.LogType == LogType.Exception)
				{
					if (log.StackTrace != null)
					{
						var lines = log.StackTrace.Split('\n');
						string stackTrace = lines != null && lines.Length != 0 ? lines[0] : log.StackTrace;
						details.Add(new
						{
							logMessage = log.Message,
							trace = stackTrace
						});
					}
				}
			}

			var error_obj = details.ToArray();

			ErrorCheckAnalytics.SendBuildError(error_obj);
		}

		private static void OutputBuildSucceed()
		{
			var sizeText = SceneSizeReader.GetTextureSize().ToString() + " MB";
			var totalTriangles = SceneSizeReader.GetTotalTriangles();
			ErrorCheckAnalytics.SendBuildSucceed(sizeText, totalTriangles);
		}

		public static async Task ComposeProject(bool isLaunchServerInExported)
		{
			// A call during an active run only shows a dialog; the flag is cleared in the finally
			// block of the run that set it.
			if (_pipelineRunning)
			{
				var title = TranslationDatabase.GetTranslation("Dialog_ExportProcessSystem_Stop_Execute");
				EditorUtility.DisplayDialog("SolvaZo", title, "OK");
				return;
			}

			_pipelineRunning = true;

			VersionUpdateManager.ActiveUpdate();

			AnalyticsCounterData.AddBuildCount();

			// Previews are hidden before any copying, so the finally block must restore them from
			// this preserver.
			ScenePreviewPreserver scenePreserver = HidePreviewsForBuild();

			progress = 0;

			string root = PathManager.GetReleaseFolderPath;

			var worldSetting = UnityEngine.Object.FindObjectOfType<ComponentsWorldSetting>();
			bool stagesCompleted = false;

			try
			{
				if (!Directory.Exists(root))
				{
					EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("BuidAndRun_Setup"), progress);
					CopyOperation.CopyDirectory(ProjectPathConfig.GetProjectFolderPath(), root);

				}
				else
				{
					if (autoClearCacheMode)
					{
						// The running server is shut down before the release folder it was
						// launched with is deleted and copied again.
						LocalServerLauncher.CurrentLocalServerProcessShutdown();
						if (Directory.Exists(PathManager.GetReleaseFolderPath))
						{
							Directory.Delete(PathManager.GetReleaseFolderPath, true);
						}
						EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("BuidAndRun_Setup"), progress);

						CopyOperation.CopyDirectory(ProjectPathConfig.GetProjectFolderPath(), root);
					}
					else
					{
						// Otherwise only the main HTML is refreshed, overwriting the file of the
						// same name in the release root.
						var scriptName = Path.GetFileName(ProjectPathConfig.GetProjectMainHtmlPath());
						string copyPath = Path.Combine(root, scriptName);

						EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("BuidAndRun_Setup"), progress);

						File.Copy(ProjectPathConfig.GetProjectMainHtmlPath(), copyPath, true);
					}
				}

				if (!string.IsNullOrEmpty(worldSetting.icoFilePath))
				{
					File.Copy(worldSetting.icoFilePath, root + "/favicon.ico", true);
				}

				// IBLファイルのエクスポート
				if (worldSetting.rendering.ibl.use)
				{
					// The diffuse and specular subfolders are created only when data/ibl itself is
					// missing.
					if (!Directory.Exists(root + "/data/ibl"))
					{
						Directory.CreateDirectory(root + "/data/ibl/diffuse");
						Directory.CreateDirectory(root + "/data/ibl/specular");
					}
					for (int i = 0; i < worldSetting.rendering.ibl.cubemap_diffuse.Length; i++)
					{
						var diffusePath = worldSetting.rendering.ibl.cubemap_diffuse[i];
						// Empty slots are skipped, so any earlier exported file for that slot
						// stays in place.
						if (!string.IsNullOrEmpty(diffusePath))
						{
							int exportIndex = WorldSettingRenderingIBLHelper.GetExportIndex(i, worldSetting.rendering.ibl.cubemap_diffuse.Length);
							string exportPath = root + $"/data/ibl/diffuse/ibl_diffuse_cube_{exportIndex}.png";
							File.Copy(diffusePath, exportPath, true);
						}
					}
					for (int i = 0; i < worldSetting.rendering.ibl.cubemap_specular.Length; i++)
					{
						var specularPath = worldSetting.rendering.ibl.cubemap_specular[i];
						if (!string.IsNullOrEmpty(specularPath))
						{
							// Specular paths are grouped by mip level in order: with 30 paths and
							// 5 levels countPerLevel is 6, and i = 13 lands in level 13 / 6 = 2,
							// with its index inside that level taken from GetExportIndex.
							int countPerLevel = worldSetting.rendering.ibl.cubemap_specular.Length / worldSetting.rendering.ibl.iblspecularmipmapcount;
							int exportIndex = WorldSettingRenderingIBLHelper.GetExportIndex(i, countPerLevel);
							int level = i / countPerLevel;
							string exportPath = root + $"/data/ibl/specular/ibl_specular_cube_{level}_{exportIndex}.png";
							File.Copy(specularPath, exportPath, true);

							// Each copied specular face adds 1/Length, so the bar reaches 1 only
							// when no slot is empty.
							progress += 1.0f / worldSetting.rendering.ibl.cubemap_specular.Length;
							EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("BuildAndRun_Setup_Ibl"), progress);
						}
					}
				}

				var canvasListJsonFile = PathManager.GetReleaseCanvasFolderPath + "CanvasList.json";

				// The canvas list is rewritten only when the release folder already has one;
				// nothing is created here.
				if (File.Exists(canvasListJsonFile))
				{
					if (canvasEmptyMode)
					{
						File.WriteAllText(canvasListJsonFile, "{}");
					}
					else
					{
						var canvasListJsonPath = ProjectPathConfig.GetProjectFolderPath() + $"data/Canvas/CanvasList.json";
						if (File.Exists(canvasListJsonPath))
						{
							File.WriteAllText(canvasListJsonFile, File.ReadAllText(canvasListJsonPath));
						}
						else
						{
							Debug.LogWarning($"File does not exist: {canvasListJsonFile}");
						}
					}

				}

				// The stages run strictly in order, each awaited before the next starts; an
				// exception in the build stage skips export and goes to the catch block.
				var queues = new Queue<Func<Task>>();
				queues.Enqueue(async () => await BuildProcessSystem.Execute(false));
				queues.Enqueue(async () => await ExportProcessSystem.Execute(false, false));
				var totalQueueCount = queues.Count;

				for (int i = 0; i < totalQueueCount; i++)
				{
					await queues.Dequeue()();
				}
				// Set only once both stages return without throwing.
				stagesCompleted = true;

				await Task.Delay(1000);

				AnalyticsCounterData.AddBuildSucceedCount();
			}
			catch (Exception e)
			{
				// Any exception from folder preparation or the stages ends here; stagesCompleted
				// stays false, so the finally block also shows the build error dialog.
				Debug.LogError(e);
				EditorUtility.DisplayDialog("SolvaZo",
					TranslationDatabase.GetTranslation("Dialog_ExportProcessSystem_Fail"),
					TranslationDatabase.GetTranslation("Dialog_ExportProcessSystem_Close"));
			}
			finally
			{
				EncryptedDataManager.SaveFile();

				EditorUtility.ClearProgressBar();
				// Success is read from the stage flags, and only once the stages of this run have
				// completed.
				if (stagesCompleted && BuildProcessSystem.isBuildProcessSucceed && ExportProcessSystem.isExportProcessSucceed)
				{
					if (isLaunchServerInExported)
					{

						// PlayerPrefs.GetInt returns 0 when no port has been stored yet;
						// GetSafePort then finds one.
						portNumber = PlayerPrefs.GetInt(VKETCLOUD_SERVER_PORT);
						int newPort = GetSafePort(portNumber);
						// With no port found, no server starts and no dialog follows; only the
						// error logged by GetSafePort is left.
						if (newPort != -1)
						{
							portNumber = newPort;
							PlayerPrefs.SetInt(VKETCLOUD_SERVER_PORT, portNumber);
							LocalServerLauncher.LaunchLocalServer(
							$"\"http://localhost:{portNumber}/main.html?worldid=" + worldSetting.worldname + "&clearcookies=1&avatar=0&private=0&Vary=abc\"",
							root,
							portNumber
						);
						}
					}
					else
					{
						EditorUtility.DisplayDialog("SolvaZo",
						TranslationDatabase.GetTranslation("BuildAndRun_Setup_BuildSucceeded"),
						TranslationDatabase.GetTranslation("Dialog_ExportProcessSystem_Close"));
					}
				}

				else
				{
					EditorUtility.DisplayDialog("SolvaZo",
					TranslationDatabase.GetTranslation("BuildAndRun_Setup_BuildError"),
					TranslationDatabase.GetTranslation("Dialog_ExportProcessSystem_Close"));
				}




				// Previews are restored after the result dialog and before the running flag is
				// cleared.
				ShowPreviewsAfterBuild(scenePreserver);

				_pipelineRunning = false;
			}
		}

		/// <summary>
		/// Clears the selection, hides the preview objects and destroys the scene preview so that a
		/// build exports none of them. ShowPreviewsAfterBuild brings them back.
		/// </summary>
		internal static ScenePreviewPreserver HidePreviewsForBuild()
		{
			Selection.activeGameObject = null;

			foreach (var preview in GetPreviewObjects())
			{
				preview.OnBuildingHidePreviewObject();
			}

			// The scene preview is cached and destroyed before export, then rebuilt from the cache
			// after it.
			ScenePreviewPreserver scenePreserver = new ScenePreviewPreserver();
			scenePreserver.PreserveScenePreview();
			scenePreserver.DestroyScenePreview();
			return scenePreserver;
		}

		internal static void ShowPreviewsAfterBuild(ScenePreviewPreserver scenePreserver)
		{
			foreach (var preview in GetPreviewObjects())
			{
				preview.OnBuildShowPreviewObject();
			}
			scenePreserver.CreateScenePreviewFromCache();
		}

		/// <summary>
		/// Asks the launcher for an available port, given the stored port and the 49513 to 65534
		/// range. If that gives -1, it falls back to a reserved ephemeral port, and it returns -1
		/// only when both fail.
		/// </summary>
		private static int GetSafePort(int port, int startRange = 49513, int endRange = 65534)
		{
			int validPort = LocalServerLauncher.GetAvailablePort(port, startRange, endRange);
			if (validPort == -1)
			{
				validPort = LocalServerLauncher.ReserveEphemeralPort();
				if (validPort == -1)
				{
					Debug.LogError(TranslationDatabase.GetTranslation("Dialog_NoPortFound"));
				}
			}
			return validPort;
		}

		/// <summary>
		/// Walks root objects only, because GetComponentsInChildren already covers their
		/// descendants, so each IPreview is collected once; both Unity calls skip inactive objects
		/// by default.
		/// </summary>
		private static IPreview[] GetPreviewObjects()
		{
			var gameObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
			List<IPreview> result = new List<IPreview>();
			foreach (var gameObject in gameObjects)
			{
				if (gameObject.transform.parent == null)
				{
					result.AddRange(gameObject.GetComponentsInChildren<IPreview>());
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// PlayerPrefs key; nameof makes the key string equal to the constant's own name.
		/// </summary>
		private const string VKETCLOUD_SERVER_PORT = nameof(VKETCLOUD_SERVER_PORT);
		/// <summary>
		/// Rebuilt by each error check and kept apart from the console window's manager.
		/// </summary>
		private static LogManager _logManager;
		private static bool _pipelineRunning;

	}
}

// Stand-in for the Unity editor's own loop: opens a project folder, runs the start-up attributes, pumps callbacks and async work
// on one main thread, and carries out the host's commands (menus, selection, inspectors, windows, input, dialogs, deep links, play mode).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorHost
    {
        internal static bool quitRequested;
        internal static readonly HashSet<EditorWindow> repaintRequested = new HashSet<EditorWindow>();
        static readonly MainThreadContext context = new MainThreadContext();
        internal static bool OnMainThread => context.mainThread == null || Thread.CurrentThread == context.mainThread;
        internal static void Post(Action action) => context.Post(_ => action(), null);
        static Action currentScreen;
        static List<Assembly> assemblies = new List<Assembly>();
        static TextWriter Out => Debug.Output;

        public static bool IsQuitting => quitRequested;
        static string LastScenePath => Path.Combine(Application.projectPath, "Library", "LastSceneManagerSetup.txt");

        internal static IEnumerable<Type> TypesOf(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
        static IEnumerable<Type> ProjectTypes => assemblies.SelectMany(TypesOf);
        const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Opens (making it if need be) a Unity project folder, links the package, and starts the editor with the given assemblies.</summary>
        public static void Boot(string projectPath, string packageName, string packageRoot, IEnumerable<Assembly> sdkAssemblies)
        {
            projectPath = Path.GetFullPath(projectPath);
            foreach (var d in new[] { "Assets", "Packages", "ProjectSettings", "Library" }) Directory.CreateDirectory(Path.Combine(projectPath, d));
            var manifest = Path.Combine(projectPath, "Packages", "manifest.json");
            if (!File.Exists(manifest)) File.WriteAllText(manifest, "{\n  \"dependencies\": {\n  }\n}\n");
            var link = Path.Combine(projectPath, "Packages", packageName);
            if (packageRoot != null && !Directory.Exists(link)) Directory.CreateSymbolicLink(link, Path.GetFullPath(packageRoot));
            Application.projectPath = projectPath;
            Directory.SetCurrentDirectory(projectPath);
            SynchronizationContext.SetSynchronizationContext(context);
            context.mainThread = Thread.CurrentThread;
            assemblies = sdkAssemblies.ToList();
            foreach (var a in assemblies) Out.WriteLine("loaded " + a.GetName().Name);

            AssetDatabase.Refresh();
            // The scene open at the last quit is open again before the load hooks run, as after Unity's launch or script reload.
            var lastScene = File.Exists(LastScenePath) ? File.ReadAllText(LastScenePath) : "";
            if (File.Exists(lastScene)) Guard(() => SceneManagement.EditorSceneManager.OpenScene(lastScene));
            Toolbar.Open();
            var types = ProjectTypes.ToList();
            foreach (var t in types.Where(t => t.GetCustomAttribute<InitializeOnLoadAttribute>() != null))
                Guard(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle));
            foreach (var m in types.SelectMany(t => t.GetMethods(Static | BindingFlags.DeclaredOnly)).Where(m => m.GetCustomAttribute<InitializeOnLoadMethodAttribute>() != null))
                Guard(() => m.Invoke(null, null));
            RegisterMenuItems(types);
            ShortcutManagement.ShortcutTable.Register(types);
            // The editor's own item for opening a scene file, the way a user does.
            Menu.AddMenuItem("File/Open Scene", "", false, 0, () => { var p = EditorUtility.OpenFilePanel("Open Scene", "Assets", "unity"); if (p != "") SceneManagement.EditorSceneManager.OpenScene(p); }, null);
            // ... and for saving it (an untitled scene asks for its path through the save panel).
            Menu.AddMenuItem("File/Save", "%s", false, 0, () => SceneManagement.EditorSceneManager.SaveScene(SceneManager.GetActiveScene()), null);
            Menu.AddMenuItem("File/Save Project", "", false, 0, AssetDatabase.SaveAssets, null);
            Menu.AddMenuItem("Window/General/Hierarchy", "", false, 0, () => EditorWindow.GetWindow<SceneHierarchyWindow>(false, "Hierarchy"), null);
            // The Lighting window's Generate Lighting button.
            Menu.AddMenuItem("Window/Rendering/Lighting/Generate Lighting", "", false, 0, () => Lightmapping.BakeAsync(), null);
            foreach (var m in types.SelectMany(t => t.GetMethods(Static | BindingFlags.DeclaredOnly)).Where(m => m.GetCustomAttribute<Callbacks.DidReloadScripts>() != null))
                Guard(() => m.Invoke(null, null));
            PackageManager.UI.PackageManagerExtensions.CheckUpdated(packageName);
            Settle();
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) when (e is ExitGUIException || e.InnerException is ExitGUIException) { }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException || e is TypeInitializationException ? e.InnerException ?? e : e); }
        }

        static void RegisterMenuItems(List<Type> types)
        {
            var methods = types.SelectMany(t => t.GetMethods(Static | BindingFlags.DeclaredOnly)).ToList();
            var validators = new Dictionary<string, MethodInfo>();
            foreach (var m in methods)
                foreach (var a in m.GetCustomAttributes<MenuItem>())
                    if (a.validate) validators[a.menuItem] = m;
            foreach (var m in methods)
                foreach (var a in m.GetCustomAttributes<MenuItem>())
                {
                    if (a.validate) continue;
                    var method = m;
                    validators.TryGetValue(a.menuItem, out var v);
                    Func<bool> validate = v == null ? null : () => (bool)Invoke(v);
                    Menu.AddMenuItem(MenuPath(a.menuItem), Shortcut(a.menuItem), false, a.priority, () => Invoke(method), validate);
                }
            // A component's [ContextMenu] items, as Unity lists them in the component's context menu (CONTEXT/<type>/<item>):
            // run on that component of the selected GameObject.
            foreach (var t in types.Where(t => typeof(Component).IsAssignableFrom(t)))
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    foreach (var a in m.GetCustomAttributes<ContextMenu>())
                    {
                        var type = t; var method = m;
                        Menu.AddMenuItem("CONTEXT/" + t.Name + "/" + a.menuItem, "", false, 0, () =>
                        {
                            try { method.Invoke(Selection.activeGameObject.GetComponent(type), null); }
                            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                        }, () => Selection.activeGameObject != null && Selection.activeGameObject.GetComponent(type) != null);
                    }
        }
        static string MenuPath(string item)
        {
            int i = item.LastIndexOf(' ');
            return i > 0 && i + 1 < item.Length && "%#&_".IndexOf(item[i + 1]) >= 0 ? item.Substring(0, i) : item;
        }
        static string Shortcut(string item) { var p = MenuPath(item); return p.Length < item.Length ? item.Substring(p.Length + 1) : ""; }
        static object Invoke(MethodInfo m)
        {
            var args = m.GetParameters().Length == 0 ? null : new object[] { new MenuCommand(Selection.activeObject) };
            try { return m.Invoke(null, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return m.ReturnType == typeof(bool) ? (object)false : null; }
        }

        /// <summary>Runs queued main-thread work, delayCall and update until nothing is pending, or the time runs out.</summary>
        public static void Settle(int timeoutMs = 30000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                bool any = context.RunPending();
                any |= EditorApplication.RunDelayCalls();
                EditorApplication.RunUpdate();
                any |= DrawRequested();
                if (any) { quietSince = DateTime.UtcNow; continue; }
                if ((DateTime.UtcNow - quietSince).TotalMilliseconds > 150 && context.Outstanding <= WindowsAwaited()) return;
                context.WaitForWork(20);
            }
            if (!quitRequested) Out.WriteLine($"still busy after {timeoutMs / 1000} s ({context.Outstanding} operations running)");
        }

        /// <summary>Open windows that hold an unfinished task for their answer (a TaskCompletionSource): the work awaiting one waits for
        /// the user, so it is not running.</summary>
        static int WindowsAwaited() => EditorWindow.open.Count(w => w && w.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Select(f => f.GetValue(w)).Any(v => v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(System.Threading.Tasks.TaskCompletionSource<>)
                && !((System.Threading.Tasks.Task)v.GetType().GetProperty("Task").GetValue(v)).IsCompleted));

        static bool DrawRequested()
        {
            if (repaintRequested.Count == 0 || GUIRecorder.Drawing) return false;
            var windows = repaintRequested.ToList();
            repaintRequested.Clear();
            bool any = false;
            foreach (var w in windows) if (w && EditorWindow.open.Contains(w) && pendingShow.Remove(w)) { Draw(w); any = true; }
            return any;
        }
        static readonly HashSet<EditorWindow> pendingShow = new HashSet<EditorWindow>();

        /// <summary>Draws a window's OnGUI and prints the screen; it becomes the screen that clicks and typed values go to.</summary>
        internal static void Draw(EditorWindow w)
        {
            if (GUIRecorder.Drawing) { pendingShow.Add(w); repaintRequested.Add(w); return; }
            currentScreen = () => { if (w && EditorWindow.open.Contains(w)) DrawWindow(w); else Out.WriteLine("window closed"); };
            DrawWindow(w);
        }
        static void BeginScreen()
        {
            GUIRecorder.Begin();
            Event.current = null;
            GUI.changed = false;
            GUI.enabled = true;
            GUIRecorder.indent = 0;
        }
        static void DrawWindow(EditorWindow w)
        {
            BeginScreen();
            Guard(w.DrawGUI);
            Guard(w.rootVisualElement.Record);
            var lines = GUIRecorder.End();
            Out.WriteLine($"window \"{w.titleContent?.text}\" ({w.GetType().Name})");
            Out.Write(Indent(lines));
        }
        static string Indent(string lines) => string.Concat(lines.Split('\n').Where(l => l.Length > 0).Select(l => "  " + l + "\n"));

        /// <summary>The inspector's editors, kept while their targets stay selected (as Unity's inspector keeps them between repaints).</summary>
        static readonly Dictionary<Object, Editor> inspectors = new Dictionary<Object, Editor>();
        static void Inspect()
        {
            var target = Selection.activeObject;
            var targets = !target ? new Object[0] : target is GameObject g ? g.GetComponents<Component>().Cast<Object>().ToArray() : new[] { target };
            // An imported asset whose importer has an editor of its own is inspected through that editor, as Unity's importer inspector.
            var importer = target && AssetDatabase.IsMainAsset(target) ? AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(target)) : null;
            if (importer != null && Editor.EditorTypeFor(importer.GetType()) != null) targets = new Object[] { importer };
            foreach (var stale in inspectors.Keys.Where(k => !targets.Contains(k)).ToList()) { var e = inspectors[stale]; inspectors.Remove(stale); if (e) Object.DestroyImmediate(e); }
            if (!target) { Out.WriteLine("nothing selected"); return; }
            Out.WriteLine($"inspector \"{target.name}\"");
            foreach (var t in targets)
            {
                if (t is Transform tr) { Out.WriteLine($"  Transform position = {tr.localPosition} rotation = {tr.localEulerAngles} scale = {tr.localScale}"); continue; }
                if (!inspectors.TryGetValue(t, out var editor) || !editor) inspectors[t] = editor = Editor.CreateEditor(t);
                BeginScreen();
                Guard(editor.OnInspectorGUI);
                var lines = GUIRecorder.End();
                Out.WriteLine("  " + t.GetType().Name);
                Out.Write(Indent(Indent(lines)));
                // An asset's preview pane: the editor's preview settings bar, then its preview drawn in a repaint.
                if (!AssetDatabase.Contains(t) && !(t is AssetImporter)) continue;
                BeginScreen();
                Guard(() => { if (editor.HasPreviewGUI()) { editor.OnPreviewSettings(); editor.OnPreviewGUI(new Rect(0, 0, 256, 256), GUIStyle.none); } });
                lines = GUIRecorder.End();
                if (lines.Length > 0) { Out.WriteLine("  preview"); Out.Write(Indent(Indent(lines))); }
            }
        }

        /// <summary>Carries out one command line; returns false once the editor quits.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int sp = line.IndexOf(' ');
            var cmd = sp < 0 ? line : line.Substring(0, sp);
            var arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "menus":
                    foreach (var i in Menu.Sorted())
                        Out.WriteLine((i.isChecked ? "[x] " : "") + i.path + (string.IsNullOrEmpty(i.shortcut) ? "" : "  (" + i.shortcut + ")"));
                    break;
                // A key chord ("#s") that no menu path matches runs the shortcut bound to it.
                case "menu": Guard(() => { if (Menu.Find(arg) != null || !ShortcutManagement.ShortcutTable.Run(arg)) Menu.Execute(arg); }); break;
                case "select": Select(arg); break;
                case "inspect": currentScreen = Inspect; Inspect(); break;
                case "window":
                    var type = AllTypes().FirstOrDefault(t => typeof(EditorWindow).IsAssignableFrom(t) && (t.Name == arg || t.FullName == arg));
                    var page = type == null ? SettingsProvider.Open(arg) : null;
                    // The editor's main toolbar is no window of its own: it draws as the screen clicks go to.
                    if (arg == "Toolbar") { currentScreen = () => { BeginScreen(); Guard(Toolbar.Open().Record); var lines = GUIRecorder.End(); Out.WriteLine("toolbar"); Out.Write(Indent(lines)); }; currentScreen(); }
                    else if (page != null) { currentScreen = () => { BeginScreen(); Guard(() => page.OnGUI("")); var lines = GUIRecorder.End(); Out.WriteLine($"settings \"{page.settingsPath}\""); Out.Write(Indent(lines)); }; currentScreen(); }
                    else if (type == null) Out.WriteLine("no window " + arg);
                    else Guard(() => { var wasOpen = EditorWindow.open.Any(x => x && x.GetType() == type); var w = EditorWindow.GetWindow(type); if (wasOpen) Draw(w); });
                    break;
                case "click": GUIRecorder.clicks.Add(arg); Redraw(); break;
                case "set":
                    int eq = arg.IndexOf('=');
                    if (eq < 0) { Out.WriteLine("usage: set <label> = <value>"); break; }
                    // While playing, a key, button, axis or "Joysticks" is input (see Input.HostSet), not a control.
                    if (Application.isPlaying && Input.HostSet(arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim())) { Out.WriteLine("input " + arg); break; }
                    GUIRecorder.values[arg.Substring(0, eq).Trim()] = arg.Substring(eq + 1).Trim();
                    Redraw();
                    break;
                case "answer": EditorUtility.answers.Enqueue(arg); break;
                case "deeplink": Guard(() => { if (!Needle.Deeplink.DeepLinkHandler.Handle(arg)) Out.WriteLine("no deep link handler for " + arg); }); break;
                case "hierarchy": PrintHierarchy(); break;
                case "play": SetPlaying(true); break;
                case "frames": Frames(int.TryParse(arg, out var n) ? n : 1); break;
                case "stop": SetPlaying(false); break;
                case "quit":
                    if (Application.isPlaying) SetPlaying(false);
                    if (!EditorApplication.AskQuit()) { Out.WriteLine("quit cancelled"); break; }
                    EditorApplication.RaiseQuitting();
                    AssetDatabase.SaveAssets();
                    File.WriteAllText(LastScenePath, SceneManager.GetActiveScene().path);
                    quitRequested = true;
                    // The editor's process ends on quit: work still pending gets a moment, then is abandoned.
                    Settle(2000);
                    return false;
                default: Out.WriteLine("unknown command " + cmd); break;
            }
            Settle();
            return !quitRequested;
        }

        static IEnumerable<Type> AllTypes() => AppDomain.CurrentDomain.GetAssemblies().SelectMany(TypesOf);

        /// <summary>Reads commands, one a line, until quit or the end of the input.</summary>
        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
                if (!Execute(line)) return;
            if (!quitRequested) Execute("quit");
        }

        static void Redraw()
        {
            if (currentScreen == null) { Out.WriteLine("no screen"); return; }
            GUI.changed = false;
            currentScreen();
            Settle();
            if (GUIRecorder.clicks.Count > 0 || GUIRecorder.values.Count > 0)
            {
                Out.WriteLine("no control " + string.Join(", ", GUIRecorder.clicks.Concat(GUIRecorder.values.Keys)));
                GUIRecorder.clicks.Clear(); GUIRecorder.values.Clear();
            }
            currentScreen?.Invoke();
        }

        static void Select(string path)
        {
            if (path.StartsWith("Assets/") || path.StartsWith("Packages/"))
            {
                // Unity's auto refresh: a file written since the last import is imported once the editor has the user's focus again.
                if (!AssetDatabase.AssetPathExists(path)) AssetDatabase.Refresh();
                var asset = AssetDatabase.LoadAssetAtPath<Object>(path);
                if (asset == null) { Out.WriteLine("no asset " + path); return; }
                Selection.activeObject = asset;
            }
            else
            {
                var go = FindInScene(path);
                if (go == null) { Out.WriteLine("no object " + path); return; }
                Selection.activeObject = go;
            }
            Out.WriteLine("selected " + path);
        }
        internal static GameObject FindInScene(string path)
        {
            var parts = path.Split('/');
            foreach (var root in SceneManager.AllRoots())
                if (root.name == parts[0])
                {
                    if (parts.Length == 1) return root;
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null) return t.gameObject;
                }
            return null;
        }

        static void PrintHierarchy()
        {
            foreach (var scene in SceneManager.scenes)
            {
                Out.WriteLine($"scene \"{scene.name}\"" + (scene.isDirty ? " *" : ""));
                foreach (var root in scene.roots.Where(g => g)) Print(root.transform, 1);
            }
        }
        static void Print(Transform t, int depth)
        {
            var comps = t.gameObject.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name);
            Out.WriteLine(new string(' ', 2 * depth) + t.name + (t.gameObject.activeSelf ? "" : " (inactive)") + " [" + string.Join(", ", comps) + "] " + t.localPosition);
            foreach (Transform c in t) Print(c, depth + 1);
        }

        // ---- play mode ----
        static string playSnapshot;

        internal static void SetPlaying(bool play)
        {
            if (play == Application.isPlaying) return;
            if (play)
            {
                EditorApplication.RaisePlayMode(PlayModeStateChange.ExitingEditMode);
                playSnapshot = SceneManagement.EditorSceneManager.SnapshotOpenScene();
                Application.isPlaying = true;
                Time.time = 0; Time.frameCount = 0;
                var methods = ProjectTypes.SelectMany(t => t.GetMethods(Static | BindingFlags.DeclaredOnly))
                    .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>())).Where(x => x.a != null).ToList();
                foreach (var x in methods.Where(x => x.a.loadType != RuntimeInitializeLoadType.AfterSceneLoad)) Guard(() => x.m.Invoke(null, null));
                var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
                foreach (var b in behaviours) Behaviour.Call(b, "Awake");
                foreach (var b in behaviours) if (b.isActiveAndEnabled) Behaviour.Call(b, "OnEnable");
                EditorHooks.PlayStarted = true;
                EditorHooks.PendingStart.AddRange(behaviours);
                foreach (var x in methods.Where(x => x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad)) Guard(() => x.m.Invoke(null, null));
                EditorApplication.RaisePlayMode(PlayModeStateChange.EnteredPlayMode);
                Out.WriteLine("playing");
            }
            else
            {
                EditorApplication.RaisePlayMode(PlayModeStateChange.ExitingPlayMode);
                // Leaving play mode here only calls OnDisable, and on every MonoBehaviour found,
                // with no isActiveAndEnabled test like the one used when play mode starts; Unity
                // calls OnDisable only on enabled behaviours of active objects, then OnDestroy as
                // the play-mode scene is unloaded.
                foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) Behaviour.Call(b, "OnDisable");
                Application.isPlaying = false;
                EditorHooks.PlayStarted = false;
                EditorHooks.PendingStart.Clear();
                if (playSnapshot != null) SceneManagement.EditorSceneManager.RestoreSnapshot(playSnapshot);
                EditorApplication.RaisePlayMode(PlayModeStateChange.EnteredEditMode);
                Out.WriteLine("stopped");
            }
        }

        static void Frames(int n)
        {
            if (!Application.isPlaying) { Out.WriteLine("not playing"); return; }
            for (int i = 0; i < n; i++)
            {
                // Start runs before a behaviour's first Update, also for behaviours added by another's Start.
                while (EditorHooks.PendingStart.Count > 0)
                {
                    var starting = EditorHooks.PendingStart.ToList();
                    EditorHooks.PendingStart.Clear();
                    foreach (var c in starting) if (c && c is Behaviour b && b.isActiveAndEnabled) Behaviour.Call(c, "Start");
                }
                var behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList();
                // Each frame here calls only Update and LateUpdate on the behaviours; Unity's
                // player loop also calls FixedUpdate, on its own fixed timestep, and this loop
                // never does.
                foreach (var b in behaviours) if (b) Behaviour.Call(b, "Update");
                Animator.StepAll(Time.deltaTime);
                foreach (var b in behaviours) if (b) Behaviour.Call(b, "LateUpdate");
                // Coroutines are stepped here only after LateUpdate, whereas Unity resumes
                // coroutines waiting on yield null right after the Update calls and before
                // LateUpdate.
                Coroutine.StepAll();
                Time.time += Time.deltaTime;
                Time.frameCount++;
                Settle(2000);
            }
            Out.WriteLine($"frame {Time.frameCount}");
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            internal Thread mainThread;
            int outstanding;
            public int Outstanding => Volatile.Read(ref outstanding);
            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == mainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(_ => { try { d(state); } finally { done.Set(); } }, null);
                done.Wait();
            }
            public override void OperationStarted() => Interlocked.Increment(ref outstanding);
            public override void OperationCompleted() => Interlocked.Decrement(ref outstanding);
            public override SynchronizationContext CreateCopy() => this;
            public bool RunPending()
            {
                bool any = false;
                while (queue.TryTake(out var item))
                {
                    any = true;
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return any;
            }
            public void WaitForWork(int ms)
            {
                if (queue.TryTake(out var item, ms)) { try { item.Item1(item.Item2); } catch (Exception e) { Debug.LogException(e); } }
            }
        }
    }
}

// Stand-in for the Editor Coroutines package (Unity.EditorCoroutines.Editor): enumerators stepped from EditorApplication.update,
// waiting on EditorWaitForSeconds (real time), custom yield instructions, async operations, other coroutines and nested enumerators;
// a running coroutine counts as work in progress for the editor, so the host settles only once it ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Unity.EditorCoroutines.Editor
{
    public class EditorWaitForSeconds
    {
        public float WaitTime { get; }
        public EditorWaitForSeconds(float time) { WaitTime = time; }
    }

    public class EditorCoroutine
    {
        static readonly List<EditorCoroutine> running = new List<EditorCoroutine>();
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly WeakReference owner;
        readonly bool owned;
        System.Threading.SynchronizationContext context;
        object waitingOn;
        double resumeAt;
        internal bool done;

        internal EditorCoroutine(IEnumerator routine, object owner)
        {
            owned = owner != null;
            this.owner = new WeakReference(owner);
            stack.Push(routine);
        }

        /// <summary>Runs up to the first yield; until it ends, the editor's main-thread context counts it as work in progress.</summary>
        internal void Start()
        {
            context = System.Threading.SynchronizationContext.Current;
            context?.OperationStarted();
            running.Add(this);
            if (running.Count == 1) { EditorApplication.update -= Tick; EditorApplication.update += Tick; }
            Step();
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            context?.OperationCompleted();
            running.Remove(this);
            if (running.Count == 0) EditorApplication.update -= Tick;
        }

        static void Tick()
        {
            foreach (var c in running.ToArray()) if (!c.done) c.Step();
        }

        bool OwnerGone => owned && (!owner.IsAlive || owner.Target is Object o && !o);

        bool Waiting()
        {
            switch (waitingOn)
            {
                case null: return false;
                case EditorWaitForSeconds _: return EditorApplication.timeSinceStartup < resumeAt;
                case CustomYieldInstruction y: return y.keepWaiting;
                case AsyncOperation op: return !op.isDone;
                case EditorCoroutine c: return !c.done;
                default: return false;
            }
        }

        void Step()
        {
            if (done) return;
            if (OwnerGone) { Stop(); return; }
            if (Waiting()) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case EditorWaitForSeconds w: waitingOn = w; resumeAt = EditorApplication.timeSinceStartup + w.WaitTime; return;
                    case CustomYieldInstruction cy: if (cy.keepWaiting) { waitingOn = cy; return; } continue;
                    case AsyncOperation op: if (!op.isDone) { waitingOn = op; return; } continue;
                    case EditorCoroutine ec: if (!ec.done) { waitingOn = ec; return; } continue;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: return;
                }
            }
            Stop();
        }
    }

    public static class EditorCoroutineUtility
    {
        /// <summary>Starts a coroutine that stops when its owner is collected or destroyed; it runs up to its first yield at once.</summary>
        public static EditorCoroutine StartCoroutine(IEnumerator routine, object owner)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            var c = new EditorCoroutine(routine, owner);
            c.Start();
            return c;
        }

        public static EditorCoroutine StartCoroutineOwnerless(IEnumerator routine) => StartCoroutine(routine, null);

        public static void StopCoroutine(EditorCoroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.Stop();
        }
    }
}

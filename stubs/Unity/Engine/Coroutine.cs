// Stand-in for Unity's coroutines: enumerators stepped once a frame by the host (yield instructions wait their time or frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class CustomYieldInstruction : IEnumerator
    {
        public virtual bool keepWaiting => false;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> p) { this.p = p; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> p) { this.p = p; } public override bool keepWaiting => p(); }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float waitUntil;
        internal bool done;
        internal IEnumerator root;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }
        internal static void Stop(Coroutine c) { if (c != null) { c.done = true; running.Remove(c); } }
        internal static void Stop(IEnumerator e) { foreach (var c in running.Where(c => c.root == e).ToList()) Stop(c); }
        internal static void StopAll(MonoBehaviour owner) { foreach (var c in running.Where(c => c.owner == owner).ToList()) Stop(c); }
        internal static IEnumerator Delay(float seconds, Action a) { yield return new WaitForSeconds(seconds); a(); }

        /// <summary>Steps every running coroutine once; the host calls this each frame.</summary>
        internal static void StepAll()
        {
            foreach (var c in running.ToList())
            {
                if (c.owner is Object o && !o) { Stop(c); continue; }
                c.Step();
            }
        }

        void Step()
        {
            if (done || Time.time < waitUntil) return;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (top is CustomYieldInstruction cy) { if (cy.keepWaiting) return; stack.Pop(); continue; }
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(this); return; }
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is WaitForSeconds w) { waitUntil = Time.time + w.seconds; return; }
                if (y is Coroutine inner) { if (!inner.done) { stack.Push(Wait(inner)); } return; }
                if (y is IEnumerator e2) { stack.Push(e2); continue; }
                // Any other yield value, such as null, WaitForEndOfFrame or WaitForFixedUpdate,
                // resumes on the next StepAll in this stub; Unity resumes WaitForEndOfFrame at the
                // end of the frame and WaitForFixedUpdate after the next physics step.
                return;
            }
            Stop(this);
        }
        static IEnumerator Wait(Coroutine c) { while (!c.done) yield return null; }
    }
}

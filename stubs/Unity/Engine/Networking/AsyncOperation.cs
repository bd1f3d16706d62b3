// Stand-in for Unity's AsyncOperation: work finishing in the background; completed is raised on the editor's main thread
// (through the synchronization context the operation was started on, if any), once, also for handlers added after the end.
using System;
using System.Threading;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly object gate = new object();
        Action<AsyncOperation> handlers;
        bool raised;
        volatile bool done;
        SynchronizationContext context;

        public bool isDone => done;
        public virtual float progress => done ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                bool now;
                lock (gate) { now = raised; if (!now) handlers += value; }
                if (now) value?.Invoke(this);
            }
            remove { lock (gate) handlers -= value; }
        }

        /// <summary>Called when the work starts, on the thread that started it: keeps that thread's context busy until the end.</summary>
        internal void Begin()
        {
            context = SynchronizationContext.Current;
            context?.OperationStarted();
        }

        /// <summary>Called from any thread when the work is over: isDone at once, then completed on the starting context.</summary>
        internal void Finish()
        {
            done = true;
            var ctx = context;
            if (ctx == null) { Raise(); return; }
            ctx.Post(_ => { try { Raise(); } finally { ctx.OperationCompleted(); } }, null);
        }

        void Raise()
        {
            Action<AsyncOperation> h;
            lock (gate) { if (raised) return; raised = true; h = handlers; handlers = null; }
            if (h == null) return;
            foreach (Action<AsyncOperation> f in h.GetInvocationList())
            {
                try { f(this); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

// Stand-in for Unity's editor callback attributes (UnityEditor.Callbacks): the host runs [DidReloadScripts] methods after it loads the scripts.
using System;

namespace UnityEditor.Callbacks
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DidReloadScripts : Attribute
    {
        public int callbackOrder { get; }
        public DidReloadScripts() { }
        public DidReloadScripts(int callbackOrder) { this.callbackOrder = callbackOrder; }
    }
}

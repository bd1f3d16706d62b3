// Stand-in for Unity's script compilation pipeline (UnityEditor.Compilation): the SDK comes already built, so a compile request is only reported.
using UnityEngine;

namespace UnityEditor.Compilation
{
    public static class CompilationPipeline
    {
        public static void RequestScriptCompilation() { lock (Debug.Output) Debug.Output.WriteLine("script compilation requested"); }
    }
}

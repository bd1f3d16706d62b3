using UnityEngine;
using UnityEditor;
using System;

namespace ALVERIX.SolvaZo.Core
{
    public class CreateSymbol : MonoBehaviour
    {
        public static void AddSymbol(string name)
        {
            BuildTargetGroup group = EditorUserBuildSettings.selectedBuildTargetGroup;
            string symbol = PlayerSettings.GetScriptingDefineSymbolsForGroup(group);

            // Exact match against the ';'-separated entries, so adding is idempotent.
            if (System.Array.Find(symbol.Split(';'), n => n == name) != null) return;

            symbol = symbol + ";" + name;


            PlayerSettings.SetScriptingDefineSymbolsForGroup(group, symbol);
        }

        public static void RemoveSymbol(string name)
        {
            BuildTargetGroup group = EditorUserBuildSettings.selectedBuildTargetGroup;
            string symbol = PlayerSettings.GetScriptingDefineSymbolsForGroup(group);

            if (System.Array.Find(symbol.Split(';'), n => n == name) == null) return;

            // Only entries that exactly match the name are dropped; the remaining entries are
            // rejoined with ';' so no stray separator is left. Longer symbols that contain the
            // name, e.g. "DEEPLINK2" for "DEEPLINK", are kept intact.
            symbol = string.Join(";", System.Array.FindAll(symbol.Split(';'), n => n != name));


            PlayerSettings.SetScriptingDefineSymbolsForGroup(group, symbol);
        }

    }
}

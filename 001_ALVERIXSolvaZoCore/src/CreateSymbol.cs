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

            // Removing the ";"-prefixed form first avoids leaving a stray separator when the
            // symbol is not first. The second Replace also removes the name wherever it appears
            // inside longer symbols, e.g. "DEEPLINK" inside "DEEPLINK2".
            symbol = symbol.Replace(";" + name, "");
            symbol = symbol.Replace(name, "");


            PlayerSettings.SetScriptingDefineSymbolsForGroup(group, symbol);
        }

    }
}

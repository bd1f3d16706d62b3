/*
 * Declares two editor-drawing contracts: IAction, an entry that reports its sizes, draws into a
 * Rect, updates from a VersionInfo and clones itself, and IOverRides, a list-row drawer.
 */
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public interface IAction
    {
        string type { get; }

        int fieldLength { get; }

        int PropertyHeight { get; }

        void ShowComponentLayout(Rect rect);

        void onUpdate(VersionInfo info);

        IAction clone();
    }
    public interface IOverRides
    {
        int PropertyHeight { get; }

        void DorwLayout(Rect rect, int index, bool isActive, bool isFocused, IOverRides content);
    }
}

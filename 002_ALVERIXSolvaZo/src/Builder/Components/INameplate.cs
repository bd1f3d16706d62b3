/*
 * Declares the contract for a nameplate entry that is drawn into a given editor Rect and refreshed
 * from a VersionInfo.
 */
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public interface INameplate
    {
        string type { get; }

        int fieldLength { get; }

        int PropertyHeight { get; }

        void ShowComponentLayout(Rect rect);

        void OnUpdate(VersionInfo info);
    }
}

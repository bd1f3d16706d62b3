/*
 * Static events let other code supply the handling when a prohibited asset name is detected, when
 * essential objects are generated, and before the release folder is cleaned. Each Invoke method
 * raises its event directly.
 */
using System;

namespace ALVERIX.SolvaZo.Core
{
    public class EventBridge
    {
        public static event Func<string, ProhibitedAsestNameAction> OnDetectedProhibitedAssetName;
        public static event Action OnGenerateEssentialObjects;
        public static event Action OnBeforeCleanReleaseFolder;

        public static ProhibitedAsestNameAction InvokeDetectedProhibitedAssetName(string fileName)
            => OnDetectedProhibitedAssetName.Invoke(fileName);

        public static void InvokeGenerateEssentialObjects()
            => OnGenerateEssentialObjects.Invoke();

        public static void InvokeBeforeCleanReleaseFolder()
            => OnBeforeCleanReleaseFolder.Invoke();
    }
}

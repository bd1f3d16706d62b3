using System;
using System.Linq;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// The build stage: runs the build hooks of every component in the open scene (init, begin,
    /// then end, or fail when a hook throws, passing the failure on) and records whether it succeeded.
    /// </summary>
    public static class BuildProcessSystem
    {
        public static bool isBuildProcessSucceed { get; private set; }

        public static Task Execute(bool isUpload)
        {
            isBuildProcessSucceed = false;
            var behaviours = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true);
            try
            {
                foreach (var handler in behaviours.OfType<IBuildProcessInitHandler>()) handler.OnBuildProcessInit();
                foreach (var handler in behaviours.OfType<IBuildProcessBeginHandler>()) handler.OnBuildProcessBegin();
                foreach (var handler in behaviours.OfType<IBuildProcessEndHandler>()) handler.OnBuildProcessEnd();
                isBuildProcessSucceed = true;
            }
            catch (Exception)
            {
                foreach (var handler in behaviours.OfType<IBuildProcessFailHandler>()) handler.OnBuildProcessFail();
                throw;
            }
            return Task.CompletedTask;
        }
    }
}

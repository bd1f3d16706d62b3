using System;
using System.Threading.Tasks;
using UnityEngine;

namespace ALVERIX.SolvaZo.Utilities
{
    /// <summary>
    /// Fire-and-forget for tasks started from GUI code: the task runs on, and a fault is logged
    /// instead of being lost.
    /// </summary>
    public static class TaskExtensions
    {
        public static async void Forget(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

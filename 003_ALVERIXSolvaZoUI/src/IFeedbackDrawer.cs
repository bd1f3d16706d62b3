/*
 * Contract for disposable feedback drawers that render through a single Draw call.
 */
using System;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI { 
public interface IFeedbackDrawer : IDisposable
    {
        void Draw();
    }

}

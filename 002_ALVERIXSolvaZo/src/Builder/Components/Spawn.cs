using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A spawn point entry: position and Euler rotation, three components each.
    /// </summary>
    [Serializable]
    public class Spawn
    {
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
    }
}

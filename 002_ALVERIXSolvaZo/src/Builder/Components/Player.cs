using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// The world's player entry: spawn position and rotation, third-person camera rotation and
    /// movement settings. The arrays hold three components each.
    /// </summary>
    [Serializable]
    public class Player
    {
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        public float[] tpsrotate = new float[3];
        public bool jump = true;
        public float jumpvelocity = 1f;
        public float movespeed = 1f;
        public float movespeedupratio = 2f;
        public bool crpmode = false;
    }
}

/*
 * Holds the settings of one Input Manager axis entry, with defaults for a key or mouse button
 * axis. JoystickAxisHelper copies each field into a new entry.
 */
namespace ALVERIX.SolvaZo.Components
{
    public class InputAxis
    {
        public string name = "";
        public string descriptiveName = "";
        public string descriptiveNegativeName = "";
        public string negativeButton = "";	
        public string positiveButton = "";
        public string altNegativeButton = "";
        public string altPositiveButton = "";
        public float gravity = 0f;	
        public float dead = 0.001f;		
        public float sensitivity = 1;
        public bool snap = false;	
        public bool invert = false;	
        public AxisType type = AxisType.KeyOrMouseButton;	
        /// <summary>
        /// Counted from 1; AddInputData stores axis - 1.
        /// </summary>
        public int axis = 1;
        public int joyNum = 0;	
    }
}

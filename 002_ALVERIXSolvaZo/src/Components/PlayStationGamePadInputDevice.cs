/*
 * Gamepad input for controllers detected as PlayStation. Initialize registers the right stick
 * axes, and the getters read those axes along with the standard Horizontal, Vertical and Jump
 * inputs.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public class PlayStationGamePadInputDevice: IInputDevice
    {
        public void Initialize()
        {
            // Axis numbers are 1-based here; they are stored in the Input Manager as 4 and 2.
            JoystickAxisHelper.AddJoystickAxes("JoystickRightX", 5);
            JoystickAxisHelper.AddJoystickAxes("JoystickRightY", 3);
        }

        public Vector2 GetMoveDirection()
        {
            var z = Input.GetAxis("Horizontal");
            var x = Input.GetAxis("Vertical");
            // The first component is Horizontal and the second is Vertical.
            return new Vector2(z, x);
        }

        public bool GetJump()
        {
            return Input.GetButtonDown("Jump");
        }

        public Vector2 GetCameraMove()
        {
            var x = Input.GetAxis("JoystickRightX");
            var y = Input.GetAxis("JoystickRightY");
            return new Vector2( x, y );
        }

        public float GetScroll()
        {
            // Scroll comes from the mouse wheel axis, not from the pad.
            return Input.GetAxis("Mouse ScrollWheel");
        }
    }
}

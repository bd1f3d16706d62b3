/*
 * Gamepad input for controllers detected as Xbox. Initialize registers right stick axes and two
 * joystick buttons. The getters read these together with the standard axes, and the two buttons
 * stand in for a scroll wheel.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public class XBoxGamePadInputDevice: IInputDevice
    {
        public void Initialize()
        {
            // Axes 4 and 5 are 1-based here and stored as 3 and 4; buttons 4 and 5 become
            // "joystick button 4" and "joystick button 5".
            JoystickAxisHelper.AddJoystickAxes("JoystickRightX", 4);
            JoystickAxisHelper.AddJoystickAxes("JoystickRightY", 5);
            JoystickAxisHelper.AddJoystickButton("LeftButton", 4);
            JoystickAxisHelper.AddJoystickButton("RightButton", 5);
        }

        public Vector2 GetMoveDirection()
        {
            var x = Input.GetAxis("Vertical");
            var z = Input.GetAxis("Horizontal");
            // The first component is Vertical and the second is Horizontal.
            return new Vector2(x, z);
        }

        public bool GetJump()
        {
            return Input.GetButtonDown("Jump");
        }

        public Vector2 GetCameraMove()
        {
            var x = Input.GetAxis("JoystickRightX");
            // The vertical stick value is negated before use.
            var y = -Input.GetAxis("JoystickRightY");
            return new Vector2( x, y );
        }

        public float GetScroll()
        {
            // LeftButton is checked first, so holding both buttons gives -1.
            if (Input.GetButton("LeftButton"))
            {
                return -1;
            }

            if (Input.GetButton("RightButton"))
            {
                return 1;
            }

            return 0;
        }
    }
}

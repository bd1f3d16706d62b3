/*
 * Gamepad input for controllers detected as Switch. Movement and jump come from the standard axes
 * and buttons, and the camera reads the JoystickRightX and JoystickRightY axes.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public class SwitchGamePadInputDevice: IInputDevice
    {
        /// <summary>
        /// Registers no Input Manager axes.
        /// </summary>
        public void Initialize()
        {
        }

        public Vector2 GetMoveDirection()
        {
            var z = Input.GetAxis("Horizontal");
            var x = Input.GetAxis("Vertical");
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
            // Always 0, so scrolling while this pad is active comes only from the mouse wheel
            // added by InputComponent.
            return 0;
        }
    }
}

/*
 * Reads keyboard and mouse through the legacy Input class. Movement comes from W/S and D/A, camera
 * motion from the mouse while the left button is held, and scroll from the wheel axis.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{ 
    public class KeyboardMouseInputDevice: IInputDevice
    {
        public void Initialize()
        {
        }

        public Vector2 GetMoveDirection()
        {
            // W is checked before S, so holding both gives 1. x is the forward/back component here
            // and z is the sideways one.
            var x = Input.GetKey(KeyCode.W) ? 1 :
                Input.GetKey(KeyCode.S) ? -1 : 0;
            var z = Input.GetKey(KeyCode.D) ? 1 :
                Input.GetKey(KeyCode.A) ? -1 : 0;
            return new Vector2(x, z);
        }

        public bool GetJump()
        {
            return Input.GetButtonDown("Jump");
        }

        public Vector2 GetCameraMove()
        {
            // Mouse movement only turns the camera while the primary button is held; otherwise it
            // is zero.
            if (!Input.GetMouseButton(0)) return Vector2.zero;
            var x = Input.GetAxis("Mouse X");
            var y = Input.GetAxis("Mouse Y");
            return new Vector2(x, y);
        }

        public float GetScroll()
        {
            return Input.GetAxis("Mouse ScrollWheel");
        }
    }
}

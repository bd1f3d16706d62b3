/*
 * Defines categories of input axes and devices, and a device contract with an Initialize call plus
 * queries for move and camera vectors, jump state and scroll amount.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public enum AxisType
    {
        KeyOrMouseButton,
        MouseMovement,
        JoystickAxis,
    }

    public enum InputDeviceType
    {
        Unsupported,
        KeyboardMouse,
        XBoxGamePad,
        PlayStationGamePad,
        SwitchGamePad,
    }

    public interface IInputDevice
    {
        void Initialize();

        Vector2 GetMoveDirection();

        bool GetJump();

        Vector2 GetCameraMove();

        float GetScroll();
    }
}

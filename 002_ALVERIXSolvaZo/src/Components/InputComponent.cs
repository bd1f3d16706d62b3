/*
 * Combines keyboard/mouse input with at most one detected gamepad and exposes the result through
 * static getters. Awake and OnDestroy set and clear the static instance. Start builds the device
 * map, registers keyboard/mouse and looks up the settings object. Update checks the first joystick
 * name each frame, and when the detected pad type changes it creates and initializes that pad's
 * device once. Every getter reads keyboard/mouse first, then joins in the current pad unless
 * gamepad use is turned off or no supported pad is present.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;

namespace ALVERIX.SolvaZo.Components
{
    using UnityEngine;

    public class InputComponent : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; while it is null, every getter returns false or
        /// zero.
        /// </summary>
        private static InputComponent s_instance;
        
        private Dictionary<InputDeviceType, IInputDevice> _inputDevices;
        private InputDeviceType _currentInputDeviceType;
    
        /// <summary>
        /// May stay null if no DalnevikCloudSetting is in the scene; the getters then allow gamepad
        /// input.
        /// </summary>
        private DalnevikCloudSetting _setting;
        
        public static bool GetJump()
        {
            if (s_instance == null) return false;
            // The map is created in Start, so calls made after Awake but before Start get neutral
            // values.
            if (s_instance._inputDevices == null) return false;
            var keyBoardMouse = s_instance._inputDevices[InputDeviceType.KeyboardMouse];
            var keyBoardMouseJump = keyBoardMouse.GetJump();
            // Only a settings object that says useGamePad is false limits input to keyboard and
            // mouse.
            if(s_instance._setting != null && !s_instance._setting.BaseSetting.useGamePad) return keyBoardMouseJump;
            if (s_instance._currentInputDeviceType == InputDeviceType.Unsupported) return keyBoardMouseJump;
            // Jump is ORed, so a press on either the keyboard or the pad counts.
            return keyBoardMouseJump || s_instance._inputDevices[s_instance._currentInputDeviceType].GetJump();
        }

        public static Vector2 GetMoveDirection()
        {
            if (s_instance == null) return Vector2.zero;
            if (s_instance._inputDevices == null) return Vector2.zero;
            var keyBoardMouse = s_instance._inputDevices[InputDeviceType.KeyboardMouse];
            var keyBoardMouseDirection = keyBoardMouse.GetMoveDirection();
            if(s_instance._setting != null && !s_instance._setting.BaseSetting.useGamePad) return keyBoardMouseDirection;
            if (s_instance._currentInputDeviceType == InputDeviceType.Unsupported) return keyBoardMouseDirection;
            // The vectors are added and not clamped. For example, D held gives keyboard (0,1), and
            // with a pad at (0,0.5) the result is (0,1.5).
            return keyBoardMouseDirection + s_instance._inputDevices[s_instance._currentInputDeviceType].GetMoveDirection();
        }

        public static Vector2 GetCameraMove()
        {
            if (s_instance == null) return Vector2.zero;
            if (s_instance._inputDevices == null) return Vector2.zero;
            var keyBoardMouse = s_instance._inputDevices[InputDeviceType.KeyboardMouse];
            var keyBoardMouseCameraMove = keyBoardMouse.GetCameraMove();
            if(s_instance._setting != null && !s_instance._setting.BaseSetting.useGamePad) return keyBoardMouseCameraMove;
            if (s_instance._currentInputDeviceType == InputDeviceType.Unsupported) return keyBoardMouseCameraMove;
            // Mouse and stick camera movement are summed in the same way as movement.
            return keyBoardMouseCameraMove + s_instance._inputDevices[s_instance._currentInputDeviceType].GetCameraMove();
        }

        public static float GetScroll()
        {
            if (s_instance == null) return 0;
            if (s_instance._inputDevices == null) return 0;
            var keyBoardMouse = s_instance._inputDevices[InputDeviceType.KeyboardMouse];
            var keyBoardMouseScroll = keyBoardMouse.GetScroll();
            if(s_instance._setting != null && !s_instance._setting.BaseSetting.useGamePad) return keyBoardMouseScroll;
            if (s_instance._currentInputDeviceType == InputDeviceType.Unsupported) return keyBoardMouseScroll;
            // Wheel and pad scroll values are added, so both can act in the same frame.
            return keyBoardMouseScroll + s_instance._inputDevices[s_instance._currentInputDeviceType].GetScroll();
        }
        
        public void Awake()
        {
            s_instance = this;
        }

        public void OnDestroy()
        {
            s_instance = null;
        }

        public void Start()
        {
            _inputDevices = new Dictionary<InputDeviceType, IInputDevice>();
            _setting = FindObjectOfType<DalnevikCloudSetting>();
            InitializeKeyboardMouse();
        }

        public void Update()
        {
            var inputDeviceType = GetInputDeviceType();
            // Devices are only touched when the detected type changes, not every frame.
            if (_currentInputDeviceType == inputDeviceType) return;
            _currentInputDeviceType = inputDeviceType;
            // Unsupported is still stored as current, so the getters fall back to keyboard/mouse
            // alone.
            if (inputDeviceType == InputDeviceType.Unsupported) return;
            // A device made earlier is reused when that pad type comes back, so Initialize runs
            // once per type.
            if (!_inputDevices.ContainsKey(inputDeviceType))
            {
                InitializeInputDevice(inputDeviceType);
            }
        }

        private void InitializeKeyboardMouse()
        {
            _inputDevices[InputDeviceType.KeyboardMouse] = new KeyboardMouseInputDevice();
        }

        private void InitializeInputDevice(InputDeviceType inputDeviceType)
        {
            switch (inputDeviceType)
            {
                case InputDeviceType.XBoxGamePad:
                    _inputDevices[InputDeviceType.XBoxGamePad] = new XBoxGamePadInputDevice();
                    break;
                case InputDeviceType.PlayStationGamePad:
                    _inputDevices[InputDeviceType.PlayStationGamePad] = new PlayStationGamePadInputDevice();
                    break;
                case InputDeviceType.SwitchGamePad:
                    _inputDevices[InputDeviceType.SwitchGamePad] = new SwitchGamePadInputDevice();
                    break;
            }

            // GetInputDeviceType returns only the three pad types or Unsupported, and Update
            // filters out Unsupported, so one of the cases above has filled this key.
            _inputDevices[inputDeviceType].Initialize();
        }
        
        private InputDeviceType GetInputDeviceType()
        {
            var joystickNames = Input.GetJoystickNames();
            
            if(joystickNames.Length == 0)
            {
                return InputDeviceType.Unsupported;
            }
            // Only the first reported joystick is examined; other connected pads do not affect the
            // choice.
            var deviceName = joystickNames[0];
            // Checks are ordinal substring matches tried in this order, so a name containing
            // "Xbox" wins over the later patterns.
            if (deviceName.Contains("Xbox"))
            {
                return InputDeviceType.XBoxGamePad;
            }
            if (deviceName.Contains("Wireless Controller"))
            {
                return InputDeviceType.PlayStationGamePad;
            }
            if (deviceName.Contains("Switch"))
            {
                return InputDeviceType.SwitchGamePad;
            }

            return InputDeviceType.Unsupported;
        }
    }
}

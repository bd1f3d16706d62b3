/*
 * Drives a player avatar from input. Start copies speed values from a PlayerSetting if one exists,
 * places the object at its pose, and adds a CharacterController, a CameraController and a
 * VRMInstance loaded from the first AvatarSetting entry. Each Update, unless UseRootMotion is set,
 * Move reads input and starts a timed turn toward the camera-relative direction. It then
 * accelerates the horizontal velocity, adds jump and gravity, moves the controller and advances
 * the turn. _moveDire carries velocity from frame to frame, and the turn fields are written by
 * Turn and read by UpdateTurn.
 */
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.FileManagement;

using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class PlayObjectContainer : MonoBehaviour
    {
        private CharacterController _controller;

        // turn value
        private bool  _turnUpdating = false;
        /// <summary>
        /// _startTime and _endTime bound the current turn in Time.time seconds, and UpdateTurn maps
        /// the time between them onto 0..1.
        /// </summary>
        private float _startTime;
        private float _endTime;
        private Vector3 _startDirection;
        /// <summary>
        /// Signed turn in radians, where a positive value turns toward the character's left,
        /// applied to _startDirection through RotateInXZ.
        /// </summary>
        private float _turnAngle;
        private Vector3 _turnDire;
        
        private VRMInstance   _vrmInstance  = null;
        private UnityEngine.Camera        _camera = null;
        
        /// <summary>
        /// When set, Update zeroes _moveDire and skips Move, so this component neither moves nor
        /// turns the controller.
        /// </summary>
        public bool  UseRootMotion = false;
        public float MoveSpeed  = 5f;
        public float RotateSpeed = 360;
        public float SpeedUpRadio = 5f;
        /// <summary>
        /// With the default gravity of -9.81, this starts at about 4.9 units per second upward.
        /// </summary>
        public float JumpSpeed = -Physics.gravity.y*0.5f;
        public bool  CanJump = true;
        public float DebugSpeed = 1;
        
        private bool    _canJump = true;
        /// <summary>
        /// Current vertical velocity, kept across frames so gravity can integrate it while
        /// airborne.
        /// </summary>
        private float   _jumpAcc = -1;
        private Vector3 _moveDire;
        
        /// <summary>
        /// Looked up on every access from the VRMInstance's root object, and null until that object
        /// exists.
        /// </summary>
        public Animator ObjectAnimator
        {
            get
            {
                if (_vrmInstance == null) return null;
                if (_vrmInstance.PreviewObject == null) return null;
                return _vrmInstance.PreviewObject.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Cached after the first call, and when no camera is tagged MainCamera a new tagged one is
        /// created so Move and Turn always have a camera.
        /// </summary>
        public UnityEngine.Camera MainCamera
        {
            get
            {
                if (_camera == null)
                {
                    if (UnityEngine.Camera.main != null)
                    {
                        _camera = UnityEngine.Camera.main;
                    }
                    else
                    {
                        var g = new GameObject("MainCamera")
                        {
                            tag = "MainCamera"
                        };
                        _camera = g.AddComponent<UnityEngine.Camera>();
                    }
                }
                return _camera;
            }
        }
        
        public void Start()
        {
            //一応playerSettingを拾うスクリプトを書いておく
            PlayerSetting playerSetting = FindObjectOfType<PlayerSetting>();
            
            if (playerSetting != null)
            {
                MoveSpeed = playerSetting.player.movespeed;
                JumpSpeed = playerSetting.player.jumpvelocity;
                // This becomes the acceleration step in Accelerate, so movespeed 4 and ratio 1.5
                // give 4 × 1.5 × 2 = 12 units/s².
                SpeedUpRadio = playerSetting.player.movespeed * playerSetting.player.movespeedupratio * 2;
            }
            
            if (playerSetting != null)
            {
                transform.SetPositionAndRotation(playerSetting.transform.position, playerSetting.transform.rotation);
            }
            
            // CharacterController のセットアップ
            this._controller = this.gameObject.AddComponent<CharacterController>();
            this._controller.center = Vector3.up * 1.08f;

            // カメラコントローラーのセットアップ
            this.gameObject.AddComponent<CameraController>();

            // VRM初期化
            var vrmInstance = this.gameObject.AddComponent<VRMInstance>();

            this._vrmInstance = vrmInstance;

            var settings = FindObjectOfType<AvatarSetting>();

            if (settings == null) return;
            if (settings.avatars.Count == 0) return;

            var file = settings.avatars[0];
            // fileMode 0 selects the vrm asset, and any other value selects hrmPng.
            if (file.fileMode == 0)
            {
                vrmInstance.ModeFile = file.vrm;
            }
            else
            {
                vrmInstance.ModeFile = file.hrmPng;
            }
        }

        public void Update()
        {
            if (UseRootMotion)
            {
                _moveDire = Vector3.zero;
            }
            else Move();
        }

        public void Move()
        {
            // 移動の計算
            var moveDire = InputComponent.GetMoveDirection();
            // Turn gets the raw input and returns on its own when the input is zero.
            Turn(moveDire);
            
            // Input x maps to camera forward and input y to camera right; y is then cleared so the
            // camera's pitch cannot push the character into or off the ground.
            Vector3 tempDire = MainCamera.transform.TransformDirection(new Vector3(moveDire.y, 0, moveDire.x));
            tempDire.y = 0;

            // Below this threshold the horizontal velocity snaps to zero instead of slowing down
            // through Accelerate.
            if (tempDire.magnitude > 0.01f)
            {
                tempDire.Normalize();
                
                var animator = ObjectAnimator;
                // With input but no avatar Animator yet, the method returns before moving the
                // controller or advancing the turn.
                if (animator == null) return;
                animator.SetFloat("XVelocity", tempDire.x);
                animator.SetFloat("ZVelocity", tempDire.z);
                _moveDire = Accelerate(tempDire * MoveSpeed);
            }
            else
            {
                //動いていない
                _moveDire = Vector3.zero;
            }

            // Holds the raw input magnitude, not the actual speed.
            DebugSpeed = moveDire.magnitude;

            _moveDire = JumpUpdate(_moveDire);

            // 移動させる
            _controller.Move(_moveDire * Time.deltaTime);

            // Runs after Turn in the same frame, so a newly started turn already advances by one
            // frame.
            UpdateTurn();
        }

        private Vector3 JumpUpdate(Vector3 moveDire)
        {
            // isGrounded reflects the previous _controller.Move call, so the grounded branch
            // depends on last frame's downward push.
            if (_controller.isGrounded && _canJump)
            {
                if (InputComponent.GetJump())
                {
                    // Only stores the launch velocity, while moveDire.y stays as Accelerate left
                    // it; the upward motion comes from the airborne branch once the controller
                    // stops reporting grounded.
                    _jumpAcc = JumpSpeed;
                    //アニメーション再生
                    var animator = ObjectAnimator;
                    if (animator != null) animator.SetTrigger("Jump");
                }
                else
                {
                    // A constant downward push keeps the controller touching the ground, so
                    // isGrounded stays true on the next frame.
                    moveDire.y = Physics.gravity.y;
                    _jumpAcc = 0;
                }
            }
            else
            {
                // Euler integration: with JumpSpeed 4.9, gravity -9.81 and a delta time of 0.02,
                // the velocity drops by about 0.196 each frame and the peak comes after about 0.5
                // s.
                _jumpAcc += Physics.gravity.y*Time.deltaTime;
                moveDire.y = _jumpAcc;
            }
            return moveDire;
        }

        private Vector3 Accelerate(Vector3 moveDire)
        {
            Vector3 toward = new Vector3(_moveDire.x, 0, _moveDire.z);
            // Moves the previous horizontal velocity a fixed step toward the target: SpeedUpRadio
            // 5 at a delta time of 0.02 gives 0.1 per frame, and when the target equals the
            // current value the step is zero.
            var delta = SpeedUpRadio * Time.deltaTime * (moveDire - toward).normalized;

            _moveDire += delta;

            // Removes the vertical part left by JumpUpdate, so it does not carry into horizontal
            // acceleration.
            _moveDire.y = 0;

            return _moveDire;
        }

        private void UpdateTurn()
        {
            if (!_turnUpdating) return;

            // If the turn angle was zero, the end and start times match and t becomes infinite,
            // which the clamp turns into 1.
            var t = (Time.time - _startTime) / (_endTime - _startTime);
            _turnUpdating = t < 1;
            t = Mathf.Clamp01(t);
            var direction = RotateInXZ(_startDirection, Mathf.Lerp(0, _turnAngle, t));
            transform.LookAt(transform.position + direction, Vector3.up);
        }

        private void Turn(Vector2 moveDire)
        {
            //moveDireをカメラの方向からの方向ベクトルに変換する
            //カメラの方向から向きを導き、それに回転させる
            if (Mathf.Approximately(moveDire.magnitude, 0))
            {
                return;
            }
                
            var mainCamera = MainCamera;

            Vector3 forward = mainCamera.transform.forward;
            Vector3 right = mainCamera.transform.right;
            forward.y = 0;
            forward.Normalize();

            // For example, input (1, 0) faces camera forward and (0, 1) faces camera right.
            Vector3 dire = forward * moveDire.x + right * moveDire.y;
            dire.Normalize();

            _turnDire = dire;
                
            _startDirection = transform.forward;
            Vector3 rightDire = transform.right;

            // Mathf.Sign(0) is 1, so a target straight ahead or straight behind counts as a left
            // turn.
            float turnAngle = Vector3.Angle(_startDirection, _turnDire) * Mathf.Sign(-Vector3.Dot(rightDire, _turnDire));
            
            float angle = turnAngle * Mathf.Deg2Rad;

            float speed = RotateSpeed;
            
            // Starting one frame in the past makes the UpdateTurn call in the same frame already
            // show progress.
            _startTime = Time.time - Time.deltaTime;
            // The duration is the angle over RotateSpeed, so 90° at 360°/s lasts 0.25 s; every
            // frame with input restarts the turn from the current facing.
            _endTime = Mathf.Abs(turnAngle / speed) + _startTime;
            
            _turnAngle = angle;
            
            _turnUpdating = true;
        }

        /// <summary>
        /// Rotates the flattened, normalized direction about the vertical axis by an angle in
        /// radians; forward (0,0,1) at +90° gives (-1,0,0), and a vertical input gives a zero
        /// vector.
        /// </summary>
        public static Vector3 RotateInXZ(Vector3 direction, float angle)
        {
            direction.y = 0;
            direction.Normalize();

            var sin = Mathf.Sin(angle);
            var cos = Mathf.Cos(angle);

            var x = direction.x * cos - direction.z * sin;
            var z = direction.x * sin + direction.z * cos;

            return new Vector3(x, 0, z);
        }
    }
}

/*
 * Builds the character's animation setup at runtime and then drives it. InitAllClip collects clips
 * from avatar motion entries, five fixed gesture files and face clips into one name-keyed
 * dictionary. It then copies a controller asset and gives each clip to every state, in any layer
 * or nested machine, whose name matches the clip's key. After that, Update feeds movement
 * parameters from the CharacterController and input each frame. OnAnimatorMove applies root motion
 * through the same CharacterController when enabled. Update does nothing until InitAllClip has set
 * the Animator reference.
 */
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.FileManagement;

using System.Collections.Generic;
using System.IO;

using UnityEditor;
using UnityEditor.Animations;
using UnityEngine.Rendering;

using UnityEngine;



namespace ALVERIX.SolvaZo.Builder.Components
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorInstance : MonoBehaviour
    {
        /// <summary>
        /// Fraction of each frame's root rotation that is applied: 0.5 turns a 10° clip rotation
        /// into 5°, 1 applies it fully, 0 ignores it.
        /// </summary>
        public float RotateFix = 0.5f;

        private readonly TimeBool _isGroundDelay = new TimeBool( 0.5f , false );

        private const string ControllerPath = @"Animator/PlayerCharacter.controller";
        
        private AnimatorController _srcController;
        
        private Dictionary<string, AnimatorState> _name2State;

        private Dictionary<string, AnimatorStateMachine> _name2Machine;

        private Animator _animtor;

        private Dictionary<string, AnimationClip> _name2Clip;

        private CharacterController _controller;

        /// <summary>
        /// Must be assigned before Update runs, since its velocity and grounded state drive the
        /// animator parameters.
        /// </summary>
        public CharacterController Controller;
        public bool UseRootMotion;


        /// <summary>
        /// Keys for the fixed gesture clips; a clip is used only by a controller state with exactly
        /// this name.
        /// </summary>
        private static readonly string s_motionGood = "Good";
        private static readonly string s_motionNoGood = "NoGood";
        private static readonly string s_motionClap = "Clap";
        private static readonly string s_motionOK = "OK";
        private static readonly string s_motionStand = "Stand";
        /// <param name="chunk"></param>
        public void InitAllClip( VRMChunk chunk )
        {
            // Set first, because CreateMotion passes this Animator to the decoder.
            _animtor = GetComponent<Animator>();
            string basepath = PathManager.GetPlayModeFolderPath;
            string controllerPath = Path.Combine(basepath, ControllerPath);

            var controller = AssetDatabase.LoadAssetAtPath<AnimatorController>( controllerPath );
            // On a missing controller nothing is built and the clip dictionary stays unset.
            if( controller == null )
            {
                Debug.LogError( "Controller not found" );
                return;
            }

            // Motion names, gesture keys and face clip names share this dictionary, and Add throws
            // on a repeated key, so names must be unique across all three sources.
            _name2Clip = new Dictionary<string, AnimationClip>();
            var avatarSetting = FindObjectOfType<MyAvatarsSetting>();
            SetMotion( avatarSetting );
            CreateEmotoAnimation();
            CreateFaceAnimation( chunk );

            // States are edited on this instance, so the loaded asset keeps its own motions.
            var instance = Instantiate( controller );
            foreach( var layer in instance.layers )
            {
                AnimatorStateMachine machine = layer.stateMachine;
                SetStateMachine( machine , _name2Clip );
            }

            _animtor.runtimeAnimatorController = instance;
        }

        public void Update()
        {
            var anim = _animtor;
            if( anim == null ) return;

            float yVelocity = Controller.velocity.y;
            anim.SetFloat( "YVelocity" , yVelocity );

            // The 0.1 threshold keeps very small move input from counting as walking.
            bool isWalking = InputComponent.GetMoveDirection().magnitude > 0.1f;
            anim.SetBool( "IsWalking" , isWalking );



            anim.SetBool( "IsFall" , !Controller.isGrounded );


        }

        public void OnDestroy()
        {
            if( _srcController != null )
            {
                DestroyImmediate( _srcController );
            }
        }


        /// <summary>
        /// Implementing this callback makes Unity hand root motion to this method instead of moving
        /// the transform itself.
        /// </summary>
        public void OnAnimatorMove()
        {
            if( !UseRootMotion || !_animtor.applyRootMotion ) return;

            transform.rotation *= Quaternion.Slerp( Quaternion.identity , _animtor.deltaRotation , RotateFix );
            Vector3 v = _animtor.deltaPosition;

            if( Controller == null ) return;
            // One unit of downward push is added each call so Move keeps the controller pressed
            // onto the ground, while its collisions stop it sinking through.
            Controller.Move( v + Vector3.down );
            Controller.transform.rotation = transform.rotation;
        }

#region AnimationCreate

        private void SetMotion( MyAvatarsSetting setting )
        {
            // Each entry's HEM asset is decoded into a clip keyed by its motion name; entries that
            // decode to nothing are skipped.
            foreach( MotionBlock block in setting.myavatar.motions )
            {
                //CreateMotion
                string path = AssetDatabase.GetAssetPath( block.hem );
                AnimationClip clip = CreateMotion( path , block.loop );

                if( clip == null )
                {
                    continue;
                }

                _name2Clip.Add( block.motionName , clip );
            }
        }

        /// <summary>
        /// Uses only the first decoded clip and rewrites its settings: full length, looping only
        /// when isLoop is set, original orientation and Y position kept. Returns null when decoding
        /// gives no clips.
        /// </summary>
        private AnimationClip CreateMotion( string hemPath , bool isLoop , bool humanoid = true )
        {
            var animator = _animtor;
            var clips = DecodeHEM.GetAnimationClips( hemPath , animator );
            if( clips == null || clips.Count == 0 )
                return null;

            AnimationClip clip = clips[ 0 ];
            AnimationClipSettings setting = new AnimationClipSettings
            {
                startTime = 0f ,
                stopTime = clip.length ,
                orientationOffsetY = 0 ,
                level = 0 ,
                cycleOffset = 0 ,
                heightFromFeet = false ,
                mirror = false ,
                loopBlend = true ,
                keepOriginalOrientation = true ,
                keepOriginalPositionY = true ,
                loopTime = isLoop
            };
            AnimationUtility.SetAnimationClipSettings( clip , setting );

            return clip;
        }


        /// <summary>
        /// The five files are non-looping, and the hand file is stored under Clap and the pray file
        /// under Stand. A file that fails to decode leaves its state's existing motion in place.
        /// </summary>
        void CreateEmotoAnimation()
        {
            string startPath = PathManager.GetGenericMotionFolderPath;
            var goodPath = Path.Combine(startPath, "DalnevikCloud_thumbsup.hem");
            var ngPath = Path.Combine(startPath, "DalnevikCloud_ng.hem");
            var okPath = Path.Combine(startPath, "DalnevikCloud_ok.hem");
            var handPath = Path.Combine(startPath, "DalnevikCloud_hand.hem");
            var prayPath = Path.Combine(startPath, "DalnevikCloud_pray.hem");
            var goodClip = CreateMotion( goodPath , false );
            var ngClip = CreateMotion( ngPath , false );
            var okClip = CreateMotion( okPath , false );
            var clapClip = CreateMotion( handPath , false );
            var standClip = CreateMotion( prayPath , false );

            if( goodClip != null)
                _name2Clip.Add( s_motionGood , goodClip );
            if( ngClip != null )
                _name2Clip.Add( s_motionNoGood , ngClip );
            if( okClip != null )
                _name2Clip.Add( s_motionOK , okClip );
            if( clapClip != null )
                _name2Clip.Add( s_motionClap , clapClip );
            if( standClip != null )
                _name2Clip.Add( s_motionStand , standClip );
        }

        void CreateFaceAnimation( VRMChunk chunk )
        {
            var faceClips = BlendShapeAnimationHelper.CreateFaceClip( chunk , gameObject );
            foreach( var clip in faceClips )
            {
                _name2Clip.Add( clip.name , clip );
            }
        }

#endregion

        /// <summary>
        /// Visits nested machines depth-first before the machine's own states; a state with no
        /// matching key keeps the motion it already had.
        /// </summary>
        private void SetStateMachine( AnimatorStateMachine machine , Dictionary<string, AnimationClip> clips )
        {
            foreach( var childStateMachine in machine.stateMachines )
            {
                SetStateMachine( childStateMachine.stateMachine , clips );
            }

            foreach( var childState in machine.states )
            {
                AnimationClip clip;
                if( !clips.TryGetValue( childState.state.name , out clip ) )
                {
                    continue;
                }

                childState.state.motion = clip;
            }
        }
    }
}

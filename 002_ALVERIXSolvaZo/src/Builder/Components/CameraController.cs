/*
 * Third-person orbit camera. Start creates a pivot object and parents the main camera to it. Each
 * LateUpdate, the pivot follows this object's position plus a distance-dependent height and turns
 * with camera input within pitch limits. The camera then slides along the pivot's local Z toward a
 * scroll-set distance, shortened by a backward raycast. Limits are re-read from the scene's
 * WorldCameraSetting every frame, overriding inspector values.
 */
using UnityEngine;

using ALVERIX.SolvaZo;
using ALVERIX.SolvaZo.Components;



namespace ALVERIX.SolvaZo.Builder.Components
{
    public class CameraController : MonoBehaviour
    {
        public Vector3 Offset = new Vector3( 0 , 1 , 0 );
        public float MouseScrollSpeed = 10f;

        public float AxisSpeed = 360f;


        public float MinDistance = 1f;
        public float MaxDistance = 10f;
        public float MaxRayDistance = 1000f;
        public float CameraOffset = 0.5f;

        /// <summary>
        /// _setDistance accumulates scroll input; _currentDistance is that value clamped to this
        /// frame's allowed range.
        /// </summary>
        private float _currentDistance = 1f;
        private float _setDistance = 1f;


        public float NearOffsetY = 0f;
        public float FarOffsetY = 0f;

        public float MaxPitchAngle = 6f;

        public GameObject CameraObject { get; private set; }

        public void Start()
        {
            CameraObject = new GameObject( "CameraObject" );
            var camObj = CameraObject;
            var cam = UnityEngine.Camera.main;
            if( cam != null )
            {
                cam.transform.SetParent( camObj.transform );
            }
        }

        public void LateUpdate()
        {
            if( CameraObject == null ) return;

            var worldCameraSetting = FindObjectOfType<WorldCameraSetting>();
            MaxDistance = worldCameraSetting.cameraSetting.tpsmaxdistance;
            MaxRayDistance = worldCameraSetting.raycastmaxdistance;
            NearOffsetY = worldCameraSetting.cameraSetting.tpsnearoffsety;
            FarOffsetY = worldCameraSetting.cameraSetting.tpsfaroffsety;
            MaxPitchAngle = worldCameraSetting.cameraSetting.tpspitchmaxangle;


            Vector3 offset = Offset;
            // Example: Min 1, Max 10 and current 5 give t = 4/9; with Near 0.2 and Far 0.6 the
            // lerp runs from 0.2 to 0.8 and adds about 0.47 to Offset.y.
            float t = ( _currentDistance - MinDistance ) / ( MaxDistance - MinDistance );
            offset.y += Mathf.Lerp( NearOffsetY , FarOffsetY + NearOffsetY , t );


            // The pivot follows by position only, after this frame's movement has been applied.
            CameraObject.transform.position
                = transform.position + offset;

            UpdateRotation();
            UpdateCameraDistance();
        }

        private void UpdateCameraDistance()
        {
            float scroll = InputComponent.GetScroll();

            float scrollSpeed = MouseScrollSpeed * scroll;

            float setDistance = _setDistance;

            float maxDistance = MaxDistance;
            _setDistance = setDistance - scrollSpeed;

            // A hit behind the pivot caps the distance: a wall 3 units back with CameraOffset 0.5
            // allows at most 2.5.
            if( TryCameraCast( out RaycastHit hit ) )
            {
                var hitDistance = Mathf.Max( hit.distance , MinDistance );
                maxDistance = Mathf.Min( hitDistance - CameraOffset , maxDistance );
            }

            _currentDistance = Mathf.Clamp( _setDistance , MinDistance , maxDistance );

            float cameraDistance = Mathf.Abs( UnityEngine.Camera.main.transform.localPosition.z );
            // Mathf.Sign returns 1 for zero, so a distance already reached takes the first branch
            // and stays put.
            float sign = Mathf.Sign( _currentDistance - cameraDistance );

            if( sign > 0 )
            {
                float distance = cameraDistance + sign * MouseScrollSpeed * Time.deltaTime; //snap
                if( distance > _currentDistance ) distance = _currentDistance;
                UnityEngine.Camera.main.transform.localPosition = new Vector3( 0 , 0 , -distance );
            }
            else
            {
                // Moving in runs a thousand times faster than moving out, so the camera reaches a
                // shorter target within about one frame.
                float fastSpeed = MouseScrollSpeed * 1000f;
                float distance = cameraDistance + sign * fastSpeed * Time.deltaTime;
                if( distance < _currentDistance ) distance = _currentDistance;
                UnityEngine.Camera.main.transform.localPosition = new Vector3( 0 , 0 , -distance );
            }
        }

        /// <summary>
        /// Pitch arrives as an eulerAngles value in 0..360. Values above 270 (looking up) are held
        /// in 315..360 and the rest in -80..90, so 300 becomes 315 and 120 becomes 90.
        /// </summary>
        private float XAdjust( float x )
        {
            if( x > 270 )
            {
                return Mathf.Clamp( x , 315 , 360 );
            }
            else
            {
                return Mathf.Clamp( x , -80 , 90 );
            }
        }

        private void UpdateRotation()
        {
            float speed = AxisSpeed * Time.deltaTime;
            Vector2 value = InputComponent.GetCameraMove();
            float x = value.x * speed;
            float y = value.y * speed;

            Vector3 eulerAngle = CameraObject.transform.eulerAngles;
            eulerAngle.x -= y;
            eulerAngle.y += x;

            eulerAngle.x = XAdjust( eulerAngle.x );
            eulerAngle.z = 0; //roll fix

            CameraObject.transform.eulerAngles = eulerAngle;
        }


        private bool TryCameraCast( out RaycastHit hit )
        {
            // Casts backward from the pivot, along the line the camera sits on.
            Ray ray = new Ray( CameraObject.transform.position , -CameraObject.transform.forward );
            return Physics.Raycast( ray , out hit , MaxRayDistance );
        }
    }
}

/*
 * Derives pitch, yaw and roll angles in degrees from a transform's up and forward vectors,
 * starting from an identity basis. Roll is the turn about the basis Z axis that lines its X axis
 * up with a horizontal axis lying across the up vector. Pitch then turns the rolled Y axis onto
 * the up vector. Yaw is measured from the result to forward but is not applied.
 */
using UnityEngine;
using Object = System.Object;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public static class RotateTransformHelper
    {
        public static Vector3 GetDalnevikCloudEuler(this Transform obj)
        {
            Matrix4x4 yawPitchRollMatrix = Matrix4x4.identity;

            Vector3 world_up = obj.up;

            Vector4 i_coef = yawPitchRollMatrix.GetColumn(0);
            double roll_angle = 0.0f;

            // ロールを考慮するために傾きの影響を受けないはず軸を計算
            Vector3 j_coef;
            double epsilon = 0.000001f;
            if(Mathf.Abs(world_up.y) < epsilon)
            {
                // 0除算
                j_coef = new Vector3(0.0f, (world_up.x > 0.0f ? -1 : +1), 0.0f);
            }
            else
            {
                // The dot product of this vector with up is ux - ux = 0, so it lies across up in
                // the XY plane; when up.y is near zero, ±Y takes its place.
                j_coef = new Vector3(1, -world_up.x / world_up.y, 0.0f).normalized;//正規化
            }
            if(!Mathf.Approximately(Vector3.Dot(world_up, i_coef), 0.0f))
            {
                // ロールの調整
                roll_angle = VectorAngle(yawPitchRollMatrix.GetColumn(0), j_coef,
                    yawPitchRollMatrix.GetColumn(2));
                yawPitchRollMatrix = Matrix4x4.Rotate(Quaternion.Euler(0, 0, (float)roll_angle)) * yawPitchRollMatrix; 
            }

            // ピッチの調整
            var j1_coef = yawPitchRollMatrix.GetColumn(1);
            var pitch_angle = VectorAngle(j1_coef, world_up, yawPitchRollMatrix.GetColumn(0));
            yawPitchRollMatrix = Matrix4x4.Rotate(Quaternion.AngleAxis(pitch_angle,
                yawPitchRollMatrix.GetColumn(0))) * yawPitchRollMatrix;

            // ヨーの調整
            var k1_coef = yawPitchRollMatrix.GetColumn(2);
            var yaw_angle = VectorAngle(k1_coef, obj.forward, yawPitchRollMatrix.GetColumn(1));

            return new Vector3(pitch_angle, yaw_angle, (float) roll_angle);
        }

        /// <summary>
        /// Unsigned angle from Vector3.Angle, with the sign taken from whether the cross product
        /// points along the axis; parallel or opposite vectors give a cross of zero and count as
        /// positive.
        /// </summary>
        private static float VectorAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            var unsignedAngle = Vector3.Angle(from, to);
            var cross = Vector3.Cross(from, to);

            var sign = Mathf.Sign(Vector3.Dot(axis, cross));

            return unsignedAngle * sign;
        }
    }
}

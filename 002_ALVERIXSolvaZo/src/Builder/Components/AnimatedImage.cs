/*
 * Holds one texture with a position, rotation and scale. Both constructors start with zero
 * position and rotation and a unit scale, so a new image is untransformed. The second constructor
 * also takes the texture, which may be null.
 */
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFromAttribute(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [System.Serializable]
    public class AnimatedImage
    {
        public Texture2D texture;
        public Vector3 pos;
        public Vector3 rotate;
        public Vector3 scale;

        public AnimatedImage()
        {
            texture = null;
            pos = Vector3.zero;
            rotate = Vector3.zero;
            scale = Vector3.one;
        }

        public AnimatedImage(Texture2D texture)
        {
            this.texture = texture;
            pos = Vector3.zero;
            rotate = Vector3.zero;
            scale = Vector3.one;
        }

    }
}

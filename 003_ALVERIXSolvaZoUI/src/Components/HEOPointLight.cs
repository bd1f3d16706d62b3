/*
 * Inspector-serialized point light settings; the shown class holds data only and has no methods.
 */
using System;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A point light: colour (optionally enhanced per channel), range and visibility.
    /// </summary>
    [DisallowMultipleComponent]
    public class HEOPointLight : MonoBehaviour
    {
        /// <summary>
        /// Serializable, so Unity stores it inline inside the component and shows it as a foldout
        /// in the inspector.
        /// </summary>
        [Serializable]
        public class PointLight
        {
            public float range = 10f;
            public bool show = true;
        }

        [SerializeField] private Color _color = Color.white;
        [SerializeField] private PointLight _pointLight = new PointLight();
        [SerializeField] private bool _shouldEnhance;
        [SerializeField] private float _enhanceRed = 1f;
        [SerializeField] private float _enhanceGreen = 1f;
        [SerializeField] private float _enhanceBlue = 1f;
    }
}

/*
 * A serializable label with a name and an English name, set only by the constructor and exposed
 * through read-only properties. The backing fields are private but marked SerializeField, so Unity
 * still stores them.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarType
    {
        [SerializeField] private string _label;
        [SerializeField] private string _name;
        [SerializeField] private string _nameEn;
        public string Label => _label;
        public string Name => _name;
        public string NameEn => _nameEn;

        public AvatarType(string label, string name, string nameEn)
        {
            _label = label;
            _name = name;
            _nameEn = nameEn;
        }
    }
}

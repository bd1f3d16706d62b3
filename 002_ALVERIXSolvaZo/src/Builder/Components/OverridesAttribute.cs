/*
 * A class-level attribute that gives an override type a row height and the name of the method that
 * draws it; AudioOverrides sets both.
 */
using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class OverridesAttribute : Attribute
    {
        public int PropertyHeight { get; set; }

        public string SerializedMethodName { get; set; }

        public OverridesAttribute(int propertyHeight = 20, string serializedMethodName = "DorwLayoutSerializedObject")
        {
            PropertyHeight = propertyHeight;
            SerializedMethodName = serializedMethodName;
        }
    }
}

using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Marks a property or field whose value is written to the world JSON; Name is the JSON key,
    /// the member's own name when none is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonableProperty : Attribute
    {
        public string Name;

        public JsonableProperty(string name = null)
        {
            Name = name;
        }
    }
}

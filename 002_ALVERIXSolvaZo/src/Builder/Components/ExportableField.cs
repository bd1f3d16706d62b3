using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Marks a field or property holding a file asset that the build exports with the world.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExportableField : Attribute
    {
    }
}

/*
 * Marker attribute with no data, usable once per method and not passed on to overrides.
 */
using System;

namespace ALVERIX.SolvaZo.Core
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class EditorStartupAttribute : Attribute { }
}

/*
 * Marker attribute with no data, allowed once per method and not inherited by overriding methods.
 */
using System;

namespace ALVERIX.SolvaZo.Core
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class EditorInitialStartupAttribute : Attribute { }
}

/*
 * Marks static methods that VersionUpdateManager calls with a VersionInfo.
 */
using System;

namespace ALVERIX.SolvaZo.Core
{
  [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
  public sealed class VersionUpdateAttribute : Attribute { }
}

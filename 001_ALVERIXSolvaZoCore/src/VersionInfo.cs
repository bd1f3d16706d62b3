/*
 * Carries the stored and the current package version to update handlers.
 */
namespace ALVERIX.SolvaZo.Core
{
  public class VersionInfo
  {
    public string OldVersion;
    public string NewVersion;

    public override string ToString() => "OldVersion:" + this.OldVersion + "\tNewVersion:" +
      this.NewVersion;
  }
}

/*
 * Plain data holder for a scoped registry and a package. The constructor stores each argument as
 * given without checks, and AddScopedRegistry reads the name, URL and scopes from it.
 */
using System.Collections.Generic;

public class ScopedRegistryInfo
{
    public string RegistryName { get; set; }
    public string RegistryUrl { get; set; }
    public List<string> Scopes { get; set; }
    public string PackageName { get; set; }
    public string PackageVersion { get; set; }

    public ScopedRegistryInfo(string registryName, string registryUrl, List<string> scopes, string packageName, string packageVersion)
    {
        RegistryName = registryName;
        RegistryUrl = registryUrl;
        Scopes = scopes;
        PackageName = packageName;
        PackageVersion = packageVersion;
    }
}

/// <summary>
/// A package as the package manager page lists it: one entry of the package server's list
/// (name, title, version, size of the zip in bytes) and whether it is installed here.
/// </summary>
public class PackageInstallInformation
{
    public string name;
    public string title;
    public string version;
    public long size;
    public bool install;
}

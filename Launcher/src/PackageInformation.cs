/// <summary>
/// An installed content package as the main menu lists it: its name (the folder beside the
/// launcher and the name ATSConfig's checkpackage lists), the title and version it was installed
/// with, its bookmark and when it last ran (DateTime ticks, 0 never). PackageManager keeps the
/// list in Output/package.bin.
/// </summary>
public class PackageInformation
{
    public string name;
    public string title;
    public string version;
    public bool bookmark;
    public long recent;
}

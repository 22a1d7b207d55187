// Stand-in for a content package's program (a game the launcher installs and runs). The start
// command packs this exe, renamed after each package (ZEROING.exe, ...), into the package zips;
// it prints "<its name> ran" and exits.
using System;
using System.IO;
using System.Reflection;

static class Program
{
    static void Main()
    {
        Console.WriteLine(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + " ran");
    }
}

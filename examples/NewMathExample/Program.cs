// Reads sensor settings, computes the screen point of one shot and prints conver_final.
// Usage: NewMathExample.exe SETTINGS.json C1 C2 C3 C4 TEMP INCH SUBTYPE
using System;
using System.Globalization;
using System.IO;
using System.Net.Json;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 8)
        {
            Console.Error.WriteLine("usage: NewMathExample SETTINGS.json C1 C2 C3 C4 TEMP INCH SUBTYPE");
            return 2;
        }
        var settings = new JsonTextParser().Parse(File.ReadAllText(args[0]));
        var math = new LorraLor.NewMath();
        math.SetSetting(settings);
        math.NewFiguresStart(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]),
            double.Parse(args[5], CultureInfo.InvariantCulture), int.Parse(args[6]), int.Parse(args[7]));
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "x={0:0.##} y={1:0.##}",
            math.conver_final[0], math.conver_final[1]));
        return 0;
    }
}

// Host of the launcher: does the engine's and the boards' part, no more. It sets
// Application.dataPath to the install layout the launcher's fixed paths imply, loads the scene
// list and the resources, runs the frame loop at about 60 frames a second of real time, and
// reads commands from standard input, one a line, run between frames on the loop's thread:
//   key NAME        a KeyCode pressed for one frame (key Return, key UpArrow, ...)
//   touch X Y       a tap at screen pixel X,Y (origin bottom left)
//   sensor LINE     a line from the sensor board, e.g. {"C1":1200,"C2":1500,"C3":1800,"C4":1400,"T":25}
//   keypad LINE     a line from the keypad board, e.g. {S}
//   screen          prints the text screen between "--- screen ---" and "--- end ---"
//   wait SECONDS    keeps the loop running that long before the next command
//   quit            Application.Quit, then exit (also at the end of the input)
//   begin           a try begins behind the licence gate: the boot page, as CoProc does when the
//                   product page answers 1 (registered); the licence itself stays unpassed
// Usage (from the run folder): mono LauncherHost.exe [SCENE] [RESOURCES]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The launcher's host: the engine's frame loop and the two serial boards, driven by standard input.
/// </summary>
static class Program
{
    const int FramesPerSecond = 60;

    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();

    static int Main(string[] args)
    {
        string repo = FindRepo();
        string scene = args.Length > 0 ? args[0] : Path.Combine(repo, "stubs", "UnityEngine", "Launcher.scene");
        string resources = args.Length > 1 ? args[1] : Path.Combine(repo, "Launcher", "Resources");

        // The run folder (the current directory) stands for the root of drive C:. PathForDocumentsFile
        // and CreateDirectory take two segments off dataPath, so "<exe folder>/<product>_Data" in
        // the install folder puts Output where the fixed path of NewMathDllSearch names it; GetPath
        // (four segments off) gives the package folders beside the launcher.
        string cwd = Directory.GetCurrentDirectory().Replace('\\', '/');
        Application.dataPath = cwd + "/C:/FentaDor/Fentador/Launcher/Launcher/Launcher_Data";

        EngineHost.LoadScene(scene, resources);

        Thread reader = new Thread(ReadInput);
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double frameTime = 1.0 / FramesPerSecond;
        double next = 0;
        int waitFrames = 0;
        while (EngineHost.Running)
        {
            // One command a frame, so each key press and tap gets frames of its own.
            string command;
            if (waitFrames > 0)
            {
                waitFrames--;
            }
            else if (commands.TryDequeue(out command))
            {
                waitFrames = Execute(command);
                if (!EngineHost.Running)
                {
                    break;
                }
            }

            EngineHost.Step();

            next += frameTime;
            double ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            else if (ahead < -frameTime)
            {
                // Behind by more than a frame (a slow frame): start pacing again from now.
                next = clock.Elapsed.TotalSeconds;
            }
        }
        Environment.Exit(0);
        return 0;
    }

    /// <summary>
    /// Runs one command line; returns the frames to run before the next command.
    /// </summary>
    static int Execute(string line)
    {
        string trimmed = line.Trim();
        if (trimmed.Length == 0)
        {
            return 0;
        }
        int space = trimmed.IndexOf(' ');
        string name = space < 0 ? trimmed : trimmed.Substring(0, space);
        string rest = space < 0 ? "" : trimmed.Substring(space + 1).Trim();

        switch (name)
        {
            case "key":
                KeyCode key;
                if (Enum.TryParse(rest, true, out key) && Enum.IsDefined(typeof(KeyCode), key))
                {
                    EngineHost.PressKey(key);
                }
                else
                {
                    Console.WriteLine("unknown key: " + rest);
                }
                return 0;
            case "touch":
                string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                float x, y;
                if (xy.Length == 2
                    && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    EngineHost.Tap(x, y);
                }
                else
                {
                    Console.WriteLine("touch needs X Y: " + trimmed);
                }
                return 0;
            case "sensor":
                Singleton<MHSerialInterface>.Instance.OnRecv(rest, (int)ENUM_SERIAL_TYPE.SENSOR);
                return 0;
            case "keypad":
                Singleton<MHSerialInterface>.Instance.OnRecv(rest, (int)ENUM_SERIAL_TYPE.KEYPAD);
                return 0;
            case "screen":
                Console.WriteLine("--- screen ---");
                string text = EngineHost.ScreenText();
                Console.Write(text);
                if (text.Length > 0 && !text.EndsWith("\n"))
                {
                    Console.WriteLine();
                }
                Console.WriteLine("--- end ---");
                return 0;
            case "wait":
                float seconds;
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    return (int)Math.Round(seconds * FramesPerSecond);
                }
                Console.WriteLine("wait needs SECONDS: " + trimmed);
                return 0;
            case "begin":
                Singleton<LauncherUIProductPage>.Instance.Close();
                LauncherMainScript.eGAME_STATE = GAME_STATE.BOOT;
                Singleton<LauncherUIBootPage>.Instance.StartShow();
                return 0;
            case "quit":
                Application.Quit();
                return 0;
            default:
                Console.WriteLine("unknown command: " + trimmed);
                return 0;
        }
    }

    /// <summary>
    /// Queues standard input's lines; the end of the input is a quit.
    /// </summary>
    static void ReadInput()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            commands.Enqueue(line);
        }
        commands.Enqueue("quit");
    }

    /// <summary>
    /// The repository holding this example: the first folder above the program that has the scene list.
    /// </summary>
    static string FindRepo()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (dir != null)
        {
            if (File.Exists(Path.Combine(dir, "stubs", "UnityEngine", "Launcher.scene")))
            {
                return dir;
            }
            dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
        }
        return Directory.GetCurrentDirectory();
    }
}

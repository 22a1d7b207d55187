/*
 * Resolves folders relative to the Unity player's data path and wraps System.IO calls to read,
 * write, move, find and delete files and folders, mostly by joining a base path and a name with
 * "/". The path builders share one static StringBuilder, so each takes its string out before the
 * next builder clears it. JSON config and level data come from a fallback chain: a copy under
 * Output read through LibAES256, then StreamingAssets, then a Resources text asset, and a copy
 * from either later source is written back to Output. It also looks for, and kills, running
 * processes by name.
 */
using System;
using System.IO;
using System.Net.Json;
using System.Text;
using Ionic.Zip;
using UnityEngine;

public class MHFileManager
{
	/// <summary>
	/// Scratch buffer shared by every join below. Each user sets Length to 0 before appending, so a
	/// nested call such as GetPath calling GetDataPath works only because the inner result is
	/// already a string before the outer clear.
	/// </summary>
	private static StringBuilder m_sb = new StringBuilder();

	/// <summary>
	/// Within these methods it is only ever set, to false, by ResetConfig.
	/// </summary>
	public static bool CreateFile { get; private set; }

    public static string GetDataPath(int n)
	{
		string[] parts = Application.dataPath.Split('/');
		// Keeps all but the last n '/'-separated segments and adds a trailing slash. For example,
		// "/x/y/Data" splits into "", "x", "y" and "Data"; with n = 1, count is 3 and the result
		// is "/x/y/".
		int count = parts.Length - n;
		// When n is at least the segment count the result is null, and GetPath or GetPathExe then
		// append nothing for it, returning only the name.
		if (0 >= count)
		{
			return null;
		}
		int i = 0;
		m_sb.Length = 0;
		while (i < count)
		{
			m_sb.Append(parts[i]);
			m_sb.Append("/");
			i++;
		}
		return m_sb.ToString();
	}

	public static string GetPath(string strDirName)
	{
		string dataPath = GetDataPath(4);
		m_sb.Length = 0;
		m_sb.Append(dataPath);
		m_sb.Append(strDirName);
		return m_sb.ToString();
	}

	public static string GetPathExe()
	{
		// The folder that holds the data folder, followed by productName and ".exe".
		string dataPath = GetDataPath(1);
		m_sb.Length = 0;
		m_sb.Append(dataPath);
		m_sb.Append(Application.productName);
		m_sb.Append(".exe");
		return m_sb.ToString();
	}

	/// <summary>
	/// Returns false, moving nothing, when the source is missing or the destination already exists.
	/// Errors from File.Move propagate.
	/// </summary>
	public static bool MoveFile(string source, string destination)
	{
		if (!File.Exists(source))
		{
			return false;
		}
		if (File.Exists(destination))
		{
			return false;
		}
		File.Move(source, destination);
		return true;
	}

	/// <summary>
	/// Same checks as MoveFile, applied to directories.
	/// </summary>
	public static bool MoveDir(string source, string destination)
	{
		if (!Directory.Exists(source))
		{
			return false;
		}
		if (Directory.Exists(destination))
		{
			return false;
		}
		Directory.Move(source, destination);
		return true;
	}

	public static string FindExeFile(string dir)
	{
		if (!Directory.Exists(dir))
		{
			return null;
		}
		string[] files = Directory.GetFiles(dir);
		foreach (string file in files)
		{
			// Compares the last four characters case-sensitively, so ".EXE" does not match. The
			// first match in GetFiles order wins.
			string extension = file.Substring(file.Length - 4, 4);
			if (extension.CompareTo(".exe") == 0)
			{
				return file;
			}
		}
		return null;
	}

	public static string FindFile(string dir, string strFileName)
	{
		if (!Directory.Exists(dir))
		{
			return null;
		}
		string[] files = Directory.GetFiles(dir);
		foreach (string file in files)
		{
			// GetFiles yields full paths, so strFileName must be the whole path in the same form,
			// not a bare file name.
			if (file.CompareTo(strFileName) == 0)
			{
				return file;
			}
		}
		return null;
	}

	public static byte[] ReadFile(string strPath)
	{
		if (!File.Exists(strPath))
		{
			return null;
		}
		using (FileStream fileStream = new FileStream(strPath, FileMode.Open, FileAccess.Read))
		{
			// The buffer is sized from the stream length, so the whole file is read in one call.
			byte[] bytes = new byte[fileStream.Length];
			fileStream.Read(bytes, 0, bytes.Length);
			return bytes;
		}
	}

	public static byte[] ReadFile(string strPath, string strFileName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		return ReadFile(m_sb.ToString());
	}

	public static string ReadFileToString(string strPath, string strFileName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		byte[] bytes = ReadFile(m_sb.ToString());
		if (bytes == null)
		{
			return null;
		}
		// Decodes with the platform's default encoding, the same one the string WriteFile
		// overloads use to encode.
		return Encoding.Default.GetString(bytes);
	}

	public static string ReadFileToString(string strPath, string strDir, string strFileName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDir);
		byte[] bytes = ReadFile(m_sb.ToString(), strFileName);
		if (bytes == null)
		{
			return null;
		}
		return Encoding.Default.GetString(bytes);
	}

	/// <summary>
	/// The default FileMode.Append creates the file or adds to its end. The method returns true or
	/// throws.
	/// </summary>
	public static bool WriteFile(string strPath, byte[] bytes, FileMode mode = FileMode.Append)
	{
		using (FileStream fileStream = new FileStream(strPath, mode, FileAccess.Write))
		{
			fileStream.Write(bytes, 0, bytes.Length);
		}
		return true;
	}

	public static bool WriteFile(string strPath, string strDir, string strFileName, string strData)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDir);
		// CreateDirectory resolves its argument against a base folder, but Path.Combine returns a
		// rooted argument unchanged. So for an absolute strPath, the folder created is the one
		// written into.
		CreateDirectory(m_sb.ToString());
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strFilePath = m_sb.ToString();
		byte[] bytes = Encoding.Default.GetBytes(strData);
		// No mode is passed, so this appends; repeated calls grow the file.
		WriteFile(strFilePath, bytes);
		return true;
	}

	public static bool WriteFile(string strPath, string strDir, string strFileName, byte[] bytes)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDir);
		CreateDirectory(m_sb.ToString());
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strFilePath = m_sb.ToString();
		WriteFile(strFilePath, bytes);
		return true;
	}

	public static bool WriteFile(string strPath, string strFileName, byte[] byteData)
	{
		CreateDirectory(strPath);
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strFilePath = m_sb.ToString();
		WriteFile(strFilePath, byteData);
		return true;
	}

	public static bool WriteFile(string strPath, string strFileName, string strData, FileMode mode = FileMode.Append)
	{
		CreateDirectory(strPath);
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strFilePath = m_sb.ToString();
		byte[] bytes = Encoding.Default.GetBytes(strData);
		// The mode is passed through, so FileMode.Create, for example, replaces the file instead
		// of appending.
		WriteFile(strFilePath, bytes, mode);
		return true;
	}

	public static void SetFileAttribute(string strPath)
	{
		if (!Directory.Exists(strPath))
		{
			return;
		}
		// Sets every file in the tree, at any depth, to Normal, which clears the read-only flag
		// that makes deletes throw.
		FileInfo[] files = new DirectoryInfo(strPath).GetFiles("*.*", SearchOption.AllDirectories);
		foreach (FileInfo fileInfo in files)
		{
			fileInfo.Attributes = FileAttributes.Normal;
		}
	}

	public static void DeleteFile(string strPath)
	{
		if (!File.Exists(strPath))
		{
			return;
		}
		File.Delete(strPath);
	}

	public static void DeleteFiles(string strPath, string strDirectoryName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDirectoryName);
		string strDirPath = m_sb.ToString();
		if (!Directory.Exists(strDirPath))
		{
			return;
		}
		string[] files = Directory.GetFiles(strDirPath);
		// The loop deletes each top-level file, working from the end, with the delete in the
		// loop's iterator part. The folder itself stays, emptied.
		for (int i = files.Length; --i >= 0; File.Delete(files[i]))
		{
		}
		string[] directories = Directory.GetDirectories(strDirPath);
		// Each subfolder is removed recursively.
		for (int i = directories.Length; --i >= 0; Directory.Delete(directories[i], true))
		{
		}
	}

	public static void DeleteFolder(string strPath, string strDirectoryName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDirectoryName);
		string strDirPath = m_sb.ToString();
		if (!Directory.Exists(strDirPath))
		{
			return;
		}
		Directory.Delete(strDirPath, true);
	}

	public static bool IsDirectory(string strPath, string strDirectoryName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDirectoryName);
		if (!Directory.Exists(m_sb.ToString()))
		{
			return false;
		}
		return true;
	}

	public static bool IsFile(string strPath, string strFileName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		if (!File.Exists(m_sb.ToString()))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True if a file exists at any depth. A tree holding only empty folders gives false, and a
	/// missing strPath throws.
	/// </summary>
	public static bool IsFiles(string strPath)
	{
		string[] files = Directory.GetFiles(strPath);
		if (files.Length > 0)
		{
			return true;
		}
		string[] directories = Directory.GetDirectories(strPath);
		foreach (string strSubPath in directories)
		{
			if (IsFiles(strSubPath))
			{
				return true;
			}
		}
		return false;
	}

	public static void CreateDirectory(string strPath)
	{
		// On Android the base is the parent of persistentDataPath.
		if (Application.platform == RuntimePlatform.Android)
		{
			string path = Application.persistentDataPath;
			path = path.Substring(0, path.LastIndexOf('/'));
			path = Path.Combine(path, strPath);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
		else
		{
			string path = Application.dataPath;
			// Elsewhere the base is two segments above dataPath, e.g. "/x/y/Data" gives "/x". This
			// is the same base PathForDocumentsFile uses, so Write's "Output" folder exists where
			// it writes.
			path = path.Substring(0, path.LastIndexOf('/'));
			path = path.Substring(0, path.LastIndexOf('/'));
			path = Path.Combine(path, strPath);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
	}

	public static string PathForDocumentsFile(string filename)
	{
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			// On macOS it drops five characters and then one more segment from dataPath, and uses
			// that folder's Documents subfolder.
			string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine(Path.Combine(path, "Documents"), filename);
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			string path = Application.persistentDataPath;
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine(path, filename);
		}
		// Same two-segment climb as CreateDirectory.
		string basePath = Application.dataPath;
		basePath = basePath.Substring(0, basePath.LastIndexOf('/'));
		basePath = basePath.Substring(0, basePath.LastIndexOf('/'));
		return Path.Combine(basePath, filename);
	}

	public static bool ExistsFile(string path)
	{
		if (File.Exists(path))
		{
			return true;
		}
		return false;
	}

	private static string LoadStreamingAssetsPath(string file)
	{
		// Joined with backslashes under dataPath's StreamingAssets folder.
		return $"{Application.dataPath}\\StreamingAssets\\{file}";
	}

	private static string LoadResourceTextfile(string path)
	{
		// Resources.Load takes asset names without extension, hence the ".json" removal. The
		// asset's bytes are passed to LibAES256.ReadText.
		return Singleton<LibAES256>.Instance.ReadText(Resources.Load<TextAsset>($"Config/{path.Replace(".json", "")}").bytes);
	}

	/// <summary>
	/// Any exception in the try block sends control to the Resources copy. That includes a missing
	/// StreamingAssets file, a parse error or a failed cast of "level". An exception in the catch
	/// block propagates.
	/// </summary>
	public static JsonArrayCollection ReadLevel()
	{
		JsonObject jsonObject = null;
		try
		{
			if (ExistsFile(PathForDocumentsFile("Output/level")))
			{
				jsonObject = SingletonA<MHJsonParser>.Instance.parse(Read(PathForDocumentsFile("Output/level")));
				return (JsonArrayCollection)((JsonObjectCollection)jsonObject)["level"];
			}
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(Read(LoadStreamingAssetsPath("level")));
			// Writing the copy lets the next call take the first branch. Write swallows its own
			// failures.
			Write("Output/level", jsonObject);
			return (JsonArrayCollection)((JsonObjectCollection)jsonObject)["level"];
		}
		catch (Exception)
		{
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("level.json"));
			Write("Output/level", jsonObject);
			return (JsonArrayCollection)((JsonObjectCollection)jsonObject)["level"];
		}
	}

	/// <summary>
	/// Same fallback chain as ReadLevel, but it returns the whole parsed object, not one member.
	/// </summary>
	public static JsonObject ReadGameConfig(string strFileName)
	{
		JsonObject jsonObject;
		try
		{
			if (ExistsFile(PathForDocumentsFile($"Output/{strFileName}")))
			{
				return SingletonA<MHJsonParser>.Instance.parse(Read(PathForDocumentsFile($"Output/{strFileName}")));
			}
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(Read(LoadStreamingAssetsPath($"{strFileName}")));
			Write($"Output/{strFileName}", jsonObject);
		}
		catch
		{
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile($"{strFileName}.json"));
			Write($"Output/{strFileName}", jsonObject);
		}
		return jsonObject;
	}

	public static string Read(string path)
	{
		return Singleton<LibAES256>.Instance.Read(path);
	}

	/// <summary>
	/// The path is relative and is resolved through PathForDocumentsFile. A failure is only logged.
	/// </summary>
	public static void Write(string path, JsonObject jObject)
	{
		try
		{
			CreateDirectory("Output");
			Singleton<LibAES256>.Instance.Write(PathForDocumentsFile(path), jObject.ToString());
			UnityEngine.Debug.Log($"File Write Ok");
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log($"File Write Fall");
		}
	}

	/// <summary>
	/// Unlike the JsonObject overload, the path is used as given. "Output" is still created under
	/// the base folder, and failures are only logged.
	/// </summary>
	public static void Write(string path, string text)
	{
		try
		{
			CreateDirectory("Output");
			Singleton<LibAES256>.Instance.Write(path, text);
			UnityEngine.Debug.Log($"File Write Ok");
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log($"File Write Fall");
		}
	}

	public static bool ProcessCheck(string process)
	{
		try
		{
			System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
			int count = 0;
			for (int i = 0; i < processes.Length; i++)
			{
				// Exact, case-sensitive match on ProcessName. Any error gives false.
				if (processes[i].ProcessName.Equals(process))
				{
					count++;
				}
			}
			if (0 != count)
			{
				return true;
			}
			return false;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError(e);
			return false;
		}
	}

	/// <summary>
	/// Types 0 to 4 each pick one resource file, and any other value picks the last one. Nothing is
	/// written to disk.
	/// </summary>
	public static JsonObject ResetConfig(int type)
	{
		CreateFile = false;
		JsonObject result;
		if (type == 0)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_32.json"));
		}
		else if (type == 1)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_49.json"));
		}
		else if (type == 2)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_20.json"));
		}
		else if (type == 3)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_24.json"));
		}
		else if (type == 4)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_27.json"));
		}
		else
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_32A.json"));
		}
		return result;
	}

	internal static void ATSWrite(JsonObject jObject)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			// Goes through Write, so it lands in Output beside the base folder and errors are
			// swallowed.
			Write("Output/ats.bin", jObject);
		}
		else
		{
			// On Android the fixed external-storage path is written directly, and exceptions
			// propagate.
			Singleton<LibAES256>.Instance.Write("/storage/emulated/0/ATS/ats.bin", jObject.ToString());
		}
	}

	/// <summary>
	/// Reads the file ATSWrite writes. When there is none, an empty object.
	/// </summary>
	public static JsonObject LoadATS()
	{
		string path = (Application.platform != RuntimePlatform.Android) ? PathForDocumentsFile("Output/ats.bin") : "/storage/emulated/0/ATS/ats.bin";
		if (!ExistsFile(path))
		{
			return new JsonObjectCollection();
		}
		// Only a missing file yields the empty object. Read or parse errors propagate.
		return SingletonA<MHJsonParser>.Instance.parse(Read(path));
	}

	public static string GetUserInputSerialNumber()
	{
		try
		{
			string path = null;
			if (Application.platform != RuntimePlatform.Android)
			{
				path = "C:/FentaDor/FentaDor/Launcher/Output/serial.txt";
			}
			else
			{
				path = "/storage/emulated/0/ATS/serial.txt";
			}
			// Read as plain text, not through LibAES256, then parsed for a "serial" member. A
			// missing file, parse error or missing key all give null.
			return ((SingletonA<MHJsonParser>.Instance.parse(File.ReadAllText(path)) as JsonObjectCollection)["serial"]).GetValue().ToString();
		}
		catch
		{
			return null;
		}
	}

	public static bool ProcessKill()
	{
		try
		{
			// An empty strTempProcess kills nothing but still returns true.
			if (!Singleton<PackageManager>.Instance.strTempProcess.Equals(""))
			{
				System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++)
				{
					if (processes[i].ProcessName.Equals(Singleton<PackageManager>.Instance.strTempProcess))
					{
						// Kills every process with that exact name. The first exception ends the
						// loop, is logged, and gives false.
						processes[i].Kill();
					}
				}
			}
			return true;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError(e);
			return false;
		}
	}
}

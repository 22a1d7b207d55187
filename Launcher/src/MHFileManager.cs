using System;
using System.IO;
using System.Net.Json;
using System.Text;
using Ionic.Zip;
using UnityEngine;

public class MHFileManager
{
	/// <summary>
	/// Shared buffer for path building. Every user resets Length to 0 first and takes ToString()
	/// before calling another user.
	/// </summary>
	private static StringBuilder m_sb = new StringBuilder();

	public static bool CreateFile { get; private set; }

    /// <summary>
    /// Keeps the first (segment count - n) parts of Application.dataPath, each followed by '/'. For
    /// "C:/Game/App/Build_Data" (4 parts) and n = 1 this gives "C:/Game/App/". Returns null when n
    /// is at least the segment count.
    /// </summary>
    public static string GetDataPath(int n)
	{
		string[] array = Application.dataPath.Split('/');
		int num = array.Length - n;
		if (0 >= num)
		{
			return null;
		}
		int num2 = 0;
		m_sb.Length = 0;
		while (num2 < num)
		{
			m_sb.Append(array[num2]);
			m_sb.Append("/");
			num2++;
		}
		return m_sb.ToString();
	}

	public static string GetPath(string strDirName)
	{
		// The result already ends with '/', so strDirName is appended with no separator.
		string dataPath = GetDataPath(4);
		m_sb.Length = 0;
		m_sb.Append(dataPath);
		m_sb.Append(strDirName);
		return m_sb.ToString();
	}

	public static string GetPathExe()
	{
		string dataPath = GetDataPath(1);
		m_sb.Length = 0;
		m_sb.Append(dataPath);
		m_sb.Append(Application.productName);
		m_sb.Append(".exe");
		return m_sb.ToString();
	}

	/// <summary>
	/// Returns false rather than overwrite when the destination already exists.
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
		foreach (string text in files)
		{
			// The comparison is case-sensitive, so "App.EXE" does not match. The first hit in
			// GetFiles order wins.
			string text2 = text.Substring(text.Length - 4, 4);
			if (text2.CompareTo(".exe") == 0)
			{
				return text;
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
		foreach (string text in files)
		{
			// GetFiles yields full paths, so strFileName must be the full path in the same form; a
			// bare name never matches.
			if (text.CompareTo(strFileName) == 0)
			{
				return text;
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
			byte[] array = new byte[fileStream.Length];
			// Reads the whole file in a single Read call.
			fileStream.Read(array, 0, array.Length);
			return array;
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
		return Encoding.Default.GetString(bytes);
	}

	public static string ReadFileToString(string strPath, string strDir, string strFileName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDir);
		// The combined path/dir string is taken before ReadFile(path, name) clears m_sb and
		// rebuilds it.
		byte[] bytes = ReadFile(m_sb.ToString(), strFileName);
		if (bytes == null)
		{
			return null;
		}
		return Encoding.Default.GetString(bytes);
	}

	/// <summary>
	/// Append is the default, so repeated writes grow the file; a missing file is created. IO
	/// errors are not caught here.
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
		// CreateDirectory does not touch m_sb, so the buffer still holds path/dir and the file
		// name can be appended.
		CreateDirectory(m_sb.ToString());
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strPath2 = m_sb.ToString();
		byte[] bytes = Encoding.Default.GetBytes(strData);
		WriteFile(strPath2, bytes);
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
		string strPath2 = m_sb.ToString();
		WriteFile(strPath2, bytes);
		return true;
	}

	public static bool WriteFile(string strPath, string strFileName, byte[] byteData)
	{
		CreateDirectory(strPath);
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strPath2 = m_sb.ToString();
		WriteFile(strPath2, byteData);
		return true;
	}

	public static bool WriteFile(string strPath, string strFileName, string strData, FileMode mode = FileMode.Append)
	{
		CreateDirectory(strPath);
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strFileName);
		string strPath2 = m_sb.ToString();
		byte[] bytes = Encoding.Default.GetBytes(strData);
		WriteFile(strPath2, bytes, mode);
		return true;
	}

	public static void SetFileAttribute(string strPath)
	{
		if (!Directory.Exists(strPath))
		{
			return;
		}
		FileInfo[] files = new DirectoryInfo(strPath).GetFiles("*.*", SearchOption.AllDirectories);
		foreach (FileInfo fileInfo in files)
		{
			// Normal clears ReadOnly, which would otherwise make File.Delete or Directory.Delete
			// throw on that file.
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

	/// <summary>
	/// Empties the folder but keeps the folder itself. Files go first, then each subfolder
	/// recursively.
	/// </summary>
	public static void DeleteFiles(string strPath, string strDirectoryName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDirectoryName);
		string text = m_sb.ToString();
		if (!Directory.Exists(text))
		{
			return;
		}
		string[] files = Directory.GetFiles(text);
		for (int num = files.Length; --num >= 0; File.Delete(files[num]))
		{
		}
		string[] directories = Directory.GetDirectories(text);
		for (int num = directories.Length; --num >= 0; Directory.Delete(directories[num], true))
		{
		}
	}

	public static void DeleteFolder(string strPath, string strDirectoryName)
	{
		m_sb.Length = 0;
		m_sb.Append(strPath);
		m_sb.Append("/");
		m_sb.Append(strDirectoryName);
		string text = m_sb.ToString();
		if (!Directory.Exists(text))
		{
			return;
		}
		Directory.Delete(text, true);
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
	/// True if any file exists at any depth. Throws when strPath does not exist.
	/// </summary>
	public static bool IsFiles(string strPath)
	{
		string[] files = Directory.GetFiles(strPath);
		if (files.Length > 0)
		{
			return true;
		}
		string[] directories = Directory.GetDirectories(strPath);
		foreach (string strPath2 in directories)
		{
			if (IsFiles(strPath2))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Relative paths are resolved against the parent of persistentDataPath on Android, elsewhere
	/// two levels above dataPath. "C:/Game/App/Build_Data" gives base "C:/Game". An absolute
	/// strPath replaces the base.
	/// </summary>
	public static void CreateDirectory(string strPath)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			string text = Application.persistentDataPath;
			text = text.Substring(0, text.LastIndexOf('/'));
			text = Path.Combine(text, strPath);
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
		}
		else
		{
			string text2 = Application.dataPath;
			text2 = text2.Substring(0, text2.LastIndexOf('/'));
			text2 = text2.Substring(0, text2.LastIndexOf('/'));
			text2 = Path.Combine(text2, strPath);
			if (!Directory.Exists(text2))
			{
				Directory.CreateDirectory(text2);
			}
		}
	}

	public static string PathForDocumentsFile(string filename)
	{
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			// Drops the last five characters, then the last segment: "/A/Game.app/Contents"
			// becomes "/A/Game.app".
			string text = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			text = text.Substring(0, text.LastIndexOf('/'));
			return Path.Combine(Path.Combine(text, "Documents"), filename);
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			string text2 = Application.persistentDataPath;
			text2 = text2.Substring(0, text2.LastIndexOf('/'));
			return Path.Combine(text2, filename);
		}
		// Same base as CreateDirectory, so Write's CreateDirectory("Output") makes the folder it
		// then writes into.
		string text3 = Application.dataPath;
		text3 = text3.Substring(0, text3.LastIndexOf('/'));
		text3 = text3.Substring(0, text3.LastIndexOf('/'));
		return Path.Combine(text3, filename);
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
		return $"{Application.dataPath}\\StreamingAssets\\{file}";
	}

	private static string LoadResourceTextfile(string path)
	{
		// Resources.Load takes the path without its extension. A missing asset gives null and
		// reading .bytes throws.
		return Singleton<LibAES256>.Instance.ReadText(Resources.Load<TextAsset>($"Config/{path.Replace(".json", "")}").bytes);
	}

	/// <summary>
	/// Order: the Output copy, else StreamingAssets (saved to Output), else the bundled resource
	/// (overwriting Output). The cast sits inside the try, so a file without a "level" array also
	/// falls back.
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
			Write("Output/level", jsonObject);
			return (JsonArrayCollection)((JsonObjectCollection)jsonObject)["level"];
		}
		catch (Exception)
		{
			// Nothing guards this fallback; a failure here reaches the caller.
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("level.json"));
			Write("Output/level", jsonObject);
			return (JsonArrayCollection)((JsonObjectCollection)jsonObject)["level"];
		}
	}

	/// <summary>
	/// Same fallback order as ReadLevel, but the parsed shape is not checked.
	/// </summary>
	public static JsonObject ReadGameConfig(string paths)
	{
		JsonObject jsonObject;
		try
		{
			if (ExistsFile(PathForDocumentsFile($"Output/{paths}")))
			{
				return SingletonA<MHJsonParser>.Instance.parse(Read(PathForDocumentsFile($"Output/{paths}")));
			}
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(Read(LoadStreamingAssetsPath($"{paths}")));
			Write($"Output/{paths}", jsonObject);
		}
		catch
		{
			jsonObject = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile($"{paths}.json"));
			Write($"Output/{paths}", jsonObject);
		}
		return jsonObject;
	}

	public static string Read(string path)
	{
		return Singleton<LibAES256>.Instance.Read(path);
	}

	/// <summary>
	/// path is relative to PathForDocumentsFile. Failures are only logged, never thrown.
	/// </summary>
	public static void Write(string path, JsonObject jObject)
	{
		string text = path;
		try
		{
			CreateDirectory("Output");
			text = PathForDocumentsFile(path);
			Singleton<LibAES256>.Instance.Write(text, jObject.ToString());
			UnityEngine.Debug.Log($"File Write Ok");
		}
		catch (Exception)
		{
			UnityEngine.Debug.Log($"File Write Fall");
		}
	}

	/// <summary>
	/// Unlike the JsonObject overload, path is used as given and not resolved.
	/// </summary>
	public static void Write(string path, string jObject)
	{
		try
		{
			CreateDirectory("Output");
			Singleton<LibAES256>.Instance.Write(path, jObject);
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
			string text = process;
			int num = 0;
			for (int i = 0; i < processes.Length; i++)
			{
				// ProcessName carries no ".exe" and is matched exactly, case included.
				if (processes[i].ProcessName.Equals(text))
				{
					num++;
				}
			}
			if (0 != num)
			{
				return true;
			}
			return false;
		}
		catch (Exception message)
		{
			UnityEngine.Debug.LogError(message);
			// False is also returned on failure, so false does not prove the process is absent.
			return false;
		}
	}

	/// <summary>
	/// 0 to 4 pick a specific file; any other value, negatives included, gets setting_32A.
	/// </summary>
	public static JsonObject ResetConfig(int inch)
	{
		CreateFile = false;
		JsonObject result;
		if (inch == 0)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_32.json"));
		}
		else if (inch == 1)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_49.json"));
		}
		else if (inch == 2)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_20.json"));
		}
		else if (inch == 3)
		{
			result = SingletonA<MHJsonParser>.Instance.parse(LoadResourceTextfile("setting_24.json"));
		}
		else if (inch == 4)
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
			Write("Output/ats.bin", jObject);
		}
		else
		{
			// This branch skips Write's try/catch, so errors reach the caller.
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
			// An empty name kills nothing and still returns true.
			if (!Singleton<PackageManager>.Instance.strTempProcess.Equals(""))
			{
				System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++)
				{
					if (processes[i].ProcessName.Equals(Singleton<PackageManager>.Instance.strTempProcess))
					{
						// Kills every matching instance. An exception stops the loop with the rest
						// untouched.
						processes[i].Kill();
					}
				}
			}
			return true;
		}
		catch (Exception message)
		{
			UnityEngine.Debug.LogError(message);
			return false;
		}
	}
}

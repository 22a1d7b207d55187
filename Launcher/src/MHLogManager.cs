using System;
using System.IO;
using System.Threading;
using Ionic.Zlib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class MHLogManager
{
	private static string strCountFileName = "444F4E4F54455241534554484546494C452E.bin";
	/// <summary>
	/// Set by LoadLog; the Add and Get methods assume it is not null.
	/// </summary>
	private static JObject jObject;
	private static Thread thread = null;
	/// <summary>The state a save writes, taken on the caller's thread when the save starts.</summary>
	private static string strSaveText;
	private static string strPath = "C:/Fentador/Fentador/Launcher/Output/";


	public static void BackgroundSave()
	{
		var path = $"{strPath}{strCountFileName}";
		if (!Directory.Exists(strPath))
		{
			Directory.CreateDirectory(strPath);
		}
		// Runs on the worker thread and writes the state SaveLog took.
		Singleton<LibAES256>.Instance.Write(path, strSaveText);
		Debug.Log("thread save log file");
	}

	public static void SaveLog()
	{
		// Any save still running ends first, so at most one save thread exists and no write is cut off.
		if (thread != null)
		{
			thread.Join();
			thread = null;
			Debug.Log("thread join");
		}
		strSaveText = jObject.ToString();
		thread = new Thread(new ThreadStart(BackgroundSave));
		thread.Start();
	}

	public static void LoadLog()
	{
		try
		{
			string path = $"{strPath}{strCountFileName}";
			if (File.Exists(path))
			{
				jObject = JObject.Parse(Singleton<LibAES256>.Instance.Read(path));
			}
			else
			{
				// With no file, or in the catch below after a failed read, the counters start at
				// zero with an empty log, and this replaces any existing file at once.
				JObject jobj = new JObject();
				jobj.Add("detection", 0);
				jobj.Add("error", 0);
				jobj.Add("etc", 0);
				jobj.Add("log", new JArray());
				jObject = jobj;
				SaveLog();
			}
			Debug.Log("load log file");
		}
		catch (Exception e)
		{
			JObject jobj = new JObject();
			jobj.Add("detection", 0);
			jobj.Add("error", 0);
			jobj.Add("etc", 0);
			jobj.Add("log", new JArray());
			jObject = jobj;
			SaveLog();
			Debug.Log(e);
			Debug.Log("error log file");
		}
	}

	internal static void AddError()
	{
		int error = (int)jObject["error"];
		error++;
		jObject["error"] = error;
		SaveLog();
	}

	internal static void AddDetection()
	{
		int detection = (int)jObject["detection"];
		detection++;
		jObject["detection"] = detection;
		SaveLog();
	}

	internal static int GetDetection()
	{
		return (int)jObject["detection"];
	}

	internal static int GetError()
	{
		return (int)jObject["error"];
	}

	internal static void AddLog(string msg)
	{
		JArray arr = jObject["log"] as JArray;
		// The count is checked before adding: at 5000 nothing is removed and it grows to 5001;
		// after that each add drops the oldest, so the cap stays at 5001.
		if (arr.Count > 5000)
		{
			arr.RemoveAt(0);
		}
		arr.Add(msg);
		jObject["log"] = arr;
		SaveLog();
	}
	/// <summary>
	/// Waits for a pending save to end, so the file is whole when the program quits.
	/// </summary>
	internal static void Release()
	{
		if (thread != null)
		{
			thread.Join();
			thread = null;
			Debug.Log("Release thread join");
		}
	}
}

/*
 * Runs a portrait launcher screen. On load it downloads two sensor DLLs if either is missing,
 * starts and then closes every UI page singleton, and runs a once-per-frame state machine in which
 * the current page's Proc return code picks the next page. The static eGAME_STATE is the shared
 * state: CoProc changes it, and the touch, serial-keypad, keyboard and joystick handlers read it
 * to send input to the matching page. Input is ignored until FullScreenCheck sets
 * bIsInstallBootCheck three seconds after Start, and also while the update page is active.
 */
using System.Collections;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LauncherMainScript : MonoBehaviour
{
	public Text text;

	private Coroutine checkTemperature;

	private float cleanTime;

	private bool bIsRunLauncher;

	public static string strOS;

	/// <summary>
	/// Static so pages and handlers share it; CoProc is the only code in this class that advances
	/// it, and the input handlers only read it.
	/// </summary>
	public static GAME_STATE eGAME_STATE;

	/// <summary>
	/// Gate for both input handlers; stays false until FullScreenCheck finishes, so touches and
	/// keys in the first three seconds after Start are dropped.
	/// </summary>
	private bool bIsInstallBootCheck;

	/// <summary>
	/// Seconds a joystick press stays latched before the next press can be read; 0.3 s is about 18
	/// frames at 60 fps.
	/// </summary>
	private float fKeyMaxDelay = 0.3f;

	/// <summary>
	/// Parallel to strCharArray: index i set means the key strCharArray[i] is held in the current
	/// joystick press.
	/// </summary>
	private bool[] bIsCheckKeyArray = new bool[6];

	/// <summary>
	/// Fixed order in which joystick keys are joined into one keypad string, so combined presses
	/// always come out in this order.
	/// </summary>
	private string[] strCharArray = new string[6] { "S", "L", "U", "R", "D", "M" };

	private Vector3 vector3MousePosition;

	private float fKeyDelay;

	private bool bIsJoystickKeyDown;

	private bool bIsJoystickConnected;

	private bool bIsUsingJoystick;

	[SerializeField]
	private GameObject cursorObj;

	/// <summary>
	/// Seconds left before the on-screen cursor object is hidden; reset to 1 on each mouse move.
	/// </summary>
	private float cursorVisibleTime;

	private void Awake()
	{
		// Requests a 1080x1920 portrait fullscreen window; OnTouchesEndedPort later offsets
		// serial-port touches by Screen.height.
		Screen.SetResolution(1080, 1920, fullscreen: true);
		// -1 is SleepTimeout.NeverSleep, so the screen does not dim while the launcher waits.
		Screen.sleepTimeout = -1;
		Application.runInBackground = false;
		strOS = "1";
		SingletonA<MHAlwaysOnTop>.Instance.BringWindowToTop();
		Singleton<PackageManager>.Instance.CheckFileNotDown();
		// Started in Awake, so the DLL check runs alongside Start and CoProc rather than before
		// them.
		StartCoroutine(NewMathDllSearch());
	}

	/// <summary>
	/// Makes sure both DLLs exist in the sensor folder, then loads the math library and applies the
	/// Warning config if it is not already running. If either file is missing, both are fetched one
	/// after the other, so a file that is already present is written again. A failed request only
	/// skips writing that file, and the search and config steps still run afterwards.
	/// </summary>
	private IEnumerator NewMathDllSearch()
	{
		string newMathPath = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll";
		string smtDbPath = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/SmtDB.dll";
		string newMathUri = "https://fentador.example/smt/newmath_dll/NewMath.dll";
		string smtDbUri = "https://fentador.example/smt/newmath_dll/SmtDB.dll";
		string filePath = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll";
		// Created first so File.WriteAllBytes below has a folder to write into.
		if (!Directory.Exists(filePath))
		{
			Directory.CreateDirectory(filePath);
		}
		if (!File.Exists(newMathPath) || !File.Exists(smtDbPath))
		{
			using (UnityWebRequest www = UnityWebRequest.Get(newMathUri))
			{
				www.SendWebRequest();
				// Yields one frame at a time so the download does not block the main thread; the
				// loop ends on success or error.
				while (!www.isDone)
				{
					yield return null;
				}
				if (www.isNetworkError || www.isHttpError)
				{
					www.Dispose();
				}
				else
				{
					try
					{
						byte[] data = www.downloadHandler.data;
						// Writes the whole response body as one file; an IO failure is logged and
						// the second download still runs.
						File.WriteAllBytes(string.Format("{0}/{1}", filePath, "NewMath.dll"), data);
						www.Dispose();
					}
					catch (System.Exception e)
					{
						Debug.LogError(e);
					}
				}
			}
			using (UnityWebRequest www = UnityWebRequest.Get(smtDbUri))
			{
				www.SendWebRequest();
				while (!www.isDone)
				{
					yield return null;
				}
				if (www.isNetworkError || www.isHttpError)
				{
					www.Dispose();
				}
				else
				{
					try
					{
						byte[] data = www.downloadHandler.data;
						File.WriteAllBytes(string.Format("{0}/{1}", filePath, "SmtDB.dll"), data);
						www.Dispose();
					}
					catch (System.Exception e)
					{
						Debug.LogError(e);
					}
				}
			}
			// Runs even when a download failed, so a missing DLL surfaces inside this search
			// rather than here.
			Singleton<NewMath>.Instance.SearchNetmathDll();
			if (!Singleton<NewMath>.Instance.isNewmathRun)
			{
				Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
			}
		}
		else
		{
			Singleton<NewMath>.Instance.SearchNetmathDll();
			if (!Singleton<NewMath>.Instance.isNewmathRun)
			{
				Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
			}
			Debug.Log("NewMath_파일 있음");
		}
	}

	/// <summary>
	/// Setup order matters: configs and logs load before any page's StartA reads them, each page is
	/// started and then closed, and only then do serial callbacks attach and the state become
	/// PORTOPEN, so CoProc's first pass opens the boot page on a clean screen.
	/// </summary>
	private void Start()
	{
		// Hides the system cursor; Update shows cursorObj instead while the mouse moves.
		Cursor.visible = false;
		cursorObj.SetActive(value: false);
		SingletonA<Config>.Instance.Load();
		SingletonA<ATSConfig>.Instance.Load();
		MHLogManager.LoadLog();
		Singleton<LauncherUIBootPage>.Instance.StartA();
		Singleton<LauncherUIWarningPage>.Instance.StartA();
		Singleton<LauncherUIMasterCommand>.Instance.StartA();
		Singleton<LauncherUICommandPost>.Instance.StartA();
		Singleton<LauncherUIAnnouncementPage>.Instance.StartA();
		Singleton<LauncherUISettingPage>.Instance.StartA();
		Singleton<LauncherUISensorPage>.Instance.StartA();
		Singleton<LauncherUIUpdatePage>.Instance.StartA();
		Singleton<LauncherUINoticePage>.Instance.StartA();
		Singleton<LauncherUIProductPage>.Instance.StartA();
		Singleton<LauncherUIPackageManagerPage>.Instance.StartA();
		Singleton<MHTime>.Instance.StartA();
		SingletonA<AudioPlayer>.Instance.Load("Etc");
		SingletonA<AudioPlayer>.Instance.Load("MissA");
		SingletonA<AudioPlayer>.Instance.Load("BGM");
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchBegan(OnTouchesBegan);
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchEnded(OnTouchesEnded);
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchMoved(OnTouchesMoved);
		Singleton<PackageManager>.Instance.StartA();
		// Every page is closed here, the boot page included; CoProc's PORTOPEN step reopens it one
		// frame later.
		Singleton<LauncherUIBootPage>.Instance.Close();
		Singleton<LauncherUISettingPage>.Instance.Close();
		Singleton<LauncherUISensorPage>.Instance.Close();
		Singleton<LauncherUIWarningPage>.Instance.Close();
		Singleton<LauncherUIMasterCommand>.Instance.Close();
		Singleton<LauncherUICommandPost>.Instance.Close();
		Singleton<LauncherUIAnnouncementPage>.Instance.Close();
		Singleton<LauncherUIUpdatePage>.Instance.Close();
		Singleton<LauncherUINoticePage>.Instance.Close();
		Singleton<LauncherUIProductPage>.Instance.Close();
		Singleton<LauncherUIPackageManagerPage>.Instance.Close();
		Singleton<MHSerialInterface>.Instance.StartA();
		Singleton<MHSerialInterface>.Instance.SetCallbackTouchEnded(OnTouchesEndedPort);
		Singleton<MHSerialInterface>.Instance.SetCallbackKeypadBegan(OnKeypadBegan);
		// Config stores volume as an integer percentage-style value; for example 80 becomes 0.8.
		SingletonA<AudioPlayer>.Instance.SetBGMVolume(SingletonA<Config>.Instance.GetValueInt("bgmvolume") * 0.01f);
		eGAME_STATE = GAME_STATE.PORTOPEN;
		Singleton<LauncherUIBootPage>.Instance.SetCallbackJsonData();
		StartCoroutine(CoProc());
		StartCoroutine(FullScreenCheck());
		// bIsRunLauncher is set last, so OnApplicationFocus does nothing until the whole setup
		// above has run.
		Resources.UnloadUnusedAssets();
		bIsRunLauncher = true;
	}

	private void OnApplicationQuit()
	{
		Singleton<MHSerialInterface>.Instance.Release();
		MHLogManager.Release();
	}

	private void OnTouchesMoved(float x, float y)
	{
	}

	private void OnTouchesBegan(float x, float y)
	{
	}

	/// <summary>
	/// Sends a finished touch to the page for the current state. States with no case here, such as
	/// PORTOPEN, BOOT and WAITING, drop the touch.
	/// </summary>
	private void OnTouchesEnded(float x, float y)
	{
		if (!bIsInstallBootCheck)
		{
			return;
		}
		if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
		{
			return;
		}
		switch (eGAME_STATE)
		{
		case GAME_STATE.WARNING:
			Singleton<LauncherUIWarningPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.PRODUCT:
			Singleton<LauncherUIProductPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.COMMANDPOST:
			Singleton<LauncherUICommandPost>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.ANNOUNCEMENT:
			Singleton<LauncherUIAnnouncementPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.SETTING:
			// Only settings page zero takes touches, and they go to GameSettingPage rather than to
			// the settings page itself.
			if (Singleton<LauncherUISettingPage>.Instance._nPage == 0)
			{
				Singleton<GameSettingPage>.Instance.UIOnClick(x, y);
			}
			break;
		case GAME_STATE.SENSORCHECK:
			Singleton<LauncherUISensorPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.NOTICE:
			Singleton<LauncherUINoticePage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.MASTERCOMMAND:
			Singleton<LauncherUIMasterCommand>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.PACKAGEMANAGER:
			Singleton<LauncherUIPackageManagerPage>.Instance.UIOnClick(x, y);
			break;
		}
	}

	/// <summary>
	/// Serial-port touches come in with their own y origin; adding Screen.height moves them to the
	/// coordinate space the pages expect. For example, y = 100 on a 1920-pixel screen is passed on
	/// as 2020.
	/// </summary>
	private void OnTouchesEndedPort(float x, float y)
	{
		OnTouchesEnded(x, y + Screen.height);
	}

	/// <summary>
	/// Same routing rules as OnTouchesEnded, but for keypad strings from the serial port, the
	/// keyboard or the joystick.
	/// </summary>
	private void OnKeypadBegan(string keys)
	{
		if (!bIsInstallBootCheck)
		{
			return;
		}
		if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
		{
			return;
		}
		switch (eGAME_STATE)
		{
		case GAME_STATE.WARNING:
			Singleton<LauncherUIWarningPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.PRODUCT:
			Singleton<LauncherUIProductPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.COMMANDPOST:
			Singleton<LauncherUICommandPost>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.ANNOUNCEMENT:
			Singleton<LauncherUIAnnouncementPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.SETTING:
			if (Singleton<LauncherUISettingPage>.Instance._nPage == 0)
			{
				Singleton<GameSettingPage>.Instance.OnKeypadBegan(keys);
			}
			break;
		case GAME_STATE.SENSORCHECK:
			Singleton<LauncherUISensorPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.NOTICE:
			Singleton<LauncherUINoticePage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.MASTERCOMMAND:
			Singleton<LauncherUIMasterCommand>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.PACKAGEMANAGER:
			Singleton<LauncherUIPackageManagerPage>.Instance.OnKeypadBegan(keys);
			break;
		}
	}

	/// <summary>
	/// Polls the active page once per frame. Its Proc result chooses the transition: each matched
	/// code closes the old page, shows the next one and sets eGAME_STATE. Codes not listed leave
	/// the state unchanged, so the same page is polled again next frame.
	/// </summary>
	private IEnumerator CoProc()
	{
		while (true)
		{
			// Yields before the switch, so the first pass runs one frame after Start set PORTOPEN.
			yield return null;
			switch (eGAME_STATE)
			{
			case GAME_STATE.PORTOPEN:
				Singleton<LauncherUIBootPage>.Instance.SetActive(active: true);
				StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
				StartCoroutine(Singleton<PackageManager>.Instance.OnInstallDataCheck());
				Singleton<LauncherUIBootPage>.Instance.SetVerText();
				// The one-second wait gives the net and install checks started above time to run
				// before the sensor type is read.
				yield return new WaitForSeconds(1f);
				Singleton<LauncherUIBootPage>.Instance.CheckSensorType();
				// checkFile chooses between the normal boot sequence and product registration;
				// either branch leaves PORTOPEN, so this block runs once.
				if (SingletonA<ATSConfig>.Instance.GetValueBool("checkFile"))
				{
					eGAME_STATE = GAME_STATE.BOOT;
					Singleton<LauncherUIBootPage>.Instance.StartShow();
					Debug.LogError((object)SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"));
					if (SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
					{
						Singleton<LauncherUIProductPage>.Instance.LoopLoginCheck();
					}
				}
				else
				{
					eGAME_STATE = GAME_STATE.PRODUCT;
					Singleton<LauncherUIBootPage>.Instance.SetActive(active: false);
					Singleton<LauncherUIProductPage>.Instance.StartShow(true, false);
					Singleton<LauncherUIProductPage>.Instance.ProductRegister(TF: true);
				}
				break;
			case GAME_STATE.PRODUCT:
			{
				switch (Singleton<LauncherUIProductPage>.Instance.Proc())
				{
				case 1:
					eGAME_STATE = GAME_STATE.BOOT;
					Singleton<LauncherUIProductPage>.Instance.Close();
					Singleton<LauncherUIBootPage>.Instance.StartShow();
					break;
				case 2:
					eGAME_STATE = GAME_STATE.END;
					break;
				case 3:
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUIProductPage>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.SetActive(active: true, GAME_STATE.NONE);
					break;
				}
				break;
			}
			case GAME_STATE.BOOT:
			{
				switch (Singleton<LauncherUIBootPage>.Instance.Proc())
				{
				case 1:
					eGAME_STATE = GAME_STATE.WARNING;
					Singleton<LauncherUIBootPage>.Instance.Close();
					Singleton<LauncherUIWarningPage>.Instance.StartShow();
					break;
				case 2:
					eGAME_STATE = GAME_STATE.END;
					break;
				}
				break;
			}
			case GAME_STATE.WARNING:
			{
				switch (Singleton<LauncherUIWarningPage>.Instance.Proc())
				{
				case 1:
					// The state stays WARNING during this second, so input still reaches the
					// warning page until the switch.
					yield return new WaitForSeconds(1f);
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUIWarningPage>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.StartShow();
					break;
				case 2:
					eGAME_STATE = GAME_STATE.END;
					break;
				}
				break;
			}
			case GAME_STATE.COMMANDPOST:
			{
				switch (Singleton<LauncherUICommandPost>.Instance.Proc())
				{
				case 1:
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUICommandPost>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.StartShow();
					break;
				case 2:
					eGAME_STATE = GAME_STATE.END;
					break;
				case 3:
					eGAME_STATE = GAME_STATE.ANNOUNCEMENT;
					Singleton<LauncherUICommandPost>.Instance.Close();
					Singleton<LauncherUIAnnouncementPage>.Instance.StartShow();
					break;
				case 10:
					eGAME_STATE = GAME_STATE.MASTERCOMMAND;
					// Command post is hidden but not closed, so ANNOUNCEMENT and MASTERCOMMAND can
					// bring it back with SetActive(true).
					Singleton<LauncherUICommandPost>.Instance.SetActive(active: false);
					break;
				}
				break;
			}
			case GAME_STATE.ANNOUNCEMENT:
			{
				if (Singleton<LauncherUIAnnouncementPage>.Instance.Proc() == 2)
				{
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUIAnnouncementPage>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.SetActive(active: true);
				}
				break;
			}
			case GAME_STATE.MASTERCOMMAND:
			{
				if (Singleton<LauncherUIMasterCommand>.Instance.Proc() == 2)
				{
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUIMasterCommand>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.SetActive(active: true);
				}
				break;
			}
			case GAME_STATE.SETTING:
			{
				switch (Singleton<LauncherUISettingPage>.Instance.Proc())
				{
				case 1:
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUISettingPage>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.SetActive(active: true);
					break;
				case 2:
					eGAME_STATE = GAME_STATE.END;
					break;
				case 3:
					eGAME_STATE = GAME_STATE.SENSORCHECK;
					Singleton<LauncherUISettingPage>.Instance.Close();
					Singleton<LauncherUISensorPage>.Instance.StartShow();
					break;
				// Codes 11 and 12 both reopen the product page and differ only in the flag passed
				// to ProductRegister; SetProc(0) resets the settings result so the code is not
				// seen again on return.
				case 11:
					eGAME_STATE = GAME_STATE.PRODUCT;
					Singleton<LauncherUISettingPage>.Instance.SetActive(active: false, GAME_STATE.NONE);
					Singleton<LauncherUIProductPage>.Instance.StartShow(true, true);
					Singleton<LauncherUIProductPage>.Instance.ProductRegister(TF: true);
					Singleton<LauncherUISettingPage>.Instance.SetProc(0);
					break;
				case 12:
					eGAME_STATE = GAME_STATE.PRODUCT;
					Singleton<LauncherUISettingPage>.Instance.SetActive(active: false, GAME_STATE.NONE);
					Singleton<LauncherUIProductPage>.Instance.StartShow(true, true);
					Singleton<LauncherUIProductPage>.Instance.ProductRegister(TF: false);
					Singleton<LauncherUISettingPage>.Instance.SetProc(0);
					break;
				case 13:
					eGAME_STATE = GAME_STATE.PACKAGEMANAGER;
					Singleton<LauncherUISettingPage>.Instance.Close();
					Singleton<LauncherUIPackageManagerPage>.Instance.StartShow();
					break;
				}
				break;
			}
			case GAME_STATE.SENSORCHECK:
			{
				if (Singleton<LauncherUISensorPage>.Instance.Proc() == 1)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUISensorPage>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.SetActive(active: true, GAME_STATE.NONE);
					Singleton<GameSettingPage>.Instance.SetActive();
				}
				break;
			}
			// WAITING has no case, so once RUNAPP or END is reached the loop only idles each
			// frame.
			case GAME_STATE.RUNAPP:
				eGAME_STATE = GAME_STATE.WAITING;
				break;
			case GAME_STATE.END:
				eGAME_STATE = GAME_STATE.WAITING;
				// The state is set to WAITING before quitting, so the quit runs once even if more
				// frames follow.
				AppManager.Quit();
				break;
			case GAME_STATE.NOTICE:
				Singleton<LauncherUINoticePage>.Instance.Proc();
				break;
			case GAME_STATE.PACKAGEMANAGER:
			{
				if (Singleton<LauncherUIPackageManagerPage>.Instance.Proc() == 1)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUIPackageManagerPage>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.SetActive(active: true, GAME_STATE.NONE);
					Singleton<GameSettingPage>.Instance.SetActive();
				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Runs only after Start has finished. Regaining focus kills processes through MHFileManager,
	/// re-enables serial input, clears the input display, rechecks packages and reloads the log.
	/// Losing focus just turns serial input off, so another window in front does not get its keypad
	/// events.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (bIsRunLauncher)
		{
			if (focus)
			{
				MHFileManager.ProcessKill();
				Singleton<MHSerialInterface>.Instance.SetActive(active: true);
				SingletonA<InputDisplay>.Instance.Clear();
				Singleton<LauncherUICommandPost>.Instance.DelayPackageCheck(false, null);
				if (eGAME_STATE == GAME_STATE.MASTERCOMMAND)
				{
					Singleton<LauncherUIMasterCommand>.Instance.FocusClose();
				}
				MHLogManager.LoadLog();
			}
			else
			{
				Singleton<MHSerialInterface>.Instance.SetActive(active: false);
			}
		}
	}

	/// <summary>
	/// Three seconds after Start it sets the flag that opens both input handlers.
	/// </summary>
	private IEnumerator FullScreenCheck()
	{
		yield return new WaitForSeconds(3f);
		bIsInstallBootCheck = false;
		bIsInstallBootCheck = true;
	}

	/// <summary>
	/// With a joystick, reads all axes and buttons once, joins the set flags into one string in
	/// S,L,U,R,D,M order and sends it, then ignores the stick until fKeyMaxDelay has passed. For
	/// example, stick up with Fire2 sets indexes 2 and 5 and sends "UM". Without a joystick, only
	/// the first matching key in the else-if chain is sent each frame.
	/// </summary>
	private void JoystickKeyCheck(bool joystick)
	{
		float axis;
		if (joystick)
		{
			if (!bIsJoystickKeyDown)
			{
				axis = Input.GetAxis("Vertical");
				// Unity's vertical axis is positive for up, so a positive value sets index 2 ("U")
				// and a negative value sets index 4 ("D").
				if (axis < 0f)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[4] = true;
				}
				else if (axis > 0f)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[2] = true;
				}
				axis = Input.GetAxis("Horizontal");
				if (axis < 0f)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[1] = true;
				}
				else if (axis > 0f)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[3] = true;
				}
				if (Input.GetButton("Fire2"))
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[5] = true;
				}
				if (Input.GetButton("Fire3"))
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[0] = true;
				}
				// keys is still empty when i is 0, so assigning and appending give the same
				// result; the string follows array order, not press order.
				string keys = string.Empty;
				for (int i = 0; i < bIsCheckKeyArray.Length; i++)
				{
					if (bIsCheckKeyArray[i])
					{
						if (i == 0)
						{
							keys = strCharArray[i];
						}
						else
						{
							keys = string.Format("{0}{1}", keys, strCharArray[i]);
						}
					}
				}
				if (keys.Length > 0)
				{
					OnKeypadBegan(keys);
				}
			}
			else
			{
				// While latched nothing is read, so a held direction repeats about once every 0.3
				// s plus one frame instead of every frame.
				fKeyDelay += Time.deltaTime;
				if (fKeyDelay > fKeyMaxDelay)
				{
					for (int j = 0; j < bIsCheckKeyArray.Length; j++)
					{
						bIsCheckKeyArray[j] = false;
					}
					fKeyDelay = 0f;
					// All flags are cleared together, so the next read starts from an empty set.
					bIsJoystickKeyDown = false;
				}
			}
		}
		else if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			OnKeypadBegan("U");
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			OnKeypadBegan("D");
		}
		else if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			OnKeypadBegan("L");
		}
		else if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			OnKeypadBegan("R");
		}
		else if (Input.GetKeyDown(KeyCode.Return))
		{
			OnKeypadBegan("S");
		}
		else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.LeftControl))
		{
			OnKeypadBegan("SLR");
		}
		else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.LeftControl))
		{
			OnKeypadBegan("SM");
		}
		else if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			OnKeypadBegan("M");
		}
	}

	/// <summary>
	/// Shows the cursor object where the mouse is while it moves, then hides it after one still
	/// second. It also picks joystick or keyboard input from Config each frame, and never reads
	/// both in the same frame.
	/// </summary>
	private void Update()
	{
		if (Input.mousePosition != vector3MousePosition)
		{
			cursorObj.SetActive(value: true);
			// Needs a camera tagged MainCamera; the z is set to 0 so the cursor sits on the UI
			// plane.
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			cursorObj.transform.position = new Vector3(worldPosition.x, worldPosition.y, 0f);
			vector3MousePosition = Input.mousePosition;
			cursorVisibleTime = 1f;
		}
		else if (cursorVisibleTime > 0f)
		{
			cursorVisibleTime -= Time.deltaTime;
			if (cursorVisibleTime <= 0f)
			{
				cursorObj.SetActive(value: false);
			}
		}
		bIsUsingJoystick = SingletonA<Config>.Instance.bIsUsingJoystick;
		if (bIsUsingJoystick)
		{
			string[] joystickNames = Input.GetJoystickNames();
			// The frame in which a joystick is first seen only records the connection; polling
			// starts on the next frame.
			if (!bIsJoystickConnected)
			{
				if (joystickNames.Length != 0)
				{
					bIsJoystickConnected = true;
				}
			}
			else if (joystickNames.Length == 0)
			{
				bIsJoystickConnected = false;
			}
			else
			{
				// Keyboard keys are not read while joystick mode is on, even if no joystick is
				// connected.
				JoystickKeyCheck(joystick: true);
			}
		}
		else
		{
			JoystickKeyCheck(joystick: false);
		}
	}
}

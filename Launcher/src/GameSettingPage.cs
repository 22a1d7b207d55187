/*
 * Drives a launcher settings panel as a singleton. StartA caches the panel's rows, toggles,
 * sliders and labels once. StartShow loads values from Config into those widgets and shows the
 * panel, and SaveGameConfig writes them back. Taps arrive through UIOnClick, which maps the tapped
 * object's name to a row, and keypad letters arrive through OnKeypadBegan; both end in the same
 * OnSelectEffect highlight and OnValuesChange actions, keyed by nSelectIndex. Reset, update-check
 * and exit actions record the pending request in nAsk, show LauncherUINoticePage with
 * NoticeButtonSelect as its callback, and act only when that callback reports the confirm button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Json;
using System.Net.NetworkInformation;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While the panel is shown it listens for sensor JSON and displays the hit count, and coroutines
/// run the save animation and the update-check spinner.
/// </summary>
public class GameSettingPage : Singleton<GameSettingPage>
{
	/// <summary>
	/// Must run once before any other member, since every other method dereferences the references
	/// cached here; it ends by calling Close, so the panel starts hidden with no sensor callback
	/// registered.
	/// </summary>
	public void StartA()
	{
		this.nSelectIndex = 0;
		this.selectColor = this.HexToColor("BFFF55FF");
		this.m_goGameSettingPanel = GameObject.Find("GameSettingPanel");
		this.txtCount = this.m_goGameSettingPanel.transform.Find("Hit Error Count Text").GetComponent<Text>();
		// Panel children map to 14 rows with gaps: rows 0-6 take child i+1, rows 7-10 take i+2 and
		// rows 11-13 take i+3, so row 7 is child 9 and row 11 is child 14.
		this.m_goRoots = new GameObject[14];
		for (int i = 0; i < this.m_goRoots.Length; i++)
		{
			if (i > 10)
			{
				this.m_goRoots[i] = this.m_goGameSettingPanel.transform.GetChild(i + 3).gameObject;
			}
			else if (i > 6)
			{
				this.m_goRoots[i] = this.m_goGameSettingPanel.transform.GetChild(i + 2).gameObject;
			}
			else
			{
				this.m_goRoots[i] = this.m_goGameSettingPanel.transform.GetChild(i + 1).gameObject;
			}
		}
		// Rows 11-13 get no label, so their entries stay null and the highlight code checks for
		// null before touching them.
		this.texts = new Text[14];
		for (int j = 0; j < this.texts.Length; j++)
		{
			if (j > 10)
			{
				this.texts[j] = null;
			}
			else
			{
				this.texts[j] = this.m_goRoots[j].transform.Find("Text").GetComponent<Text>();
			}
		}
		// Selection markers: rows 2-4 and 9-13 use a Select Image, rows 6-8 the slider handle
		// area, and rows 0, 1 and 5 have none; row 5 is highlighted through its screen-size labels
		// instead.
		this.m_goSelects = new GameObject[14];
		for (int k = 0; k < this.m_goSelects.Length; k++)
		{
			if (1 < k && k < 5)
			{
				this.m_goSelects[k] = this.m_goRoots[k].transform.Find("Select Image").gameObject;
			}
			else if (5 < k && k < 9)
			{
				this.m_goSelects[k] = this.m_goRoots[k].transform.Find("Slider/Handle Slide Area").gameObject;
			}
			else if (8 < k && k < 14)
			{
				this.m_goSelects[k] = this.m_goRoots[k].transform.Find("Select Image").gameObject;
			}
			else
			{
				this.m_goSelects[k] = null;
			}
		}
		this.dropdownLanguage = this.m_goRoots[0].transform.Find("Dropdown").GetComponent<Dropdown>();
		this.toggleSensorReverse = this.m_goRoots[1].transform.Find("Toggle").GetComponent<Toggle>();
		this.textsScreenSize = new Text[6];
		this.togglesScreenSize = new Toggle[6];
		// Row 5 holds six screen-size choices as children 1-6, each with a label and a toggle; the
		// index l here is the index nSizeIndex refers to.
		for (int l = 0; l < this.togglesScreenSize.Length; l++)
		{
			this.textsScreenSize[l] = this.m_goRoots[5].transform.GetChild(l + 1).Find("Text").GetComponent<Text>();
			this.togglesScreenSize[l] = this.m_goRoots[5].transform.GetChild(l + 1).Find("Toggle").GetComponent<Toggle>();
		}
		this.sliderShotpoint = this.m_goRoots[6].transform.Find("Slider").GetComponent<Slider>();
		this.textShotSize = this.m_goRoots[6].transform.Find("Size Info/Text").GetComponent<Text>();
		this.m_goShotPoint = this.m_goGameSettingPanel.transform.Find("Shot Image").gameObject;
		this.sliderSoundvolume = this.m_goRoots[7].transform.Find("Slider").GetComponent<Slider>();
		this.textSoundvolume = this.m_goRoots[7].transform.Find("Vol Info/Text").GetComponent<Text>();
		this.sliderBGMvolume = this.m_goRoots[8].transform.Find("Slider").GetComponent<Slider>();
		this.textBGMvolume = this.m_goRoots[8].transform.Find("Vol Info/Text").GetComponent<Text>();
		this.imageSaveProgess = this.m_goRoots[12].transform.Find("Save Progress Image").GetComponent<Image>();
		this.imageSaveText = this.imageSaveProgess.transform.Find("Save Text").gameObject;
		this.imageSaveProgess.fillAmount = 0f;
		this.imagesSave = new GameObject[2];
		this.imagesSave[0] = this.m_goRoots[12].transform.Find("Save Background").gameObject;
		this.imagesSave[1] = this.m_goRoots[12].transform.Find("Saved Background").gameObject;
		// One shared 0.2 s wait, reused by every tap to hide the input marker.
		this.wait = new WaitForSeconds(0.2f);
		this.m_goUpdateCheck = this.m_goGameSettingPanel.transform.Find("Package Check Image").gameObject;
		this.m_goUpdateCheck.transform.localPosition = Vector3.zero;
		this.m_goProgressImage = this.m_goUpdateCheck.transform.Find("Loding Image");
		this.imageRegs = this.m_goRoots[3].transform.Find("Reg Btn").GetComponent<Image>();
		this.imagePackage = this.m_goRoots[4].transform.Find("Package Btn").GetComponent<Image>();
		this.imageSliders = new Image[3];
		this.imageSliders[0] = this.m_goRoots[6].transform.Find("Slider/Fill Area/Fill").GetComponent<Image>();
		this.imageSliders[1] = this.m_goRoots[7].transform.Find("Slider/Fill Area/Fill").GetComponent<Image>();
		this.imageSliders[2] = this.m_goRoots[8].transform.Find("Slider/Fill Area/Fill").GetComponent<Image>();
		this.textReg = this.m_goRoots[3].transform.Find("Text").GetComponent<Text>();
		// Start from a clean look: overlay hidden, save button in its unsaved state, nothing
		// highlighted, and then Close hides the panel.
		this.m_goUpdateCheck.SetActive(false);
		this.SetSaveImageActive(true);
		this.OnAllUnselect();
		this.OnSelectScreenToggle(false, 0);
		this.Close();
	}

	/// <summary>
	/// true shows the save background and false the saved background; either way the progress fill
	/// is emptied.
	/// </summary>
	private void SetSaveImageActive(bool isActive)
	{
		if (isActive)
		{
			this.imagesSave[0].SetActive(true);
			this.imagesSave[1].SetActive(false);
		}
		else
		{
			this.imagesSave[0].SetActive(false);
			this.imagesSave[1].SetActive(true);
		}
		this.imageSaveProgess.fillAmount = 0f;
	}

	/// <summary>
	/// Clears every highlight: labels go back to white normal text, markers are hidden, and
	/// screen-size labels and slider fills turn white. OnSelectEffect calls this first, so only one
	/// row shows as selected.
	/// </summary>
	private void OnAllUnselect()
	{
		for (int i = 0; i < this.texts.Length; i++)
		{
			if (this.texts[i] != null)
			{
				this.texts[i].color = Color.white;
				this.texts[i].fontStyle = FontStyle.Normal;
			}
		}
		for (int j = 0; j < this.m_goSelects.Length; j++)
		{
			if (this.m_goSelects[j] != null)
			{
				this.m_goSelects[j].SetActive(false);
			}
		}
		for (int k = 0; k < this.textsScreenSize.Length; k++)
		{
			this.textsScreenSize[k].color = Color.white;
			this.textsScreenSize[k].fontStyle = FontStyle.Normal;
		}
		for (int l = 0; l < this.imageSliders.Length; l++)
		{
			this.imageSliders[l].color = Color.white;
		}
		this.textShotSize.color = Color.white;
		this.textSoundvolume.color = Color.white;
		this.textBGMvolume.color = Color.white;
		this.textShotSize.fontStyle = FontStyle.Normal;
		this.textSoundvolume.fontStyle = FontStyle.Normal;
		this.textBGMvolume.fontStyle = FontStyle.Normal;
	}

	/// <summary>
	/// Highlights at most one screen-size label; with isOn false all six are just cleared. index
	/// must be 0-5.
	/// </summary>
	private void OnSelectScreenToggle(bool isOn, int index)
	{
		for (int i = 0; i < this.textsScreenSize.Length; i++)
		{
			this.textsScreenSize[i].color = Color.white;
			this.textsScreenSize[i].fontStyle = FontStyle.Normal;
		}
		if (isOn)
		{
			this.textsScreenSize[index].color = this.selectColor;
			this.textsScreenSize[index].fontStyle = FontStyle.Bold;
		}
	}

	public void StartShow()
	{
		InputDisplay.Instance.Clear();
		// Selection starts on row 1, the sensor toggle. nSizeIndex is reset to 0 before SetConfig,
		// so a stored type outside 0-5 leaves it at 0.
		this.nSelectIndex = 1;
		this.nSizeIndex = 0;
		this.nSelectSubIndex = 0;
		this.bIsRunSave = false;
		// -1 means no confirmation is pending.
		this.nAsk = -1;
		this.SetConfig();
		this.OnSelectEffect();
		this.SetSaveImageActive(true);
		this.SetActive(true);
	}

	/// <summary>
	/// Color is a struct, so lowering alpha on the local copy after the first assignment leaves
	/// imageRegs white; only the registered branch assigns the 0.3-alpha copy, which dims the
	/// button.
	/// </summary>
	public void CheckRegistration()
	{
		Color color = Color.white;
		this.imageRegs.color = color;
		color.a = 0.3f;
		if (ATSConfig.Instance.GetValueBool("checkPass"))
		{
			this.imageRegs.color = color;
			this.textReg.text = this.strLoginProductCheck;
		}
		else
		{
			this.textReg.text = this.strCheckProductCheck;
		}
	}

	public void SetActive()
	{
		this.SetActive(true);
	}

	/// <summary>
	/// Showing registers SetJsonData for sensor JSON and requests a fresh hit count; hiding
	/// unregisters it. Either way the update flag is cleared and the overlay hidden, so a running
	/// CoLoadingProgess loop ends on its next frame.
	/// </summary>
	public void SetActive(bool bIsActive)
	{
		if (bIsActive)
		{
			Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(new MHSerialInterface.OnCallbackJson(this.SetJsonData));
			this.GetHitErrorCount();
		}
		else
		{
			Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(null);
		}
		this.bIsUpdateCheck = false;
		this.m_goUpdateCheck.SetActive(false);
		this.m_goGameSettingPanel.SetActive(bIsActive);
		Singleton<LauncherUIBootPage>.Instance.VerSetActive(bIsActive);
	}

	/// <summary>
	/// Stops a running save animation before hiding. bIsRunSave is not cleared here, but StartShow
	/// resets it.
	/// </summary>
	public void Close()
	{
		if (this.coSaveAction != null)
		{
			base.StopCoroutine(this.coSaveAction);
		}
		if (this.temperRoop != null)
		{
			this.temperRoopBreak = true;
			this.StopCoroutine(this.temperRoop);
		}
		this.nAsk = -1;
		this.SetActive(false);
		InputDisplay.Instance.Clear();
	}

	public bool GetActive()
	{
		return this.m_goGameSettingPanel.activeSelf;
	}

	private void SetConfig()
	{
		this.toggleSensorReverse.isOn = Config.Instance.GetValueBool("SB");
		// Stored type maps to a toggle index as 0 to 2, 1 to 3, 2 to 0, 3 to 1, 4 to 4 and 5 to 5,
		// the inverse of GetCheckType; any other value changes neither toggles nor nSizeIndex.
		int type = Config.Instance.GetValueInt("type");
		if (type != 0)
		{
			if (type != 1)
			{
				if (type != 2)
				{
					if (type != 3)
					{
						if (type != 4)
						{
							if (type == 5)
							{
								this.togglesScreenSize[5].isOn = true;
								this.nSizeIndex = 5;
							}
						}
						else
						{
							this.togglesScreenSize[4].isOn = true;
							this.nSizeIndex = 4;
						}
					}
					else
					{
						this.togglesScreenSize[1].isOn = true;
						this.nSizeIndex = 1;
					}
				}
				else
				{
					this.togglesScreenSize[0].isOn = true;
					this.nSizeIndex = 0;
				}
			}
			else
			{
				this.togglesScreenSize[3].isOn = true;
				this.nSizeIndex = 3;
			}
		}
		else
		{
			this.togglesScreenSize[2].isOn = true;
			this.nSizeIndex = 2;
		}
		this.sliderShotpoint.value = Config.Instance.GetValueInt("shotpointsize");
		this.textShotSize.text = this.sliderShotpoint.value.ToString();
		this.SetPoinsize(this.m_goShotPoint);
		this.sliderSoundvolume.value = Config.Instance.GetValueInt("effectvolume");
		this.textSoundvolume.text = this.sliderSoundvolume.value.ToString();
		// Config keeps volumes as integers 0-100 and the audio player takes fractions, so 80
		// becomes 0.8.
		AudioPlayer.Instance.fEffectVolume = Config.Instance.GetValueInt("effectvolume") * 0.01f;
		this.sliderBGMvolume.value = Config.Instance.GetValueInt("bgmvolume");
		this.textBGMvolume.text = this.sliderBGMvolume.value.ToString();
		AudioPlayer.Instance.SetBGMVolume(Config.Instance.GetValueInt("bgmvolume") * 0.01f);
	}

	/// <summary>
	/// Slider floats are truncated to int when written to Config.
	/// </summary>
	public void SaveGameConfig()
	{
		Config.Instance.SetObjectValue("SB", this.toggleSensorReverse.isOn);
		Config.Instance.SetObjectValue("type", this.GetCheckType());
		Config.Instance.SetObjectValue("shotpointsize", (int)this.sliderShotpoint.value);
		Config.Instance.SetObjectValue("effectvolume", (int)this.sliderSoundvolume.value);
		Config.Instance.SetObjectValue("bgmvolume", (int)this.sliderBGMvolume.value);
	}

	/// <summary>
	/// Takes the first toggle that is on and maps its index back to a stored type, for example
	/// toggle 0 gives 2 and toggle 2 gives 0. If no toggle is on, i stays 0 and the result is type
	/// 2.
	/// </summary>
	private int GetCheckType()
	{
		int i = 0;
		for (int j = 0; j < this.togglesScreenSize.Length; j++)
		{
			if (this.togglesScreenSize[j].isOn)
			{
				i = j;
				break;
			}
		}
		switch (i)
		{
		case 0:
			i = 2;
			break;
		case 1:
			i = 3;
			break;
		case 2:
			i = 0;
			break;
		case 3:
			i = 1;
			break;
		case 4:
			i = 4;
			break;
		case 5:
			i = 5;
			break;
		}
		return i;
	}

	public bool UIOnClick(float x, float y)
	{
		// The hit count is requested on every tap, even while the panel is hidden; the tap itself
		// is ignored while the panel is inactive, the update overlay is up, or a save runs.
		this.GetHitErrorCount();
		if (!this.m_goGameSettingPanel.activeInHierarchy)
		{
			return false;
		}
		if (this.m_goUpdateCheck.activeSelf)
		{
			return false;
		}
		if (this.bIsRunSave)
		{
			return false;
		}
		GameObject clickedObject2D = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
		InputDisplay.Instance.Display(x, y);
		// Shows a marker at the tap point and hides it after the shared 0.2 s wait.
		base.StartCoroutine(InputDisplay.Instance.HideObjcet(this.wait));
		// A tap on nothing plays the miss sound and returns false; a hit returns true after
		// IndexCheck has acted.
		if (clickedObject2D == null)
		{
			AudioPlayer.Instance.Play("MissA", "MissA1", false);
			return false;
		}
		AudioPlayer.Instance.Play("Etc", "Button", false);
		this.IndexCheck(clickedObject2D);
		return true;
	}

	/// <summary>
	/// U and D move between rows, L and R move within the bottom button rows or change the selected
	/// value, and S activates the selected row; other letters are ignored.
	/// </summary>
	public void OnKeypadBegan(string keys)
	{
		if (!this.m_goGameSettingPanel.activeInHierarchy)
		{
			return;
		}
		if (this.m_goUpdateCheck.activeSelf)
		{
			return;
		}
		if (this.bIsRunSave)
		{
			return;
		}
		if (keys.Equals("U"))
		{
			// Rows 9-11 and 12-13 sit side by side, so the index is first snapped and SelectEffect
			// then steps up once: from 12 it sets 11 and lands on 10, and from any of 9-11 it
			// lands on 8.
			if (8 < this.nSelectIndex && this.nSelectIndex < 12)
			{
				this.nSelectIndex = 9;
			}
			else if (this.nSelectIndex == 12)
			{
				this.nSelectIndex = 11;
			}
			else if (this.nSelectIndex == 13)
			{
				this.nSelectIndex = 12;
			}
			this.SelectEffect(true);
			AudioPlayer.Instance.Play("Etc", "Move", false);
		}
		else
		{
			if (keys.Equals("D"))
			{
				// Same snapping downwards: 9 or 10 set 11 and land on 12, 11 lands on 13, and 12
				// or 13 pass 13 and wrap to 1.
				if (8 < this.nSelectIndex && this.nSelectIndex < 11)
				{
					this.nSelectIndex = 11;
				}
				else if (this.nSelectIndex == 11)
				{
					this.nSelectIndex = 12;
				}
				else if (this.nSelectIndex == 12)
				{
					this.nSelectIndex = 13;
				}
				this.SelectEffect(false);
				AudioPlayer.Instance.Play("Etc", "Move", false);
				return;
			}
			if (keys.Equals("L"))
			{
				// Inside a button row L wraps within the row, so 9 goes to 11 and 12 goes to 13;
				// on any other row L lowers the value instead.
				if (8 < this.nSelectIndex && this.nSelectIndex < 12)
				{
					AudioPlayer.Instance.Play("Etc", "Move", false);
					this.nSelectIndex--;
					if (this.nSelectIndex < 9)
					{
						this.nSelectIndex = 11;
					}
					this.OnSelectEffect();
				}
				else if (11 < this.nSelectIndex && this.nSelectIndex < 14)
				{
					AudioPlayer.Instance.Play("Etc", "Move", false);
					this.nSelectIndex--;
					if (this.nSelectIndex < 12)
					{
						this.nSelectIndex = 13;
					}
					this.OnSelectEffect();
				}
				else
				{
					AudioPlayer.Instance.Play("Etc", "Button", false);
					this.OnValuesChange(false);
				}
			}
			else if (keys.Equals("R"))
			{
				// Mirrors L: 11 wraps to 9 and 13 wraps to 12; on any other row R raises the
				// value.
				if (8 < this.nSelectIndex && this.nSelectIndex < 12)
				{
					AudioPlayer.Instance.Play("Etc", "Move", false);
					this.nSelectIndex++;
					if (this.nSelectIndex > 11)
					{
						this.nSelectIndex = 9;
					}
					this.OnSelectEffect();
				}
				else if (11 < this.nSelectIndex && this.nSelectIndex < 14)
				{
					AudioPlayer.Instance.Play("Etc", "Move", false);
					this.nSelectIndex++;
					if (this.nSelectIndex > 13)
					{
						this.nSelectIndex = 12;
					}
					this.OnSelectEffect();
				}
				else
				{
					AudioPlayer.Instance.Play("Etc", "Button", false);
					this.OnValuesChange(true);
				}
			}
			else
			{
				if (!keys.Equals("S"))
				{
					return;
				}
				this.OnValuesChange();
				AudioPlayer.Instance.Play("Etc", "Button", false);
			}
		}
	}

	/// <summary>
	/// The position of the tapped name in strClicks decides the row: 0-4 are rows 0-4, 5-9 pick
	/// screen-size choice i-5 on row 5, 10-15 are up/down buttons for rows 6-8, and 16-20 become
	/// rows 9-13 (i-7), so Save Btn at 19 is row 12. With no match only the highlight is redrawn.
	/// </summary>
	private void IndexCheck(GameObject gameObject)
	{
		for (int i = 0; i < this.strClicks.Length; i++)
		{
			if (this.strClicks[i].Equals(gameObject.name))
			{
				if (i < 5)
				{
					this.nSelectIndex = i;
					this.OnValuesChange();
				}
				else if (4 < i && i < 10)
				{
					this.nSelectIndex = 5;
					this.nSizeIndex = i - 5;
					this.OnValuesChange();
				}
				else if (i == 10 || i == 11)
				{
					this.nSelectIndex = 6;
					if (i == 10)
					{
						this.OnValuesChange(true);
					}
					else
					{
						this.OnValuesChange(false);
					}
				}
				else if (i == 12 || i == 13)
				{
					this.nSelectIndex = 7;
					if (i == 12)
					{
						this.OnValuesChange(true);
					}
					else
					{
						this.OnValuesChange(false);
					}
				}
				else if (i == 14 || i == 15)
				{
					this.nSelectIndex = 8;
					if (i == 14)
					{
						this.OnValuesChange(true);
					}
					else
					{
						this.OnValuesChange(false);
					}
				}
				else
				{
					this.nSelectIndex = i - 7;
					this.OnValuesChange();
				}
			}
		}
		this.OnSelectEffect();
	}

	/// <summary>
	/// Steps one row and skips row 5, so keys never reach the screen-size row. Going up from 0
	/// wraps to 13 and going down from 13 wraps to 1, so row 0 is reached only by going up from 1.
	/// </summary>
	private void SelectEffect(bool isUP)
	{
		if (isUP)
		{
			this.nSelectIndex--;
			if (this.nSelectIndex == 5)
			{
				this.nSelectIndex--;
			}
			if (this.nSelectIndex < 0)
			{
				this.nSelectIndex = 13;
			}
		}
		else
		{
			this.nSelectIndex++;
			if (this.nSelectIndex == 5)
			{
				this.nSelectIndex++;
			}
			if (this.nSelectIndex > 13)
			{
				this.nSelectIndex = 1;
			}
		}
		this.OnSelectEffect();
	}

	/// <summary>
	/// Redraws the highlight for nSelectIndex, which must be 0-13: label and marker, the current
	/// screen-size label on row 5, and on rows 6-8 the slider fill imageSliders[index-6] plus its
	/// value text.
	/// </summary>
	private void OnSelectEffect()
	{
		this.OnAllUnselect();
		if (this.texts[this.nSelectIndex] != null)
		{
			this.texts[this.nSelectIndex].color = this.selectColor;
			this.texts[this.nSelectIndex].fontStyle = FontStyle.Bold;
		}
		if (this.m_goSelects[this.nSelectIndex] != null)
		{
			this.m_goSelects[this.nSelectIndex].SetActive(true);
		}
		if (this.nSelectIndex == 5)
		{
			this.OnSelectScreenToggle(true, this.nSizeIndex);
		}
		if (this.nSelectIndex == 6 || this.nSelectIndex == 7 || this.nSelectIndex == 8)
		{
			this.imageSliders[this.nSelectIndex - 6].color = this.selectColor;
			if (this.nSelectIndex == 6)
			{
				this.textShotSize.color = this.selectColor;
				this.textShotSize.fontStyle = FontStyle.Bold;
			}
			else if (this.nSelectIndex == 7)
			{
				this.textSoundvolume.color = this.selectColor;
				this.textSoundvolume.fontStyle = FontStyle.Bold;
			}
			else if (this.nSelectIndex == 8)
			{
				this.textBGMvolume.color = this.selectColor;
				this.textBGMvolume.fontStyle = FontStyle.Bold;
			}
		}
	}

	/// <summary>
	/// On row 5 this only moves the highlighted choice, cycling 0-3; the toggle itself changes when
	/// the row is activated.
	/// </summary>
	private void OnValuesChange(bool isUP)
	{
		if (this.nSelectIndex == 5)
		{
			if (isUP)
			{
				this.nSizeIndex++;
				if (this.nSizeIndex > 3)
				{
					this.nSizeIndex = 0;
				}
			}
			else
			{
				this.nSizeIndex--;
				if (this.nSizeIndex < 0)
				{
					this.nSizeIndex = 3;
				}
			}
			this.OnSelectScreenToggle(true, this.nSizeIndex);
		}
		else if (this.nSelectIndex == 6)
		{
			// Shot size moves by 2, capped at 100; a step below 0 sets 1, so 1 goes to 1 while 2
			// goes to 0.
			float shotSize = this.sliderShotpoint.value;
			if (isUP)
			{
				shotSize += 2f;
				if (shotSize > 100f)
				{
					shotSize = 100f;
				}
			}
			else
			{
				shotSize -= 2f;
				if (shotSize < 0f)
				{
					shotSize = 1f;
				}
			}
			this.sliderShotpoint.value = shotSize;
			this.textShotSize.text = this.sliderShotpoint.value.ToString();
			this.SetPoinsize(this.m_goShotPoint);
		}
		else if (this.nSelectIndex == 7)
		{
			// Volumes move by 5 within 0-100 and reach the audio player at once, before anything
			// is written to Config.
			float effectVolume = this.sliderSoundvolume.value;
			if (isUP)
			{
				effectVolume += 5f;
				if (effectVolume > 100f)
				{
					effectVolume = 100f;
				}
			}
			else
			{
				effectVolume -= 5f;
				if (effectVolume < 0f)
				{
					effectVolume = 0f;
				}
			}
			this.sliderSoundvolume.value = effectVolume;
			this.textSoundvolume.text = this.sliderSoundvolume.value.ToString();
			AudioPlayer.Instance.fEffectVolume = this.sliderSoundvolume.value * 0.01f;
		}
		else if (this.nSelectIndex == 8)
		{
			float bgmVolume = this.sliderBGMvolume.value;
			if (isUP)
			{
				bgmVolume += 5f;
				if (bgmVolume > 100f)
				{
					bgmVolume = 100f;
				}
			}
			else
			{
				bgmVolume -= 5f;
				if (bgmVolume < 0f)
				{
					bgmVolume = 0f;
				}
			}
			this.sliderBGMvolume.value = bgmVolume;
			this.textBGMvolume.text = this.sliderBGMvolume.value.ToString();
			AudioPlayer.Instance.SetBGMVolume(this.sliderBGMvolume.value * 0.01f);
		}
	}

	/// <summary>
	/// Activates the selected row: 1 flips the sensor toggle, 2 asks for an update check, 3 opens
	/// registration only when not registered, 4 hands over through SetProc, 5 applies the
	/// highlighted size, 9-11 ask for confirmation, 12 saves, and 13 hands over or shows
	/// ProductCheck. Rows 0 and 6-8 do nothing here.
	/// </summary>
	private void OnValuesChange()
	{
		switch (this.nSelectIndex)
		{
		case 1:
			this.toggleSensorReverse.isOn = !this.toggleSensorReverse.isOn;
			break;
		case 2:
			this.UpdateCheck();
			break;
		case 3:
			if (!ATSConfig.Instance.GetValueBool("checkPass"))
			{
				Singleton<LauncherUISettingPage>.Instance.SetProc(11);
			}
			break;
		case 4:
			Singleton<LauncherUISettingPage>.Instance.SetProc(13);
			break;
		case 5:
			this.togglesScreenSize[this.nSizeIndex].isOn = true;
			this.SetPoinsize(this.m_goShotPoint);
			break;
		case 9:
			this.FactoryReset();
			break;
		case 10:
			this.SettingReset();
			break;
		case 11:
			this.ExitProgramRequest();
			break;
		case 12:
			// The flag check and stopping any earlier coroutine keep at most one save animation
			// running.
			if (!this.bIsRunSave)
			{
				if (this.coSaveAction != null)
				{
					base.StopCoroutine(this.coSaveAction);
				}
				this.coSaveAction = base.StartCoroutine(this.CoSaveAction());
			}
			break;
		case 13:
			if (ATSConfig.Instance.GetValueBool("checkPass"))
			{
				Singleton<LauncherUISettingPage>.Instance.SetProc(1);
			}
			else
			{
				this.ProductCheck();
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Saves first, then fills the progress image over 1.5 s (deltaTime/1.5 per frame, capped at
	/// 1). It then shows the saved background for 1 s and restores the save look; bIsRunSave stays
	/// true throughout, so taps and keys are ignored.
	/// </summary>
	private IEnumerator CoSaveAction()
	{
		this.bIsRunSave = true;
		float ft = 0f;
		Singleton<LauncherUISettingPage>.Instance.Save();
		this.imageSaveText.SetActive(true);
		while (ft < 1.5f)
		{
			this.imageSaveProgess.fillAmount += Time.deltaTime / 1.5f;
			ft += Time.deltaTime;
			if (this.imageSaveProgess.fillAmount >= 1f)
			{
				this.imageSaveProgess.fillAmount = 1f;
			}
			yield return null;
		}
		this.imageSaveText.SetActive(false);
		ft = 0f;
		this.SetSaveImageActive(false);
		while (ft < 1f)
		{
			ft += Time.deltaTime;
			yield return null;
		}
		this.SetSaveImageActive(true);
		this.bIsRunSave = false;
		yield break;
	}

	/// <summary>
	/// Callback from the notice page. 10 cancels, drops the request and shows the settings page
	/// again; 11 confirms and runs the action in nAsk (0 setting reset, 1 factory reset, 2 update
	/// check, 3 exit), doing nothing when nAsk is -1. Other values are ignored.
	/// </summary>
	private void NoticeButtonSelect(int select)
	{
		if (select != 10)
		{
			if (select == 11)
			{
				if (this.nAsk == 0)
				{
					this.RunSettingReset();
					return;
				}
				if (this.nAsk == 1)
				{
					this.RunFactoryReset();
					return;
				}
				if (this.nAsk == 2)
				{
					base.StartCoroutine(this.RunUpdateCheck());
					return;
				}
				if (this.nAsk == 3)
				{
					this.ExitProgram();
					return;
				}
			}
		}
		else
		{
			if (this.nAsk == 2)
			{
				// Cancelling an update check also clears its flag, so a spinner loop would end.
				this.bIsUpdateCheck = false;
			}
			this.nAsk = -1;
			Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.SETTING);
		}
	}
	/// <summary>
	/// Resets the download counters and calls DownloadOnOff(true) before asking; the check itself
	/// runs only on confirm, through RunUpdateCheck. The settings page stays hidden while the
	/// notice is up.
	/// </summary>
	private void UpdateCheck()
	{
		Singleton<LauncherUIUpdatePage>.Instance.firstUpdateCheck = false;
		Singleton<PackageManager>.Instance.downloadCount = 0;
		Singleton<PackageManager>.Instance.downloadCountToReset = 0;
		Singleton<LauncherUIUpdatePage>.Instance.DownloadOnOff(true);
		this.nAsk = 2;
		Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(this.NoticeButtonSelect));
		Singleton<LauncherUINoticePage>.Instance.StartShow(false);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeText(this.strUpdateCheck);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
		Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
	}

	/// <summary>
	/// Reshows the settings page and closes the notice, then spins the overlay while the network
	/// check runs; the overlay also makes UIOnClick and OnKeypadBegan ignore input.
	/// </summary>
	public IEnumerator RunUpdateCheck()
	{
		Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.SETTING);
		Singleton<LauncherUINoticePage>.Instance.Close();
		this.bIsUpdateCheck = true;
		Coroutine spinner = base.StartCoroutine(this.CoLoadingProgess());
		yield return base.StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
		// Clearing the flag lets the first spinner end; without internet it hides the overlay on
		// its next frame while an error notice is shown.
		this.bIsUpdateCheck = false;
		if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
		{
			Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.SETTING);
			Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0, null);
		}
		else
		{
			// The flag is set again in the same frame, so the first spinner never sees it cleared;
			// it is stopped and replaced by a fresh one that runs until something clears
			// bIsUpdateCheck, such as SetActive.
			this.bIsUpdateCheck = true;
			base.StopCoroutine(spinner);
			base.StartCoroutine(this.CoLoadingProgess());
			PackageManager.Instance.UpdateCheck(true, false);
			Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(this.NoticeButtonSelect));
		}
		yield break;
	}

	private void SettingReset()
	{
		this.nAsk = 0;
		Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(this.NoticeButtonSelect));
		Singleton<LauncherUINoticePage>.Instance.StartShow(false);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeText(this.strSettingReset);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
		Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
	}

	/// <summary>
	/// Resets Config, reloads Warning and passes its JSON to NewMath, then reapplies the values to
	/// the widgets with SetConfig before closing the notice and reshowing the settings page.
	/// </summary>
	public void RunSettingReset()
	{
		Config.Instance.Reset();
		Warning.Instance.Load();
		NewMath.Instance.SetMathConfig(Warning.Instance.m_json);
		this.SetConfig();
		Singleton<LauncherUINoticePage>.Instance.Close();
		Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.NONE);
	}

	/// <summary>
	/// An unregistered product does not reach the main menu: the one-button notice returns to
	/// this page.
	/// </summary>
	private void ProductCheck()
	{
		// -1 makes the confirm button a no-op in NoticeButtonSelect, and button layout 0 differs
		// from the layout 1 used by the confirmation prompts.
		this.nAsk = -1;
		Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(this.NoticeButtonSelect));
		Singleton<LauncherUINoticePage>.Instance.StartShow(false);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeText(this.strProductCheck);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
		Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
	}

	private void FactoryReset()
	{
		this.nAsk = 1;
		Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(this.NoticeButtonSelect));
		Singleton<LauncherUINoticePage>.Instance.StartShow(false);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeText(this.strFactoryReset);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
		Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
	}

	/// <summary>
	/// Same resets as RunSettingReset, then calls DownloadOnOff(false) and starts removing all
	/// packages; unlike the setting reset it neither closes the notice nor reshows the settings
	/// page here.
	/// </summary>
	public void RunFactoryReset()
	{
		Config.Instance.Reset();
		Warning.Instance.Load();
		NewMath.Instance.SetMathConfig(Warning.Instance.m_json);
		this.SetConfig();
		Singleton<LauncherUIUpdatePage>.Instance.DownloadOnOff(false);
		base.StartCoroutine(Singleton<PackageManager>.Instance.RemoveAllPackage());
	}

	/// <summary>
	/// AppManager.Quit runs only when NoticeButtonSelect gets the confirm button with nAsk 3.
	/// </summary>
	private void ExitProgramRequest()
	{
		this.nAsk = 3;
		Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(this.NoticeButtonSelect));
		Singleton<LauncherUINoticePage>.Instance.StartShow(false);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeText(this.strExitProgram);
		Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
		Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
	}

	private void ExitProgram()
	{
		AppManager.Quit();
	}

	/// <summary>
	/// Expects at least eight hex digits as RRGGBBAA with no leading #; FF000080 gives red at alpha
	/// 128. A shorter string makes Substring throw, and non-hex digits make byte.Parse throw.
	/// </summary>
	public Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, a);
	}

	/// <summary>
	/// Resets rotation and scales the marker by slider value × 0.02 × 32 / nMoSize: value 50 with
	/// nMoSize 32 gives 1, with nMoSize 64 gives 0.5. nMoSize 0 gives infinity, since the division
	/// is in float.
	/// </summary>
	private void SetPoinsize(GameObject obj)
	{
		Transform transform = obj.transform;
		transform.localRotation = Quaternion.identity;
		this.GetCheckType();
		int nMoSize = Config.Instance.GetValueInt("nMoSize");
		float sizeRatio = 32f / nMoSize;
		float scale = this.sliderShotpoint.value * 0.02f * sizeRatio;
		transform.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>
	/// Shows the overlay and turns the loading image by -300 degrees per second about z until
	/// bIsUpdateCheck is cleared, then hides the overlay.
	/// </summary>
	private IEnumerator CoLoadingProgess()
	{
		this.m_goUpdateCheck.SetActive(true);
		while (this.bIsUpdateCheck)
		{
			this.m_goProgressImage.Rotate(0f, 0f, -300f * Time.deltaTime);
			yield return null;
		}
		this.m_goUpdateCheck.SetActive(false);
		yield break;
	}

	/// <summary>
	/// When MHSerialMsgSensor.nDevVer is below 424 the counts come from the log manager at once;
	/// otherwise an X command goes out over serial, or over the internal UART on Android, and the
	/// reply arrives later through SetJsonData.
	/// </summary>
	private void GetHitErrorCount()
	{
		if (MHSerialMsgSensor.nDevVer < 424)
		{
			int detection = MHLogManager.GetDetection();
			int error = MHLogManager.GetError();
			this.SetHitErrorCount(detection, error);
		}
		else if (Application.platform != RuntimePlatform.Android)
		{
			Singleton<MHSerialInterface>.Instance.SendData((int)ENUM_SERIAL_TYPE.SENSOR, "X\n");
		}
		else
		{
			Singleton<NativeInternaluart>.Instance.SendData("X\n");
		}
	}

	/// <summary>
	/// Only messages whose first member is named HC are used, taking the first value as hit count
	/// and the second as error count; int.Parse throws on non-numeric values.
	/// </summary>
	private void SetJsonData(JsonObject jsonObject)
	{
		JsonObjectCollection jsonObjectCollection = jsonObject as JsonObjectCollection;
		if (jsonObjectCollection[0].Name.Equals("HC"))
		{
			int nHitCount = int.Parse(jsonObjectCollection[0].GetValue().ToString());
			int nErrorCount = int.Parse(jsonObjectCollection[1].GetValue().ToString());
			this.SetHitErrorCount(nHitCount, nErrorCount);
		}
	}

	/// <summary>
	/// Only the hit count reaches the label, on a line under a fixed heading.
	/// </summary>
	private void SetHitErrorCount(int nHitCount, int nErrorCount)
	{
		this.txtCount.text = string.Format("DETECTION COUNT\n{0}", nHitCount);
	}

	public GameSettingPage()
	{
	}

	private GameObject m_goGameSettingPanel;

	private Text txtCount;

	/// <summary>
	/// One entry per row, indexed by nSelectIndex 0-13.
	/// </summary>
	private GameObject[] m_goRoots;

	/// <summary>
	/// Current row, 0-13; rows 9-11 and 12-13 are treated as horizontal rows by the keypad code.
	/// </summary>
	private int nSelectIndex;

	/// <summary>
	/// Index into togglesScreenSize and textsScreenSize of the highlighted screen-size choice.
	/// </summary>
	private int nSizeIndex;

	private int nSelectSubIndex;

	private Color selectColor;

	private Dropdown dropdownLanguage;

	private Toggle toggleSensorReverse;

	private Toggle[] togglesScreenSize;

	private Slider sliderShotpoint;

	private GameObject m_goShotPoint;

	private Text textShotSize;

	private Slider sliderSoundvolume;

	private Text textSoundvolume;

	private Slider sliderBGMvolume;

	private Text textBGMvolume;

	private Image imageSaveProgess;

	private GameObject imageSaveText;

	/// <summary>
	/// Per-row marker, null for rows 0, 1 and 5.
	/// </summary>
	private GameObject[] m_goSelects;

	private Text[] texts;

	private Text[] textsScreenSize;

	private GameObject[] imagesSave;

	/// <summary>
	/// True while CoSaveAction runs; UIOnClick and OnKeypadBegan ignore input then.
	/// </summary>
	private bool bIsRunSave;

	private Coroutine coSaveAction;

	/// <summary>
	/// Pending confirmation read by NoticeButtonSelect: -1 none, 0 setting reset, 1 factory reset,
	/// 2 update check, 3 exit.
	/// </summary>
	private int nAsk;

	/// <summary>
	/// Names a tap can hit; IndexCheck turns a name's position into a row, so reordering entries
	/// changes what taps do.
	/// </summary>
	private string[] strClicks = new string[]
	{
		"Dropdown",
		"Toggle",
		"AutoUpdate",
		"Registration",
		"Package",
		"20",
		"24",
		"27",
		"32",
		"50",
		"Shot Slider Up",
		"Shot Slider Down",
		"Vol Slider Up",
		"Vol Slider Down",
		"Bgm Slider Up",
		"Bgm Slider Down",
		"Factory Btn",
		"Setting Btn",
		"GoToMain",
		"Save Btn",
		"CP Btn"
	};

	/// <summary>
	/// Notice texts for the prompts and the registration label; public, so other code can replace
	/// them.
	/// </summary>
	public string strFactoryReset = "FACTORY RESET?\n(THE SETTINGS ARE SAVED\nAS INITIAL VALUES.)";

	public string strSettingReset = "SETTING RESET?\n(THE SETTINGS ARE SAVED\nAS INITIAL VALUES.)";

	public string strUpdateCheck = "UPDATE CHECK?";

	public string strProductCheck = "THE PRODUCT IS NOT REGISTERED.\nPLEASE REGISTER\nYOUR PRODUCT FIRST.";

	public string strExitProgram = "EXIT PROGRAM?";

	public string strCheckProductCheck = "PRODUCT REGISTRATION";

	public string strLoginProductCheck = "PRODUCT LOGIN SUCCESS";

	private WaitForSeconds wait;

	private GameObject m_goUpdateCheck;

	/// <summary>
	/// Keeps CoLoadingProgess spinning while true.
	/// </summary>
	private bool bIsUpdateCheck;

	private Transform m_goProgressImage;

	private Image imageRegs;

	private Image imagePackage;

	/// <summary>
	/// Fill images of the sliders on rows 6, 7 and 8, in that order.
	/// </summary>
	private Image[] imageSliders;

	private Text textReg;

	private Text temperatureText;

	private Coroutine temperRoop;

	private bool temperRoopBreak;
}

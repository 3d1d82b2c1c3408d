/*
 * Represents one save-file slot button. It reads the header of the slot's file to show the stage
 * name and save time, and hands saving and loading to SaveLoadHelper. Set reads the header lines
 * in the same order SaveLoadHelper.Save writes them, so the two must change together. If any line
 * is missing, the slot falls back to an empty display and is disabled. Initialize shifts the
 * button and its texts down according to the slot's position.
 */
using UnityEngine;
using System.IO;

public class SaveFileIOSlotController : GUITextureButtonController
{
	[SerializeField]
	private GUIText _stageName;
	[SerializeField]
	private GUIText _dateTime;
	[SerializeField]
	private string _emptyText;
	[SerializeField]
	private int _height;

	private bool _bHaveData;
	private int _saveFlag;

	public int SaveFlag
	{
		get { return _saveFlag; }
	}
	
	void Start()
	{
		_stageName.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_dateTime.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
	}

	/// <summary>
	/// Slot index 2 maps to Save2.dat inside the documents path.
	/// </summary>
	string GetFileName(int index)
	{
		return "Save" + index + ".dat";
	}

	/// <summary>
	/// Marks the slot as having no data and disables it, which also keeps it disabled in load mode
	/// through EnableSlot.
	/// </summary>
	void SetEmpty()
	{
		_stageName.text = _emptyText;
		_dateTime.text = "????.??.?? ??:??";

		_bHaveData = false;

		_bDisabled = true;
	}
	
	/// <summary>
	/// Moves the button down by pos times _height pixels and shifts both texts by the same amount,
	/// keeping their offset from the button. E.g. button y 100, _height 50 and pos 2 give y 0, and
	/// a text offset of 120 becomes 20.
	/// </summary>
	public void Initialize(int pos)
	{
		Rect rect = _button.pixelInset;
		Vector2 newPos = new Vector2(rect.x, rect.y - pos * _height);

		Vector2 ofs = _stageName.pixelOffset;
		ofs.y = ofs.y - rect.y + newPos.y;
		_stageName.pixelOffset = ofs;

		ofs = _dateTime.pixelOffset;
		ofs.y = ofs.y - rect.y + newPos.y;
		_dateTime.pixelOffset = ofs;

		rect.y = newPos.y;
		_button.pixelInset = rect;
	}
	
	/// <summary>
	/// When saving, any slot can be enabled, even an empty one. When loading, a slot without data
	/// stays disabled whatever bEnabled is.
	/// </summary>
	public void EnableSlot(bool bEnabled, bool bSave)
	{
		if (bSave)
		{
			_bDisabled = !bEnabled;
		}
		else
		{
			_bDisabled = _bHaveData ? !bEnabled : true;
		}
	}

	public bool Save(int index)
	{
		// Passing false makes the file store the next stage name rather than the current one.
		if (!SaveLoadHelper.Save(GetFileName(index), SaveFileIOController.Instance.StageName, false))
		{
			return false;
		}

		return true;
	}

	public void Show(bool bShow)
	{
		gameObject.SetActive(bShow);
	}
	
	public void Set(int index)
	{
		// Assumes data exists at first; every failure path below calls SetEmpty, which resets both
		// flags.
		_bHaveData = true;
		_bDisabled = false;

		string path = AppHelper.GetDocumentsPath() + GetFileName(index);

		if (!File.Exists(path))
		{
			SetEmpty();
			return;
		}

		using (StreamReader reader = new StreamReader(path))
		{
			if (reader == null)
			{
				SetEmpty();
				return;
			}

			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::_saveFlag"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			// The save flag and devil flag lines are skipped here; only their presence is checked.
			reader.ReadLine();
		
			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::IsDevilEdward"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			reader.ReadLine();

			for (int i = 0; i < 3; i++)
			{
				if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::stageName[" + i + "]"))
				{
					reader.Close();
					SetEmpty();
					return;
				}

				// Three stage-name lines are stored, one per language, and only the line at the
				// current language index is shown.
				if (i == (int)LangSettings.Current)
				{
					_stageName.text = reader.ReadLine();
				}
				else
				{
					reader.ReadLine();
				}
			}

			string dateText = string.Empty;

			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::year"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			// Each date part is padded to at least two digits, e.g. month 3 becomes 03, while a
			// four-digit year keeps all its digits. A non-numeric line makes int.Parse throw
			// instead of falling back to the empty display.
			dateText += string.Format("{0:00}", int.Parse(reader.ReadLine())) + ".";

			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::month"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			dateText += string.Format("{0:00}", int.Parse(reader.ReadLine())) + ".";

			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::day"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			dateText += string.Format("{0:00}", int.Parse(reader.ReadLine())) + ". ";

			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::hour"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			dateText += string.Format("{0:00}", int.Parse(reader.ReadLine())) + ":";

			if (!AppHelper.DoesHaveMoreData(reader, "SaveFileIOSlotController::minute"))
			{
				reader.Close();
				SetEmpty();
				return;
			}

			dateText += string.Format("{0:00}", int.Parse(reader.ReadLine()));

			_dateTime.text = dateText;

			reader.Close();
		}
	}

	public bool Load(int index)
	{
		// Passing false keeps the file after loading. _saveFlag receives the file's first line, or
		// 0 if reading fails before that line.
		return SaveLoadHelper.Load(GetFileName(index), false, out _saveFlag);
	}
}

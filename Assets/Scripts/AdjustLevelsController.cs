/*
 * Runs a yes/no dialog that offers to raise each party member below the next stage's number up to
 * that number. Awake builds twelve info rows from a resolution-specific prefab, Start wires the
 * two buttons, and Show fills the rows with each member's current and resulting level. A
 * PlayerPrefs flag picks the path: while it is 0, Yes opens the store and the filled rows are
 * kept; otherwise Yes applies the new levels and reopens the entry screens, as No always does.
 */
using UnityEngine;

public class AdjustLevelsController : MonoBehaviour {
	private static AdjustLevelsController _instance = null;

	[SerializeField] private WordWrapController _ment;
	[SerializeField] private GUITextureButtonController _yes;
	[SerializeField] private GUITextureButtonController _no;
	[SerializeField] private string _confirmMent;
	[SerializeField] private int _horzGap;
	[SerializeField] private int _vertGap;

	private AdjustLevelsInfoController[] _informations;

	/// <summary>
	/// Set while the PlayerPrefs flag is 0 so later Show(true) calls keep the rows already filled;
	/// cleared when the dialog closes through No, or through Yes with the flag set.
	/// </summary>
	private bool _bActivatedYet = false;

	void Awake() {
		_informations = new AdjustLevelsInfoController[12];
		if (_informations == null) {
			AppHelper.Quit("Failed: _informations = new AdjustLevelsInfoController[" + 12 + "]");
			return;
		}

		// The prefab path includes the current resolution name, so each resolution has its own row
		// layout; any failure in this setup quits the app.
		GameObject prefab = Resources.Load("Prefabs/UI/" + ControlTower.Instance.ResolutionName + "/AdjustLevelsInfo") as GameObject;
		if (prefab == null) {
			AppHelper.Quit("Failed: prefab = Resources.Load(Prefabs/UI/" + ControlTower.Instance.ResolutionName + "/AdjustLevelsInfo) as GameObject");
			return;
		}

		for (int i = 0; i < _informations.Length; i++) {
			GameObject go = Instantiate(prefab) as GameObject;
			if (go == null) {
				AppHelper.Quit("Failed: go = Instantiate(" + prefab.name + ") as GameObject");
				return;
			}

			go.transform.parent = transform;
			_informations[i] = go.GetComponent<AdjustLevelsInfoController>();
			if (_informations[i] == null) {
				AppHelper.Quit("Failed: _informations[" + i + "] = go.GetComponent<AdjustLevelsInfoController>()");
				return;
			}
		}

		_instance = this;
	}

	void Start () {
		_yes.OnSelectedCallback = OnYesButton;
		_no.OnSelectedCallback = OnNoButton;

		Show(false);
	}

	private void OnYesButton(object sender) {
		// With the flag at 0 no level is changed and the store is shown instead.
		if (PlayerPrefs.GetInt("com.sardonyx.level_fit_en", 0) == 0) {
			Show(false);

			StoreUIController.Instance.Show(true);
		} else {
			int currentStageNumber = AppHelper.GetStageNumber(ImmortalCon.NextStageName);

			for (int i = 0; i < Players.Instance.Length; i++) {
				if (Players.Instance[i] != null && Players.Instance[i].IsPartyMember) {
					Player player = Players.Instance[i];

					// Only members below the stage number are raised, and their experience resets
					// to 0; at stage 5, level 3 becomes 5 while level 7 stays 7.
					if (player.Level < currentStageNumber) {
						player.Level = currentStageNumber;
						player.ClearExperience();
	
						EntryController.Instance.ChangeLevel(player.DefPlayer.ID, player.Level);
					}
				}
			}

			_bActivatedYet = false;

			Show(false);

			EntryController.Instance.Show(true);
			EntryMainButtonsController.Instance.Show(true);
		}
	}

	private void OnNoButton(object sender) {
		_bActivatedYet = false;

		Show(false);

		EntryController.Instance.Show(true);
		EntryMainButtonsController.Instance.Show(true);
	}
 
	public void Show(bool bShow) {
		if (bShow) {
			if (!_bActivatedYet) {
				int currentStageNumber = AppHelper.GetStageNumber(ImmortalCon.NextStageName);

				int count = 0;
				for (int i = 0; i < Players.Instance.Length; i++) {
					if (Players.Instance[i] != null && Players.Instance[i].IsPartyMember) {
						Player player = Players.Instance[i];

						// Rows are filled in party order; the second level shown is the stage
						// number when that is higher, otherwise the current level.
						_informations[count].Set(count, player.DefPlayer.SmallFace, player.DefPlayer.Name, player.Level, (player.Level < currentStageNumber)? currentStageNumber : player.Level, _horzGap, _vertGap);
						count++;
					}
				}

				// Unused rows get a null face, which makes the row show only its border.
				for (int i = count; i < 12; i++) {
					_informations[i].Set(i, null, string.Empty, 0, 0, _horzGap, _vertGap);
				}
			}

			if (PlayerPrefs.GetInt("com.sardonyx.level_fit_en", 0) == 0) {
				_ment.SetText(StoreUIController.Instance.LevelFitMent);

				_bActivatedYet = true;
			} else {
				_ment.SetText(_confirmMent);
			}
		}

		gameObject.SetActive(bShow);
	}

	public static AdjustLevelsController Instance {
		get { return _instance; }
	}

	public bool IsActivatedYet {
		get { return _bActivatedYet; }
	}
}

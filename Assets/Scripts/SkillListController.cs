/*
 * Scrollable list of a unit's usable skills, drawn through a clipping camera. ShowAttackSkills and
 * ShowBeneficialSkills fill it from the top, reset scrolling and clear the selection. Update turns
 * an unmoved released touch inside the camera's rect into a row selection and a drag into a scroll
 * of the element container, keeping the scrollbar box in step. A change of selected row raises the
 * callback set through OnSelectionChangedCallback. Handled touches are marked used, and the list
 * ignores touches that are already used, and all input while IsDisabled is set.
 */
using UnityEngine;

public class SkillListController : MonoBehaviour {
	static SkillListController _instance;

	[SerializeField]
	GUITexture _scrollBox;
	[SerializeField]
	float _scrollbarHeight;
	[SerializeField]
	ClipperCamController _camera;
	[SerializeField]
	float _skillListElementHeight;
	[SerializeField]
	SkillListElementConController _elementCon;

	int _numOfElements;
	const int SelectionNotFound = -1;
	/// <summary>
	/// -1 marks no selection, and SelectedSkillName then returns null.
	/// </summary>
	int _selectedIndex = SelectionNotFound;
	Rect _originalScrollBoxPixelInset;
	float _scrollLimit;
	float _lineSpacing;
	OnWhateverDelegate OnSelectionChaned;
	bool _bDisabled;

	public static SkillListController Instance { get { return _instance; } }
	public string SelectedSkillName {
		get { return _selectedIndex == SelectionNotFound ? null : _elementCon.Elements[_selectedIndex].SkillName;}
	}
	public OnWhateverDelegate OnSelectionChangedCallback { set { OnSelectionChaned = value; } }
	public bool IsDisabled {
		get { return _bDisabled; }
		set { _bDisabled = value; }
	}

	void Awake()
	{
		_originalScrollBoxPixelInset = _scrollBox.pixelInset;
		_instance = this;
	}

	void Start()
	{
		Enable(false);
	}

	void Update()
	{
		if(!TouchController.Instance.IsTouchUsed && !_bDisabled) {
			TouchInfo mainTouch = TouchController.Instance.MainTouch;
			if(mainTouch.kind == TouchInfo.TouchKind.kEnded && !mainTouch.bMoved) {
				// Rows are measured in camera heights: the touch's distance below the camera's top
				// edge as a fraction of its height, plus the scroll offset, divided by the row
				// spacing gives the row. A touch 0.35 down, scroll 0.2, spacing 0.25 gives
				// 0.55/0.25, row 2.
				if(_camera.Camera.pixelRect.Contains(mainTouch.currentPos)) {	// when touched inside the clipped window
					float upScreenY = _camera.Camera.pixelRect.y + _camera.Camera.pixelRect.height;
					float score = (upScreenY - mainTouch.currentPos.y) / _camera.Camera.pixelRect.height;
					float targetLineY = score + _elementCon.Transform.position.y;
					int lineIndex = (int)(targetLineY / _lineSpacing);
					// A tap below the last row selects nothing but still consumes the touch.
					if(lineIndex < _numOfElements) {
						// Tapping the selected row again reselects it without raising the
						// callback.
						if(_selectedIndex != SelectionNotFound)
							_elementCon.Elements[_selectedIndex].Select(false);
						_elementCon.Elements[lineIndex].Select(true);
						if(_selectedIndex != lineIndex) {
							_selectedIndex = lineIndex;
							if(OnSelectionChaned != null)
								OnSelectionChaned();
						}
					}
					TouchController.Instance.IsTouchUsed = true;
				}
			}
			if(mainTouch.kind == TouchInfo.TouchKind.kMoved) {
				// Vertical drag as a fraction of screen height, doubled; the container's y is kept
				// between 0, where the top row shows, and _scrollLimit.
				float offsetY = ((mainTouch.currentPos.y - mainTouch.lastPos.y) / Screen.height) * 2;
				Vector3 newPos = _elementCon.Transform.position;
				if(offsetY != 0f) {
					if(offsetY < 0f) {
						if(newPos.y + offsetY >= 0f)
							newPos.y += offsetY;
						else
							newPos.y = 0;
					}
					else {
						// A zero limit means the list fits, so upward drags do nothing.
						if(_scrollLimit > 0) {
							if(newPos.y + offsetY <= _scrollLimit)
								newPos.y += offsetY;
							else
								newPos.y = _scrollLimit;
						}
					}
					_elementCon.Transform.position = newPos;

					Rect newRc = _scrollBox.pixelInset;
					// The scrollbar box moves down by up to _scrollbarHeight, in proportion to how
					// far the list is scrolled.
					newRc.y = _originalScrollBoxPixelInset.y - (_scrollLimit == 0f ? 0f : (newPos.y / _scrollLimit) * _scrollbarHeight);
					_scrollBox.pixelInset = newRc;
					TouchController.Instance.IsTouchUsed = true;
				}
			}
		}
	}

	void AddSkill(DefSkilledChar.DefSkillRef skillRef, UnitInfo unit, int index, float y)
	{
		_elementCon.Elements[index].Transform.position = new Vector3(0, y, 0);
		_elementCon.Elements[index].Set(skillRef, unit);
		_elementCon.Elements[index].Enable(true);
	}

	void Enable(bool bEnabled)
	{
		this.gameObject.SetActive(bEnabled);
	}

	public void ShowAttackSkills(UnitInfo user, UnitInfo target, int range)
	{
		Enable(true);
		_elementCon.DisableAll();
		_scrollBox.pixelInset = _originalScrollBoxPixelInset;
		_elementCon.Transform.position = new Vector3(0, 0, 0);
		// Row spacing in camera-height units, the same units Update uses to map touches to rows.
		_lineSpacing = _skillListElementHeight / _camera.Height;

		float y = 0f;
		int index = 0;
		foreach(DefSkilledChar.DefSkillRef skillRef in user.DefSkilledChar.Skills) {
			// A skill is listed only if its level limit is met, it is an attack and current mana
			// covers its cost; it must then also reach the target.
			if(skillRef.LevelLimit <= user.Level && SkillHelper.IsAttackable(skillRef.Skill) && skillRef.Skill.ConsumingMana <= user.Mana) {
				bool bOk = false;
				SkillEffectDirAttack dirAttack = skillRef.Skill.Effects[0] as SkillEffectDirAttack;
				// Ordinary skills need the distance to fall inside their range; directional
				// attacks need the target in a straight north, south, east or west line within
				// their distance.
				if(null == dirAttack) {
					Range r = SkillHelper.GetSkillRange(skillRef, 0);
					if(r.min <= range && r.max >= range)
						bOk = true;
				}
				else {
					DirDefs.CharDir dir = DirDefs.GetDir(user.PosX, user.PosY, target.PosX, target.PosY);
					if(dir == DirDefs.CharDir.kNorth || dir == DirDefs.CharDir.kSouth) {
						if(user.PosX == target.PosX && Mathf.Abs(user.PosY - target.PosY) <= dirAttack.Distance)
							bOk = true;
					}
					else if(dir == DirDefs.CharDir.kEast || dir == DirDefs.CharDir.kWest) {
						if(user.PosY == target.PosY && Mathf.Abs(user.PosX - target.PosX) <= dirAttack.Distance)
							bOk = true;
					}
				}
				if(bOk) {
					AddSkill(skillRef, user, index, y);
					index++;
					y -= _lineSpacing;
				}
			}
		}

		// Scrolling starts past one camera height of rows: 6 rows at 0.25 give a limit of 0.5,
		// while 3 rows give 0 and hide the scrollbar.
		_scrollLimit = (index * _lineSpacing) - 1f;
		_scrollLimit = _scrollLimit > 0 ? _scrollLimit : 0;
		_scrollBox.enabled = _scrollLimit > 0;
		_numOfElements = index;
		_selectedIndex = SelectionNotFound;
	}

	public void ShowBeneficialSkills(UnitInfo unit, int range)
	{
		Enable(true);
		_elementCon.DisableAll();
		_scrollBox.pixelInset = _originalScrollBoxPixelInset;
		_elementCon.Transform.position = new Vector3(0, 0, 0);
		_lineSpacing = _skillListElementHeight / _camera.Height;

		float y = 0f;
		int index = 0;
		foreach(DefSkilledChar.DefSkillRef skillRef in unit.DefSkilledChar.Skills) {
			// Filled like ShowAttackSkills, but with skills that are not attacks, checked only
			// against their range.
			if(skillRef.LevelLimit <= unit.Level && !SkillHelper.IsAttackable(skillRef.Skill) && skillRef.Skill.ConsumingMana <= unit.Mana) {
				Range r = SkillHelper.GetSkillRange(skillRef, 0);
				if(r.min <= range && r.max >= range) {
					AddSkill(skillRef, unit, index, y);
					index++;
					y -= _lineSpacing;
				}
			}
		}

		_scrollLimit = (index * _lineSpacing) - 1f;
		_scrollLimit = _scrollLimit > 0 ? _scrollLimit : 0;
		_scrollBox.enabled = _scrollLimit > 0;
		_numOfElements = index;
		_selectedIndex = SelectionNotFound;
	}

	public void CloseSkillWindow()
	{
		_elementCon.DisableAll();
		Enable(false);
	}
}

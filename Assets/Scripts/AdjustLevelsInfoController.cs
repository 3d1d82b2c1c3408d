/*
 * Draws one slot of a six-column grid showing a party member's face, name and level change, or an
 * empty bordered slot. Awake records each element's starting position so Set places the slot from
 * that base every time instead of adding to earlier moves.
 */
using UnityEngine;

public class AdjustLevelsInfoController : MonoBehaviour {
	[SerializeField] private GUITexture _face;
	[SerializeField] private GUIText _name;
	[SerializeField] private GUIText _level;
	[SerializeField] private GUITexture _border;

	[SerializeField] private string _to;

	private Rect _piFace;
	private Rect _piBorder;

	private Vector2 _poName;
	private Vector2 _poLevel;

	void Awake() {
		_piFace = _face.pixelInset;
		_piBorder = _border.pixelInset;

		_poName = _name.pixelOffset;
		_poLevel = _level.pixelOffset;
	}

	void Start() {
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];

		_level.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
	}
 
	/// <summary>
	/// The index picks the cell: index 7 gives column 1 and row 1, so every element moves dx pixels
	/// right and dy pixels down from its recorded position.
	/// </summary>
	public void Set(int index, Texture face, string name, int current, int after, int dx, int dy) {
		int x = index % 6;
		int y = index / 6;
 
		Rect newRect = _face.pixelInset;
		newRect.x = _piFace.x + x * dx;
		newRect.y = _piFace.y - y * dy;
		_face.pixelInset = newRect;
 
		newRect = _border.pixelInset;
		newRect.x = _piBorder.x + x * dx;
		newRect.y = _piBorder.y - y * dy;
		_border.pixelInset = newRect;

		Vector2 newVec = _name.pixelOffset;
		newVec.x = _poName.x + x * dx;
		newVec.y = _poName.y - y * dy;
		_name.pixelOffset = newVec;

		newVec = _level.pixelOffset;
		newVec.x = _poLevel.x + x * dx;
		newVec.y = _poLevel.y - y * dy;
		_level.pixelOffset = newVec;

		// A null face hides the face, name and level and shows only the border.
		if (face == null) {
			_face.enabled = _name.enabled = _level.enabled = false;
			_border.enabled = true;
		} else {
			_face.texture = face;
			_name.text = name;
			_level.text = current + " " + _to + " " + after;

			_face.enabled = _name.enabled = _level.enabled = true;
			_border.enabled = false;
		}
	}
}

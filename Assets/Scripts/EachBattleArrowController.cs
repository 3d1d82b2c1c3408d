/*
 * One sliding arrow panel of the battle preview: it shows a skill name, an attack value and a
 * percentage, can swap its arrow texture and can shift its vertical position. Start assigns fonts
 * from ControlTower and gives each text a white copy of its font material.
 */
using UnityEngine;

public class EachBattleArrowController : SlidingController {
	[SerializeField]
	GUITexture _arrow;
	[SerializeField]
	GUIText _skillName;
	[SerializeField]
	GUIText _attackPoint;
	[SerializeField]
	GUIText _percentage;
	[SerializeField]
	Texture[] _arrowTextures;	// 0 : normal, 1 : no range
	[SerializeField]
	UIPosFixerController _posFixer;
	[SerializeField]
	int _posChangeY;

	public GUITexture Arrow { get { return _arrow; } }
	public GUIText SkillName { get { return _skillName; } }
	public GUIText AttackPoint { get { return _attackPoint; } }
	public GUIText Percentage { get { return _percentage; } }

	protected new void Start()
	{
		base.Start();
		// The skill name text is optional; the number texts are not checked for null.
		if(_skillName != null) {
			_skillName.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
			// A new Material is made so tinting it white leaves the font's own material unchanged.
			_skillName.material = new Material(_skillName.font.material);
			if(_skillName.material != null)
				_skillName.material.color = Color.white;
		}
		_attackPoint.font = ControlTower.Instance.NumFonts[0];
		_attackPoint.material = new Material(_attackPoint.font.material);
		if(_attackPoint.material != null)
			_attackPoint.material.color = Color.white;

		_percentage.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontS];
		_percentage.material = new Material(_percentage.font.material);
		if(_percentage.material != null)
			_percentage.material.color = Color.white;
	}

	public new void Show(bool bShow)
	{
		base.Show(bShow);
	}

	public void ChangeArrowPos(bool bAlone)
	{
		// Alone means no defender arrow beside it, so it moves by _posChangeY; when paired it sits
		// at 0.
		if(bAlone)
			_posFixer.SetPos(0, _posChangeY);
		else
			_posFixer.SetPos(0, 0);
	}

	/// <summary>
	/// Index 0 is the normal arrow and 1 the no-range arrow, per the field's comment.
	/// </summary>
	public void ChangeTexture(int index)
	{
		_arrow.texture = _arrowTextures[index];
	}
}

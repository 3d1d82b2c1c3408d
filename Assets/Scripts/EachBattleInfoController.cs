/*
 * One sliding info box with a portrait, a name, HP and mana texts, and gauges. Awake records the
 * horizontal center of the portrait as laid out in the scene, and SetPortrait places each new face
 * around that center, mirrored on the defender side.
 */
using UnityEngine;

public class EachBattleInfoController : SlidingController {
	[SerializeField]
	GUITexture _face;
	[SerializeField]
	GUIText _name;
	[SerializeField]
	GUIText _hpText;
	[SerializeField]
	GUIText _manaText;
	[SerializeField]
	GUITextureGaugeController _hpGauge;
	[SerializeField]
	GUITextureGaugeController _manaGauge;
	[SerializeField]
	bool _isAttacker;

	float _portraitGuide;

	public GUIText Name { get { return _name; } }
	public GUIText HPText { get { return _hpText; } }
	public GUIText ManaText { get { return _manaText; } }
	public GUITextureGaugeController HPGauge { get { return _hpGauge; } }
	public GUITextureGaugeController ManaGauge { get { return _manaGauge; } }

	void Awake()
	{
		if(_isAttacker)
			_portraitGuide = _face.pixelInset.x + (int)(_face.pixelInset.width * 0.5f);
		else
			_portraitGuide = _face.pixelInset.x + (int)(_face.pixelInset.width * 0.5f);
	}

	protected new void Start()
	{
		base.Start();
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_hpText.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_manaText.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
	}

	public new void Show(bool bShow)
	{
		base.Show(bShow);
	}

	public void SetPortrait(Texture portrait)
	{
		_face.texture = portrait;
		// A negative width flips the defender's face horizontally, and its x starts at the right
		// edge so the image covers the same span; with center 100 and width 64 it runs from 132
		// back to 68.
		if(_isAttacker)
			_face.pixelInset = new Rect(_portraitGuide - (portrait.width * 0.5f), 0, portrait.width, portrait.height);
		else
			_face.pixelInset = new Rect(_portraitGuide + (int)(portrait.width * 0.5f), 0, -portrait.width, portrait.height);
	}
}

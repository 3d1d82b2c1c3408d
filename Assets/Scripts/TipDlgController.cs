/*
 * Slides in a tip dialog with word-wrapped text and closes it when a touch is released. IsOver
 * turns true once the slide-out finishes and false again on Show, so callers can wait until the
 * dialog is fully gone. While shown and idle, it claims every touch so nothing behind it reacts.
 */
using UnityEngine;

public class TipDlgController : SlidingController
{
	private static TipDlgController _instance;

	[SerializeField]
	private WordWrapController _text;

	private bool _bOver;
	
	public static TipDlgController Instance
	{
		get { return _instance; }
	}

	public bool IsOver
	{
		get { return _bOver; }
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	protected new void Start()
	{
		base.Start();

		_text.GUIText.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
	}

	protected new void Update()
	{
		base.Update();

		// !_bOver stops a dialog that has finished sliding out from claiming touches.
		if (OnUpdate == null && !TouchController.Instance.IsTouchUsed && gameObject.activeSelf && !_bOver)
		{
			TouchController.Instance.IsTouchUsed = true;

			if (TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded)
			{
				Show(false);
			}
		}
	}

	protected override void OnDisappeared()
	{
		_bOver = true;
	}
	
	public void Show(string text)
	{
		_bOver = false;

		_text.SetText(text);

		Show(true);
	}
}

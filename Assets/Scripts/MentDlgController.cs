/*
 * A sliding dialogue that shows wrapped text. While it is shown and not yet over, it claims every
 * touch; a touch that ends hides the dialogue and starts the final fade of the ending picture.
 * IsOver becomes true once the slide-out has finished.
 */
using UnityEngine;

public class MentDlgController : SlidingController
{
	private static MentDlgController _instance;
	
	[SerializeField]
	private WordWrapController _text;

	private bool _bOver;

	public static MentDlgController Instance { get { return _instance; } }
	public bool IsOver { get { return _bOver; } }

	void Awake()
	{
		_instance = this;
	}
	
	protected void Start()
	{
		base.Start();

		_text.GUIText.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
	}
	
	protected void Update()
	{
		base.Update();

		// While the base class has an OnUpdate step set, touches are not handled.
		if (OnUpdate != null) return;
		
		if (!TouchController.Instance.IsTouchUsed && gameObject.activeSelf && !_bOver)
		{
			TouchController.Instance.IsTouchUsed = true;
	
			if (TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded)
			{
				Show(false);
				
				// Ending Picture
				EndingPicController.Instance.Show(-1);
			}
		}
	}
	
	protected override void OnDisappeared ()
	{
		_bOver = true;
	}

	public void Show(string text)
	{
		// The flag is reset before showing, so code that polls IsOver sees the new dialogue as
		// still running.
		_bOver = false;

		_text.SetText(text);
		Show(true);
	}
}

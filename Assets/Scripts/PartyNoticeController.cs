/*
 * Slides in a notice showing a face texture and a name followed by a join or leave message, and
 * closes it when a touch is released. Each frame Update first runs the base sliding logic, then
 * handles touches while the notice is active and the base has no OnUpdate pending.
 */
using UnityEngine;

public class PartyNoticeController : SlidingController
{
	private static PartyNoticeController _instance;
	
	[SerializeField]
	private GUITexture _face;
	[SerializeField]
	private GUIText _text;
	[SerializeField]
	private string _joinMent;
	[SerializeField]
	private string _secedingMent;
	
	public static PartyNoticeController Instance
	{
		get { return _instance; }
	}
	
	void Awake()
	{
		_instance = this;
	}
	
	protected new void Start()
	{
		base.Start();

		_text.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
	}

	protected new void Update()
	{
		base.Update();

		// The shared touch is marked used on every such frame, not only on release, so nothing
		// behind the notice reacts while it is shown.
		if (OnUpdate == null && !TouchController.Instance.IsTouchUsed && gameObject.activeSelf)
		{
			TouchController.Instance.IsTouchUsed = true;

			if (TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded)
			{
				Show(false);
			}
		}
	}

	public void Show(Texture face, string name, bool bJoined)
	{
		_face.texture = face;
		// The suffix is appended directly after the name, so any spacing must be part of _joinMent
		// or _secedingMent.
		_text.text = name + (bJoined ? _joinMent : _secedingMent);
		
		Show(true);
	}	
}

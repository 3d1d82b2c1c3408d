/*
 * Slides in a panel showing gained experience and mana. It closes when a touch is released or two
 * seconds after Show, whichever comes first. Both checks run only while the panel is appeared and
 * the shared touch is unclaimed, and neither check claims the touch.
 */
using UnityEngine;

public class ResultController : SlidingController
{
	private static ResultController _instance;

	[SerializeField]
	private GUIText _exp;
	[SerializeField]
	private GUIText _mana;
	
	private float _autoDisappearTime;

	public static ResultController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	protected new void Update()
	{
		base.Update();

		if (!TouchController.Instance.IsTouchUsed && IsAppeared)
		{
			if (TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded)
			{
				Show(false);
			}

			if (Time.time >= _autoDisappearTime)
			{
				Show(false);
			}
		}
	}

	public void Show(int exp, int mana)
	{
		if (exp == 0)
		{
			// Zero exp shows a plain 0; any other value gets a plus prefix.
			_exp.text = "0";
		}
		else
		{
			_exp.text = "+" + exp;
		}

		// Only positive mana gets a plus sign; zero and negative values print as they are, e.g. -3
		// stays -3.
		if (mana > 0)
		{
			_mana.text = "+" + mana;
		}
		else
		{
			_mana.text = mana.ToString();
		}

		_autoDisappearTime = Time.time + 2.0f;

		Show(true);
	}
}

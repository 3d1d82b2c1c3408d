/*
 * Slides in the victory panel showing each platoon member. The save button hides the panel and
 * opens the save-file dialog; the next button only hides the panel. IsCompleted turns true once
 * the panel is gone, but stays false after Save is pressed until Show runs again. Pressing Space
 * also calls Show.
 */
using UnityEngine;

public class VictoryController : SlidingController
{
	private static VictoryController _instance;

	[SerializeField]
	private VictoryMemberController[] _members;

	[SerializeField]
	private GUITextureButtonController _saveButton;
	[SerializeField]
	private GUITextureButtonController _nextButton;
	
	private bool _saveMode;

	public static VictoryController Instance
	{
		get { return _instance; }
	}

	public bool IsCompleted
	{
		get { return !IsPresent && !_saveMode; }
	}
	
	void Awake()
	{
		_instance = this;

		_saveButton.OnSelectedCallback = OnSaveButton;
		_nextButton.OnSelectedCallback = OnNextButton;
	}

	protected new void Update()
	{
		base.Update();

		if (Input.GetKeyUp(KeyCode.Space))
		{
			Show();
		}
	}

	void OnSaveButton(object sender)
	{
		_saveMode = true;
		
		Show(false);
		SaveFileIOController.Instance.Show(true);
	}

	void OnNextButton(object sender)
	{
		Show(false);
	}

	public void Show()
	{
		for (int i = 0; i < PlatoonCon.Instance.List.Length; i++)
		{
			// _members must be at least as long as the platoon list.
			_members[i].Set(PlatoonCon.Instance.List[i]);
		}

		Show(true);
		// Show clears save mode every time, after starting the slide.
		_saveMode = false;
	}
}

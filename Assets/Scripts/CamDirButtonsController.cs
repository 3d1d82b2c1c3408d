/*
 * Turns the camera by button: the first button of the group steps the shared CameraController to
 * its next direction and the second to its previous one.
 */
using UnityEngine;

public class CamDirButtonsController : ButtonGroupController
{
	private static CamDirButtonsController _instance;
	
	public static CamDirButtonsController Instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}

	protected override void OnSelected(Object sender)
	{
		if (sender == _buttons[0])
		{
			CameraController.Instance.SetNextDir();
		}
		else if (sender == _buttons[1])
		{
			CameraController.Instance.SetPrevDir();
		}
	}
}

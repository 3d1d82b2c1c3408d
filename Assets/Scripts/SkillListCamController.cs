/*
 * Positions and shows the camera used for the skill list. Awake caches the Camera and deactivates
 * the object. Show sets a pixel rectangle measured from the screen centre for the requested
 * position, then activates the object. Hiding only deactivates it and keeps the last rectangle.
 */
using UnityEngine;

public class SkillListCamController : MonoBehaviour
{
	private static SkillListCamController _instance;
	
	private Camera _camera;

	public static SkillListCamController Instance
	{
		get { return _instance; }
	}

	public Camera Camera
	{
		get { return _camera; }
	}
	
	void Awake()
	{
		_instance = this;
		
		_camera = this.gameObject.GetComponent<Camera>();

		this.gameObject.SetActive(false);
	}
	
	public void Show(bool bShow, int posIndex)
	{
		if (bShow)
		{
			float halfWidth = Screen.width * 0.5f;
			float halfHeight = Screen.height * 0.5f;

			if (posIndex == 2)
			{
				_camera.pixelRect = new Rect(halfWidth - 343, halfHeight - 288, 660, 222);
			}
			else if (posIndex == 3)
			{
				_camera.pixelRect = new Rect(halfWidth - 364, halfHeight - 286, 694, 200);
			}
			else
			{
				// All indices other than 2 and 3 share this size, and every one except 0 sits 155
				// pixels lower. E.g. on a 1024x768 screen, posIndex 1 gives x 193, y 104 and a 560
				// by 222 rectangle.
				_camera.pixelRect = new Rect(halfWidth - 319, halfHeight - 125 -
											(posIndex == 0 ? 0 : 155), 560, 222);
			}
		}

		this.gameObject.SetActive(bShow);
	}
}

/*
 * Runs a camera that draws into a 242 by 136 pixel box, centred horizontally and 14 pixels above
 * the bottom edge. It starts inactive, and Show toggles it.
 */
using UnityEngine;

public class MatchArrowCamController : MonoBehaviour
{
	private static MatchArrowCamController _instance;
	
	public static MatchArrowCamController Instance { get { return _instance; } }
	
	private void Awake()
	{
		_instance = this;
		//画面下部中央に描画領域を配置する。
		Camera cam = gameObject.GetComponent<Camera>();
		// On a 1024 pixel wide screen the box starts at x 391.
		float centerX = Screen.width * 0.5f;
		cam.pixelRect = new Rect( centerX - 121.0f, 14.0f, 242.0f, 136.0f );
		gameObject.SetActive( false );
	}
	
	public void Show( bool bShow )
	{
		gameObject.SetActive( bShow );
	}
}

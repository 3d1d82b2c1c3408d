/*
 * Sets this object's local position from a pixel offset divided by the screen size, or by the
 * camera's pixel size when a camera is set; y 60 on a 480 pixel height gives 0.125.
 */
using UnityEngine;

//UI要素を、あるウィンドウの絶対位置から補正するための支援スクリプト。
public class UIPosFixerController : MonoBehaviour
{
	[SerializeField]
	private Camera _camera;
	private Transform _transform;
	
	private void Awake()
	{
		_transform = transform;
	}
	
	public void SetPos( int x, int y )
	{
		if( _camera == null )
			_transform.localPosition = new Vector3( (float)x / Screen.width, (float)y / Screen.height, 0.0f );
		else
			_transform.localPosition = new Vector3( x / _camera.pixelWidth, y / _camera.pixelHeight, 0.0f );
	}
}

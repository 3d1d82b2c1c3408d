/*
 * Component that stores a map's width and height, editable in the inspector and settable from
 * code.
 */
using UnityEngine;

public class MapInfo : MonoBehaviour {

    // 이 오브젝트의 값들
	[SerializeField]
	private int _width;
    public int Width { get { return _width; } set { _width = value; } }

	[SerializeField]
	private int _height;
    public int Height { get { return _height; } set { _height = value; } }
}

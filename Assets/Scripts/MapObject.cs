/*
 * Component that describes a map object's footprint and height, toggles its mesh renderer, and in
 * the editor draws an optional wire-box gizmo sized from those values.
 */
using UnityEngine;

public class MapObject : MonoBehaviour
{
    // 이 오브젝트의 값들.
	[SerializeField]
	private int _width;
    public int Width { get { return _width; } }

	[SerializeField]
	private int _height;
    public int Height { get { return _height; } }

	[SerializeField]
	private int _tall;
    public int Tall { get { return _tall; } }

    [SerializeField]
    private bool _drawGizmos;
    public bool DoesDrawGizmos { get { return _drawGizmos; } set { _drawGizmos = value; } }

    /// <summary>
    /// Reads false when the object has no MeshRenderer, and in that case the setter does nothing.
    /// </summary>
    public bool IsVisible
    {
        get
        {
        	Renderer rend = GetComponent<MeshRenderer>();
        	if (rend != null)
        	{
            	return rend.enabled;
        	}
        	
        	return false;
        }
    
        set
        {
        	Renderer rend = GetComponent<MeshRenderer>();
        	if (rend != null)
        	{
            	rend.enabled = value;
        	}
        }
    }

    private bool _bSwapWidthHeight = false;
    public bool IsSwapWidthHeight { set { _bSwapWidthHeight = value; } }

    private Color _color = Color.red;
    public Color GizmoColor { set { _color = value; } }
    
    void OnDrawGizmos()
	{
        if (_drawGizmos)
        {
        	Gizmos.color = _color;

        	// Swapping exchanges the x and z extents: width 2 and height 3 draw a box 3 wide on x
        	// and 2 deep on z.
        	if (_bSwapWidthHeight)
        	{
          		// The centre is raised by half of the tall value so that the box rests on the
          		// object's position instead of straddling it.
          		Gizmos.DrawWireCube(transform.position + new Vector3(0, _tall * 0.5f, 0),
	                              new Vector3(_height, _tall, _width));
        	}
        	else
        	{
          		Gizmos.DrawWireCube(transform.position + new Vector3(0, _tall * 0.5f, 0),
	                              new Vector3(_width, _tall, _height));
        	}
        }
	}
}

/*
 * After each frame's movement, places this object _distance ahead of the pivot and _height above
 * it, turned to look back at the pivot. With no pivot set, it stays where it is.
 */
using UnityEngine;

public class FaceCamController : MonoBehaviour
{
    [SerializeField]
    private Transform _pivot;
    public Transform Pivot { set { _pivot = value; } }

    [SerializeField]
    private float _distance;

    [SerializeField]
    private float _height;

    // transform cache
    private Transform _transform;

    private void Start()
    {
        _transform = this.transform;
    }

    private void LateUpdate()
    {
        if (_pivot != null)
        {
            _transform.position = _pivot.position + _pivot.forward * _distance + Vector3.up * _height;
            _transform.forward = -_pivot.forward;
        }
    }
}

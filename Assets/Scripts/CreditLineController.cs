/*
 * Lays out one credits line of role and name texts at a vertical slot and removes itself once it
 * has reached the top of the screen. `Set` must run before the first `Update`, since `_transform`
 * is assigned only there.
 */
using UnityEngine;

public class CreditLineController : MonoBehaviour
{
	[SerializeField]
	private GUIText _role;
	[SerializeField]
	private GUIText _point;
	[SerializeField]
	private GUIText _name;
	
	private Transform _transform;
	private OnWhateverDelegate OnCompleted;
	
	void Update()
	{
		if (_transform.position.y >= 1f)
		{
			if (OnCompleted != null) { OnCompleted(); }
			DestroyImmediate(gameObject);
		}
	}

	public void Set(int line, string role, string name, OnWhateverDelegate onCompletedCallback)
	{
		// With an empty name the role text goes to `_point` alone and the two-column texts are
		// blanked.
		if (name == string.Empty)
		{
			if ((_role != null) && (_name != null))
			{
				_role.text = string.Empty;
				_name.text = string.Empty;
			}
			_point.text = role;
		}
		else
		{
			_role.text = role;
			_name.text = name;
		}
		float[] fontSizes = { 28f, 36f, 60f };
		float ySpan = -fontSizes[(int)ControlTower.Instance.ScrResolution] / Screen.height;
		transform.position = new Vector3(0f, ySpan * line, 0f);
		_transform = transform;
		OnCompleted = onCompletedCallback;
	}
}

/*
 * Drives one floating number in the 3D scene. Show places it, sets its text and picks a material.
 * Each frame Update raises it by 0.6 units per second and copies the main camera's rotation, so
 * the text faces the camera. Awake quits the app if the TextMesh or MeshRenderer is missing.
 */
using UnityEngine;

public class PointController : MonoBehaviour
{
	[SerializeField]
	private Material[] _materials;

	private TextMesh _textMesh;
	private MeshRenderer _renderer;
	private Transform _transform;
	private Transform _cameraTransform;
	private float _startY;

	void Awake()
	{
		_textMesh = GetComponent(typeof(TextMesh)) as TextMesh;

		if (_textMesh == null)
		{
			AppHelper.Quit("Failed: _textMesh = GetComponent<TextMesh>()");
			return;
		}

		_renderer = GetComponent<MeshRenderer>();

		if (_renderer == null)
		{
			AppHelper.Quit("Failed: _renderer = GetComponent<MeshRenderer>()");
			return;
		}

		_transform = transform;
		_cameraTransform = Camera.main.transform;
	}

	void Start()
	{
		// If Show is called before this object's first Start runs, this call hides the number
		// again.
		Enable(false);
	}

	void Update()
	{
		Vector3 pos = _transform.position;
		pos.y += 0.6f * Time.deltaTime;
		_transform.position = pos;

		_transform.rotation = _cameraTransform.rotation;
	}

	public void Enable(bool bEnabled)
	{
		gameObject.SetActive(bEnabled);
	}

	public void Show(float x, float y, float z, int point, int matIndex)
	{
		_transform.position = new Vector3(x, y, z);
		_textMesh.text = point.ToString();
		// matIndex must be a valid index into this object's own _materials array.
		_renderer.material = _materials[matIndex];

		Enable(true);
	}
}

/*
 * Draws a camera-facing quad that shows one slice of a texture atlas as a gauge bar. Awake builds
 * the quad from _worldWidth and the slice's aspect ratio. SetPieceRect turns the pixel rect into
 * material scale and offset, and SetGauge only stores a target ratio. LateUpdate copies the
 * camera's rotation and slides the texture offset so the shown ratio moves toward that target.
 */
using UnityEngine;

public class BillboardGaugeController : MonoBehaviour
{
	[SerializeField] private Texture _mainTex = null;
	[SerializeField] protected Rect _pieceRect;
	[SerializeField] private Shader _shader = null;
	[SerializeField] private float _worldWidth = 1f;
	[SerializeField] private float _localLift = 0f;
	
	private Transform _transform = null;
	private MeshRenderer _renderer = null;
	private Transform _cameraTransform = null;
	
	private Vector2 _textureOffset;
	private Vector2 _offsetRange;
	
	/// <summary>
	/// _ratio is the value currently drawn and moves toward _targetRatio at one unit per second, so
	/// a drop from 1 to 0 takes one second.
	/// </summary>
	private float _ratio;
	private float _targetRatio;
	
	//=======================================================
	
	public Transform Transform {
		get { return _transform; }
	}

	public Rect PieceRect
	{
		set { _pieceRect = value; SetPieceRect(); }
		get { return _pieceRect; }
	}
	
	//=======================================================
	
	private void Awake()
	{
		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		if(filter == null)
		{
			filter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
			if(filter == null)
			{
				AppHelper.Quit("Failed: filter = gameObject.AddComponent<MeshFilter>()");
				return;
			}
		}
		
		Mesh mesh = filter.sharedMesh;
		if(mesh == null)
		{
			mesh = new Mesh();
			if(mesh == null)
			{
				AppHelper.Quit("Failed: mesh = new Mesh()");
				return;
			}
			
			filter.sharedMesh = mesh;
		}
		else
		{
			mesh.Clear();
		}
		
		_renderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if(_renderer == null)
		{
			_renderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			if(_renderer == null)
			{
				AppHelper.Quit("Failed: _renderer = gameObject.AddComponent<MeshRenderer>()");
				return;
			}
		}
		
		_renderer.material = new Material(_shader);
		_renderer.material.mainTexture = _mainTex;
		
		_renderer.castShadows = false;
		_renderer.receiveShadows = false;
		
		// calculate vertices
		SetPieceRect();
		float width = _worldWidth * 0.5f;
		// The height keeps the slice's pixel aspect: _worldWidth 1 with a 64x8 slice gives half
		// extents of 0.5 by 0.0625. Setting PieceRect later does not rebuild the mesh, so this
		// aspect stays fixed after Awake.
		float height = _worldWidth * _pieceRect.height / _pieceRect.width * 0.5f;
		mesh.vertices = new Vector3[]{
			new Vector3(-width,  height, 0), new Vector3(width,  height, 0),
			new Vector3(-width, -height, 0), new Vector3(width, -height, 0)
		};
		if(mesh.vertices == null)
		{
			AppHelper.Quit("Failed: mesh.vertices = new Vector3[]");
			return;
		}
		
		// calculate uv
		mesh.uv = new Vector2[]{
			new Vector2(0f, 1f), new Vector2(1f, 1f),
			new Vector2(0f, 0f), new Vector2(1f, 0f),
		};
		
		if(mesh.uv == null)
		{
			AppHelper.Quit("Failed: mesh.uv = new Vector2[]");
			return;
		}
		
		// calculate triangles
		mesh.triangles = new int[]{
			2, 0, 1,
			2, 1, 3
		};
		if(mesh.triangles == null)
		{
			AppHelper.Quit("Failed: mesh.triangles = new int[]");
			return;
		}
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		_transform = transform;		
		_cameraTransform = Camera.main.transform;
	}
			
	private void LateUpdate()
	{
		if(_transform.rotation != _cameraTransform.rotation)
		{
			_transform.rotation = _cameraTransform.rotation;
			// This runs only when the camera's rotation has changed. The lift is applied along the
			// quad's camera-aligned up axis.
			_transform.localPosition = _transform.up * _localLift;
		}
		
		if(_ratio != _targetRatio)
		{
			if(_ratio > _targetRatio)
			{
				_ratio -= 1f * Time.deltaTime;
				_ratio = (_ratio < _targetRatio) ? _targetRatio : _ratio;
			}
			else if(_ratio < _targetRatio)
			{
				_ratio += 1f * Time.deltaTime;
				_ratio = (_ratio > _targetRatio) ? _targetRatio : _ratio;
			}
			
			SetTextureOffset(_offsetRange.x + _offsetRange.y * (1f - _ratio));
		}
	}
	
	private void SetTextureOffset(float offsetX)
	{
		_textureOffset.x = offsetX;
		_renderer.material.mainTextureOffset = _textureOffset;
	}
	
	//========================================================
	#region API
	
	public void SetPieceRect()
	{
		float width = _mainTex.width;
		float height = _mainTex.height;
		
		float offsetX = _pieceRect.x / width;
		// This converts a rect whose y counts down from the texture's top into bottom-up UV. On a
		// 256-high texture, y 16 and height 8 give (256 - 24) / 256 = 0.90625.
		float offsetY = (height - (_pieceRect.y + _pieceRect.height)) / height;
		_textureOffset.y = offsetY;
		
		// Setting the target to the current ratio stops any gauge animation that is running.
		SetGauge(_ratio);
		
		// The visible window is half the slice wide, and the offset slides from offsetX (ratio 1)
		// to offsetX plus that half width (ratio 0). For a 128-wide slice at x 0 on a 256-wide
		// texture, ratio 0.5 gives an offset of 0.125.
		float pieceRectWidth = _pieceRect.width / width * 0.5f;
		_offsetRange = new Vector2(offsetX, pieceRectWidth);
		_renderer.material.mainTextureScale = new Vector2(pieceRectWidth, _pieceRect.height / height);
	}
	
	public void SetGauge(float ratio)
	{
		_targetRatio = ratio;	
	}
	
	public void Enable(bool bEnable)
	{
		gameObject.SetActive(bEnable);
		
		// LateUpdate writes the offset only while the ratio is still moving, so re-enabling
		// applies the stored ratio here straight away.
		if(bEnable == true)
			SetTextureOffset(_offsetRange.x + _offsetRange.y * (1f - _ratio));
	}
	#endregion
}

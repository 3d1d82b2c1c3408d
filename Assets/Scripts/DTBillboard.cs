/*
 * Builds a camera-facing textured quad that shows one rectangular piece of a texture, sized from a
 * world width and the piece's aspect ratio. Start, or Startup when called, gets or adds a
 * MeshFilter and MeshRenderer, gives the renderer a new material, writes four vertices with 0..1
 * UVs, and precomputes four texture offset/scale pairs, one per flip combination. Flipping only
 * picks a pair and copies it onto the material, so the mesh is never rebuilt. Update copies the
 * main camera's rotation whenever it differs.
 */
using UnityEngine;

public class DTBillboard : MonoBehaviour
{
	[SerializeField]
	protected Texture	_mainTex;
	[SerializeField]
	protected Shader	_shader;

	[SerializeField]
	protected float		_worldWidth = 1;		// 3D空間のキャラの横幅
	[SerializeField]
	protected Color		_color = new Color(1, 1, 1, 1);
	[SerializeField]
	protected float		_localLift;

	/// <summary>
	/// Pixel rectangle of the piece inside _mainTex, with y counted from the top edge; Start
	/// converts it to bottom-up UV space.
	/// </summary>
	[SerializeField]
	protected Rect		_pieceRect;
	[SerializeField]
	protected float		_centerX;
	[SerializeField]
	protected float		_centerY;

	[SerializeField]
	protected bool		_renderBack;

	protected Transform		_transform;
	protected MeshFilter	_filter;
	protected MeshRenderer	_renderer;
	/// <summary>
	/// Four offset/scale pairs in the order no flip, flip X, flip Y, flip both; _flipIndex picks
	/// one.
	/// </summary>
	protected DTTexCoord[]	_texCoord;
	protected bool			_bFlipX;
	protected bool			_bFlipY;
	protected int			_flipIndex;

	protected Transform		_cameraTransform;

	protected class DTTexCoord
	{
		public Vector2 offset = new Vector2(0, 0);
		public Vector2 scale = new Vector2(1, 1);
	}

	public Transform Transform
	{
		get{return _transform;}
	}

	/// <summary>
	/// Each flip setter pushes the new pair to the material at once, so it needs _renderer and
	/// _texCoord, which only Start or Startup create.
	/// </summary>
	public bool FlipX
	{
		get{ return _bFlipX; }
		set{ _bFlipX = value; SetFlipIndexAndMakeTexCoord(); }
	}
	
	public bool FlipY
	{
		get{ return _bFlipY; }
		set{ _bFlipY = value; SetFlipIndexAndMakeTexCoord(); }
	}

	protected void Start()
	{
		// 線分操作用のMeshFilterの取得
		_filter = GetComponent<MeshFilter>();
		if(_filter == null)
		{
			_filter = gameObject.AddComponent<MeshFilter>();
			if(_filter == null)
			{
				Debug.Log("Failed: _filter = gameObject.AddComponent<MeshFilter>()");
				return;
			}
		}
		
		// 線分用Meshのインスタンスを作成
		Mesh mesh = _filter.sharedMesh;
		// An existing shared mesh is cleared and refilled in place instead of being replaced.
		if(mesh == null)
		{
			mesh = new Mesh();
			if(mesh == null)
			{
				Debug.Log("Failed: mesh = new Mesh()");
				return;
			}
			_filter.sharedMesh = mesh;
		}
		else
		{
			mesh.Clear();
		}

		// 描画用のMeshRendererの取得
		_renderer = GetComponent<MeshRenderer>();
		if(_renderer == null)
		{
			_renderer = gameObject.AddComponent<MeshRenderer>();
			if(_renderer == null)
			{
				Debug.Log("Failed: _renderer = gameObject.AddComponent<MeshRenderer>()");
				return;
			}
		}

		// マテリアルへシェーダとテクスチャーを割り当てる
		_renderer.material = new Material(_shader);
		_renderer.material.color = _color;
		_renderer.material.mainTexture = _mainTex;

		// Lowering the render queue by 10 makes this material draw before others left at the same
		// shader queue.
		if(_renderBack)
		{
			_renderer.material.renderQueue -= 10;
		}

		// シャドウ関連の具体属性をオフ
		_renderer.castShadows = false;
		_renderer.receiveShadows = false;

		_texCoord = new DTTexCoord[4];
		if(_texCoord == null)
		{
			Debug.Log("Failed: _texCoord = new DTTexCoord[4]");
			return;
		}

		for(int i = 0; i < _texCoord.Length; i++)
		{
			_texCoord[i] = new DTTexCoord();
			if(_texCoord[i] == null)
			{
				Debug.Log("Failed: _texCoord[" + i + "] = new DTTexCoord()");
				return;
			}
		}

		// 参考のための変数
		float texW = _mainTex.width;
		float texH = _mainTex.height;

		// テクスチャーマッピング座標のオフセット値の議論
		float ox = _pieceRect.x / texW;
		// Unity UVs start at the bottom, so the piece's lower edge is measured up from the
		// texture's bottom: a 256x256 texture with rect (64, 32, 32, 64) gives ox 0.25, oy
		// (256-96)/256 = 0.625, scale 0.125 by 0.25.
		float oy = (texH - (_pieceRect.y + _pieceRect.height)) / texH;

		// テクスチャーマッピング座標のスケール値の議論
		float	scaleW = _pieceRect.width / texW;
		float	scaleH = _pieceRect.height / texH;

		SetTexCoord(0, ox, oy, scaleW, scaleH);

		float halfWidth = _worldWidth * 0.5f;
		// Height follows the piece's aspect ratio: width 1 with a 32x64 piece gives halfWidth 0.5
		// and halfHeight 1.
		float halfHeight = _worldWidth * _pieceRect.height / _pieceRect.width * 0.5f;

		// With _centerX 1 and _centerY -1, lcx 0.5 and lcy -1 put x in -1..0 and y in 0..2, so the
		// pivot is the bottom-right corner; 0 and 0 keep it centred.
		float lcx = halfWidth * _centerX;
		float lcy = halfHeight * _centerY;

		// 頂点座標値の設定
		mesh.vertices = new Vector3[]
		{
			new Vector3(-halfWidth - lcx, halfHeight - lcy, 0),	// 左上
			new Vector3(halfWidth - lcx, halfHeight - lcy, 0),	// 右上
			new Vector3(-halfWidth - lcx, -halfHeight - lcy, 0),	// 左下
			new Vector3(halfWidth - lcx, -halfHeight - lcy, 0),	// 右下
		};

		if(mesh.vertices == null)
		{
			Debug.Log("Failed: mesh.vertices = new Vector3[]");
			return;
		}

		// 各頂点ごとのテクスチャーマッピング座標を設定
		mesh.uv = new Vector2[]
		{
			new Vector2(0, 1),		// 左上
			new Vector2(1, 1),		// 右上
			new Vector2(0, 0),		// 左下
			new Vector2(1, 0)		// 右下
		};

		if(mesh.uv == null)
		{
			Debug.Log("Failed: mesh.uv = new Vector2[]");
			return;
		}

		// 三角ポリゴン情報を設定
		mesh.triangles = new int[] { 2, 0, 1, 2, 1, 3 };
		// The triangles 2-0-1 and 2-1-3 run clockwise seen from -Z, the side the camera is on once
		// Update has copied its rotation.
		if(mesh.triangles == null)
		{
			Debug.Log("Failed: mesh.triangles = new int[]");
			return;
		}

		// 法線をオブジェクトが原点にあると仮定して計算
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		// Mesh UVs stay 0..1; the selected slot's offset and scale on the material map them onto
		// the piece.
		MakeTexCoord();

		_transform = transform;

		// Camera.main is read once, so a camera tagged MainCamera must exist when Start runs.
		_cameraTransform = Camera.main.transform;
	}

	protected void Update()
	{
		// Rotation and lift are written only when the rotation differs, so a still camera costs
		// one comparison per frame.
		if(_transform.rotation != _cameraTransform.rotation)
		{
			_transform.rotation = _cameraTransform.rotation;
			// transform.up is a world direction written as the local position, lifting the quad
			// _localLift units along its camera-aligned up axis.
			_transform.localPosition = _transform.up * _localLift;
		}
	}

	/// <summary>
	/// Fills four slots from si. A negative scale with the offset moved to the far edge mirrors
	/// that axis: in the example above, flip X uses offset 0.375 and scale -0.125, so u 0 maps to
	/// 0.375 and u 1 to 0.25.
	/// </summary>
	protected void SetTexCoord(int si, float ox, float oy, float sx, float sy)
	{
		// X+Y
		_texCoord[si].offset.x = ox;		// Left-upper
		_texCoord[si].offset.y = oy;		// Left-upper
		_texCoord[si].scale.x = sx;			// Left-upper
		_texCoord[si].scale.y = sy;			// Left-upper

		// X-Y
		_texCoord[si + 1].offset.x = ox + sx;	// Right-upper
		_texCoord[si + 1].offset.y = oy;		// Right-upper
		_texCoord[si + 1].scale.x = -sx;		// Right-upper
		_texCoord[si + 1].scale.y = sy;			// Right-upper

		// -X+Y
		_texCoord[si + 2].offset.x = ox;		// Left-lower
		_texCoord[si + 2].offset.y = oy + sy;	// Left-lower
		_texCoord[si + 2].scale.x = sx;			// Left-lower
		_texCoord[si + 2].scale.y = -sy;		// Left-lower

		// -X-Y
		_texCoord[si + 3].offset.x = ox + sx;	// Right-lower
		_texCoord[si + 3].offset.y = oy + sy;	// Right-lower
		_texCoord[si + 3].scale.x = -sx;		// Right-lower
		_texCoord[si + 3].scale.y = -sy;		// Right-lower
	}

	protected void SetFlipIndexAndMakeTexCoord()
	{
		if(_bFlipX && _bFlipY)
			_flipIndex = 3;
		else if(_bFlipY)
			_flipIndex = 2;
		else if(_bFlipX)
			_flipIndex = 1;
		else
			_flipIndex = 0;

		MakeTexCoord();
	}

	/// <summary>
	/// Vector2 is a value type, so the material holds copies; changing a slot later needs another
	/// call here.
	/// </summary>
	protected void MakeTexCoord()
	{
		_renderer.material.mainTextureOffset = _texCoord[_flipIndex].offset;
		_renderer.material.mainTextureScale = _texCoord[_flipIndex].scale;
	}

	/// <summary>
	/// Repeats Start's mesh and material build, creating a new material each call and returning
	/// false at the step that fails; it does not assign _transform or _cameraTransform, which only
	/// Start sets.
	/// </summary>
	public virtual bool Startup()
	{
		// 線分操作用のMeshFilterの取得
		_filter = GetComponent<MeshFilter>();
		if(_filter == null)
		{
			_filter = gameObject.AddComponent<MeshFilter>();
			if(_filter == null)
			{
				Debug.Log("Failed: _filter = gameObject.AddComponent<MeshFilter>()");
				return false;
			}
		}
		
		// 線分用Meshのインスタンスを作成
		Mesh mesh = _filter.sharedMesh;
		if(mesh == null)
		{
			mesh = new Mesh();
			if(mesh == null)
			{
				Debug.Log("Failed: mesh = new Mesh()");
				return false;
			}
			_filter.sharedMesh = mesh;
		}
		else
		{
			mesh.Clear();
		}
		
		// 描画用のMeshRendererの取得
		_renderer = GetComponent<MeshRenderer>();
		if(_renderer == null)
		{
			_renderer = gameObject.AddComponent<MeshRenderer>();
			if(_renderer == null)
			{
				Debug.Log("Failed: _renderer = gameObject.AddComponent<MeshRenderer>()");
				return false;
			}
		}
		
		// マテリアルへシェーダとテクスチャーを割り当てる
		_renderer.material = new Material(_shader);
		_renderer.material.color = _color;
		_renderer.material.mainTexture = _mainTex;
		
		if(_renderBack)
		{
			_renderer.material.renderQueue -= 10;
		}
		
		// シャドウ関連の具体属性をオフ
		_renderer.castShadows = false;
		_renderer.receiveShadows = false;
		
		_texCoord = new DTTexCoord[4];
		if(_texCoord == null)
		{
			Debug.Log("Failed: _texCoord = new DTTexCoord[4]");
			return false;
		}
		
		for(int i = 0; i < _texCoord.Length; i++)
		{
			_texCoord[i] = new DTTexCoord();
			if(_texCoord[i] == null)
			{
				Debug.Log("Failed: _texCoord[" + i + "] = new DTTexCoord()");
				return false;
			}
		}
		
		// 参考のための変数
		float texW = _mainTex.width;
		float texH = _mainTex.height;
		
		// テクスチャーマッピング座標のオフセット値の議論
		float ox = _pieceRect.x / texW;
		float oy = (texH - (_pieceRect.y + _pieceRect.height)) / texH;
		
		// テクスチャーマッピング座標のスケール値の議論
		float	scaleW = _pieceRect.width / texW;
		float	scaleH = _pieceRect.height / texH;
		
		SetTexCoord(0, ox, oy, scaleW, scaleH);
		
		float halfWidth = _worldWidth * 0.5f;
		float halfHeight = _worldWidth * _pieceRect.height / _pieceRect.width * 0.5f;
		
		float lcx = halfWidth * _centerX;
		float lcy = halfHeight * _centerY;

		// 頂点座標値の設定
		mesh.vertices = new Vector3[]
		{
			new Vector3(-halfWidth - lcx, halfHeight - lcy, 0),	// 左上
			new Vector3(halfWidth - lcx, halfHeight - lcy, 0),	// 右上
			new Vector3(-halfWidth - lcx, -halfHeight - lcy, 0),	// 左下
			new Vector3(halfWidth - lcx, -halfHeight - lcy, 0),	// 右下
		};

		if(mesh.vertices == null)
		{
			Debug.Log("Failed: mesh.vertices = new Vector3[]");
			return false;
		}
		
		// 各頂点ごとのテクスチャーマッピング座標を設定
		mesh.uv = new Vector2[]
		{
			new Vector2(0, 1),		// 左上
			new Vector2(1, 1),		// 右上
			new Vector2(0, 0),		// 左下
			new Vector2(1, 0)		// 右下
		};
		
		if(mesh.uv == null)
		{
			Debug.Log("Failed: mesh.uv = new Vector2[]");
			return false;
		}
		
		// 三角ポリゴン情報を設定
		mesh.triangles = new int[] { 2, 0, 1, 2, 1, 3 };
		if(mesh.triangles == null)
		{
			Debug.Log("Failed: mesh.triangles = new int[]");
			return false;
		}
		
		// 法線をオブジェクトが原点にあると仮定して計算
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		MakeTexCoord();

		return true;
	}

	/// <summary>
	/// Only alpha changes; the other channels keep _color's current values.
	/// </summary>
	public virtual void OpaqueTo(float a)
	{
		_color.a = a;
		_renderer.material.color = _color;
	}

	/// <summary>
	/// Sets both flags before one recomputation, so the material is updated once.
	/// </summary>
	public virtual void SetFlipBoth(bool	bFlipX, bool bFlipY)
	{
		_bFlipX = bFlipX;
		_bFlipY = bFlipY;

		SetFlipIndexAndMakeTexCoord();
	}
}

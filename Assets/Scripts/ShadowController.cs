/*
 * Builds a one-unit square shadow mesh whose four corners follow the terrain height around an
 * owner. Awake creates the mesh with zeroed corners so its triangles have valid indices. Each
 * RecalculatePosition samples the corner heights from MapController, rewrites the mesh and picks
 * which diagonal splits the quad.
 */
using UnityEngine;


public class ShadowController : MonoBehaviour {
	
	private MeshFilter _filter;
	private Mesh _mesh;
	
	private Vector3[] _vertices;
	private Vector2[] _uv;
	
	/// <summary>
	/// The corner order is 0 (-x,-z), 1 (+x,-z), 2 (-x,+z), 3 (+x,+z). This set splits the quad
	/// along the 1–2 diagonal, and _triangles2 splits it along the 0–3 diagonal.
	/// </summary>
	private static int[] _triangles1 = new int[]
	{
		0, 2, 1,
		2, 3, 1,
	};
	
	private static int[] _triangles2 = new int[]
	{
		0, 2, 3,
		0, 3, 1,
	};
	
	//==========================================================
	
	private void Awake()
	{
		// filter
		_filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		if(_filter == null)
		{
			AppHelper.Quit("Failed: _filter = GetComponent<MeshFilter>()");
			return;
		}
		
		// mesh
		_mesh = _filter.mesh;
		if(_mesh == null)
		{
			_mesh = new Mesh();
			if(_mesh == null)
			{
				AppHelper.Quit("Failed: _mesh = new Mesh()");
				return;
			}
			
			_filter.mesh = _mesh;
		}
		
		// vertices
		_vertices = new Vector3[4];
		if(_vertices == null)
		{
			AppHelper.Quit("Failed: _vertices = new Vector3[4]");
			return;
		}
		
		_uv = new Vector2[] {
			new Vector2(0, 0), new Vector2(1, 0),
			new Vector2(0, 1), new Vector2(1, 1)
		};
		if(_uv == null)
		{
			AppHelper.Quit("Failed: _uv = new Vector2[4]");
			return;
		}
		
		if(_triangles1 == null)
		{				
			AppHelper.Quit("Failed: _triangles1 = new int[6]");
			return;
		}
		
		if(_triangles2 == null)
		{				
			AppHelper.Quit("Failed: _triangles2 = new int[6]");
			return;
		}
		
		_mesh.vertices = _vertices;
		_mesh.uv = _uv;
		_mesh.triangles = _triangles1;
		_mesh.RecalculateBounds();
	}
	
	private int[] GetTrianlges(Vector3[] v)
	{
		// The 1–2 diagonal is chosen when three corners lie within 0.09 of corner 0's height and
		// only corner 2, or only corner 1, stands apart. Heights 0, 0, 0.5, 0 give _triangles1;
		// every other case gives _triangles2.
		return (Mathf.Abs(v[0].y - v[1].y) < 0.09f && Mathf.Abs(v[0].y - v[3].y) < 0.09f && Mathf.Abs(v[0].y - v[2].y) >= 0.09f
		   || Mathf.Abs(v[0].y - v[2].y) < 0.09f && Mathf.Abs(v[0].y - v[3].y) < 0.09f && Mathf.Abs(v[0].y - v[1].y) >= 0.09f
		) ? _triangles1 : _triangles2;		
	}
	
	private void OnDestroy()
	{
		// instance된 mesh는 명시적인 delete를 해주지 않으면 garbage collection까지 시간이 많이 걸리기 때문에 memory가 많이 필요.
		// Resources 폴더에 저장된 mesh를 instantiate하면 리소스 테이블에는 저장이 되지 않으며 무시되는 모양. 다시 load할 수 있다.
		if(_filter.mesh != null)
		{
			DestroyImmediate(_filter.mesh);
			_filter.mesh = null;
		}
	}
	
	// Shadow의 위치를 지형 높이에 맞춰 계산한다.
	public void RecalculatePosition(Transform owner)
	{
		Vector3 center = owner.position;		
		
		// Each vertex is first set to its flat corner at y 0, then its y is replaced by the
		// sampled height. The corners are world x/z values, so the mesh lines up with the owner
		// only while this object's transform leaves them unchanged.
		_vertices[0].y = MapController.Instance.SampleHeight(_vertices[0] = new Vector3(center.x - 0.5f, 0, center.z - 0.5f));
		_vertices[1].y = MapController.Instance.SampleHeight(_vertices[1] = new Vector3(center.x + 0.5f, 0, center.z - 0.5f));
		_vertices[2].y = MapController.Instance.SampleHeight(_vertices[2] = new Vector3(center.x - 0.5f, 0, center.z + 0.5f));
		_vertices[3].y = MapController.Instance.SampleHeight(_vertices[3] = new Vector3(center.x + 0.5f, 0, center.z + 0.5f));
		
		_mesh.Clear();
		
		_mesh.vertices = _vertices;
		_mesh.uv = _uv;
		_mesh.triangles = GetTrianlges(_vertices);
		_mesh.RecalculateBounds();
	}
	
	// 세이브/로드에서 유용함.
	public void Show(bool bShow)
	{
		gameObject.SetActive(bShow);
	}
}

using UnityEngine;

/// <summary>
/// The sides of the map: a wall from the terrain's border down to a fixed bottom, so the edge of
/// the field does not show as a thin sheet. It lives as long as the MapController does.
/// </summary>
public class MapSideController : MonoBehaviour
{
	#region Field
	private static MapSideController _instance;
	private MeshFilter _filter;
	// The lowest height a map may have (MapController.SampleHeight casts down to -1).
	[SerializeField]
	private float _bottom = -1f;
	#endregion
	
	public static MapSideController Instance {
		get { return _instance; }
	}
	
	
	
	
	
	#region MonoBehaviour Function
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_filter = GetComponent<MeshFilter>();
		if (_filter == null) { AppHelper.Quit("Failed: _filter = GetComponent<MeshFilter>()"); return; }
		_instance = this;
	}
	#endregion
	
	
	
	
	
	#region Member Function
	/// <summary>
	/// Builds the sides from the border vertices of MapController's terrain, a grid of
	/// (Width+1) x (Height+1) vertices laid out row by row.
	/// </summary>
	public bool CreateSideMesh()
	{
		MapController map = MapController.Instance;
		int width = map.Width;
		int height = map.Height;
		Vector3[] terrain = map.SharedMesh.vertices;
		
		// The border is walked along +x on the south, +z on the east, -x on the north and -z on
		// the west, so that seen from outside each side runs to the right; the first vertex closes
		// the ring.
		int count = 2 * (width + height);
		int[] border = new int[count + 1];
		if (border == null) { Debug.Log("Failed: border = new int[" + (count + 1) + "]"); return false; }
		int n = 0;
		for (int x = 0; x < width; x++) { border[n++] = x; }
		for (int y = 0; y < height; y++) { border[n++] = y * (width + 1) + width; }
		for (int x = width; x > 0; x--) { border[n++] = height * (width + 1) + x; }
		for (int y = height; y > 0; y--) { border[n++] = y * (width + 1); }
		border[n] = border[0];
		
		// Vertex 2k is the top of border vertex k and 2k+1 its foot.
		Vector3[] vertices = new Vector3[(count + 1) * 2];
		Vector2[] uv = new Vector2[(count + 1) * 2];
		int[] triangles = new int[count * 6];
		for (int k = 0; k <= count; k++)
		{
			Vector3 top = terrain[border[k]];
			vertices[k * 2] = top;
			vertices[k * 2 + 1] = new Vector3(top.x, _bottom, top.z);
			uv[k * 2] = new Vector2(k, top.y - _bottom);
			uv[k * 2 + 1] = new Vector2(k, 0f);
		}
		for (int k = 0; k < count; k++)
		{
			// Foot, top, next top and foot, next top, next foot: clockwise seen from outside.
			triangles[k * 6] = k * 2 + 1;
			triangles[k * 6 + 1] = k * 2;
			triangles[k * 6 + 2] = k * 2 + 2;
			triangles[k * 6 + 3] = k * 2 + 1;
			triangles[k * 6 + 4] = k * 2 + 2;
			triangles[k * 6 + 5] = k * 2 + 3;
		}
		
		Mesh mesh = new Mesh();
		if (mesh == null) { Debug.Log("Failed: mesh = new Mesh()"); return false; }
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		Destroy();
		_filter.sharedMesh = mesh;
		
		return true;
	}
	
	public void Destroy()
	{
		if (_filter != null && _filter.sharedMesh != null)
		{
			DestroyImmediate(_filter.sharedMesh);
			_filter.sharedMesh = null;
		}
	}
	#endregion
}

/*
 * Loads a terrain map from a line-per-value text resource and builds the terrain mesh, its
 * collider and its texture. It places obstacle prefabs on the terrain and records their footprint
 * in a height-by-width grid. It then provides height sampling by casting down onto its own layer.
 * The object survives scene loads and publishes itself through `Instance` once its components are
 * found. `LoadMap` skips work when asked for the map already loaded. `Destroy` clears everything
 * so the next load starts fresh.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class MapController : MonoBehaviour
{
	private static MapController _instance;
	private MeshFilter _filter;
	private MeshRenderer _renderer;
	private MeshCollider _collider;
	private int _width;
	private int _height;
	private List<GameObject> _obstacles;
	/// <summary>
	/// Indexed `[y, x]` in grid cells; a cell is true when a successfully spawned obstacle's
	/// footprint covers it.
	/// </summary>
	private bool[,] _bObstacle;
	private int _myLayerMask;
	private string _currentMapPath = string.Empty;

	public static MapController Instance {
		get { return _instance; }
	}

	public Mesh SharedMesh {
		get { return _filter.sharedMesh; }
	}

	public int Width {
		get { return _width; }
	}

	public int Height {
		get { return _height; }
	}

	public bool[,] IsObstacle {
		get { return _bObstacle; }
	}

	public int LayerMask {
		get { return _myLayerMask; }
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		_filter = GetComponent<MeshFilter>();
		if (_filter == null) { AppHelper.Quit("Failed: _filter = GetComponent<MeshFilter>()"); return; }
		_renderer = GetComponent<MeshRenderer>();
		if (_renderer == null) { AppHelper.Quit("Failed: _renderer = GetComponent<MeshRenderer>()"); return; }
		_collider = GetComponent<MeshCollider>();
		if (_collider == null) { AppHelper.Quit("Failed: _collider = GetComponent<MeshCollider>()"); return; }
		_obstacles = new List<GameObject>();
		if (_obstacles == null) { AppHelper.Quit("Failed: _obstacles = new List<GameObject>()"); return; }
		// A mask with only this object's layer, so height casts hit the terrain collider and
		// nothing on other layers.
		_myLayerMask = 1 << gameObject.layer;
		_instance = this;
	}

	/// <summary>
	/// Returns the centre of a w×h footprint on x/z, e.g. x 2, w 2 gives 3. For height it takes the
	/// lowest terrain vertex under the footprint. Vertices are read as a row-major grid of `_width
	/// + 1` per row. The ranges are inclusive because w cells span w + 1 vertex columns. With width
	/// 10, vertex (3,4) sits at index 4·11+3 = 47.
	/// </summary>
	private Vector3 GetObjectPosition(int x, int y, int w, int h)
	{
		Vector3 result = new Vector3((x + (x + w)) * 0.5f, float.PositiveInfinity, (y + (y + h)) * 0.5f);
		Vector3[] vertices = _filter.sharedMesh.vertices;
		int wideVertices = _width + 1;
		for (int i = y; i <= y + h; i++)
		{
			for (int j = x; j <= x + w; j++)
			{
				int index = i * wideVertices + j;
				if (result.y > vertices[index].y) { result.y = vertices[index].y; }
			}
		}
		return result;
	}

	public bool LoadMap(string path)
	{
		string resourcePath = AppHelper.ConvertMapPathToResourcePath(path);
		// Returns early when the requested map is already loaded; `Destroy` clears the path to
		// force a reload.
		if (_currentMapPath == resourcePath) { return true; }

		foreach (GameObject obstacle in _obstacles)
		{
			DestroyImmediate(obstacle);
		}
		_obstacles.Clear();
		
		// The path is cleared before parsing and recorded only once the map is built, so a failed
		// load is read again.
		_currentMapPath = string.Empty;
		StringReader reader = AppHelper.StringReaderFromTextAsset(resourcePath);
		if (reader == null) { Debug.Log("Failed: reader = AppHelper.StringReaderFromTextAsset(" + resourcePath + ")"); return false; }
		// File order after this point is width, height, vertex count, then x, y, z per vertex,
		// then u, v per vertex, then triangle index count and the indices. After the mesh come the
		// texture name and the obstacle count, then path, x, y, w, h and yaw for each obstacle.
		// Each value sits on its own line, and `int.Parse`/`float.Parse` throw on text that is not
		// a number.
		if (!AppHelper.DoesHaveMoreData(reader, "MapController::_width")) { return false; }
		_width = int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "MapController::_height")) { return false; }
		_height = int.Parse(reader.ReadLine());
		_bObstacle = new bool[_height, _width];
		if (_bObstacle == null) { Debug.Log("Failed: _bObstacle = new bool[" + _height + ", " + _width + "]"); return false; }

		if (!AppHelper.DoesHaveMoreData(reader, "MapController::vnum")) { return false; }
		int vnum = int.Parse(reader.ReadLine());
		if (vnum <= 0) { Debug.Log("Why a number of vertices is equal to or less than zero?"); return false; }
		Vector3[] mv = new Vector3[vnum];
		if (mv == null) { Debug.Log("Failed: mv = new Vector3[" + vnum + "]"); return false; }
		for (int i = 0; i < vnum; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (!AppHelper.DoesHaveMoreData(reader, "MapController::mv[" + i + "][" + j + "]")) { return false; }
				mv[i][j] = float.Parse(reader.ReadLine());
			}
		}
	 
		Vector2[] muv = new Vector2[vnum];
		if (muv == null) { Debug.Log("Failed: muv = new Vector2[" + vnum + "]"); return false; }
		for (int i = 0; i < vnum; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				if (!AppHelper.DoesHaveMoreData(reader, "MapController::muv[" + i + "][" + j + "]")) { return false; }
				muv[i][j] = float.Parse(reader.ReadLine());
			}
		}

		if (!AppHelper.DoesHaveMoreData(reader, "MapController::tnum")) { return false; }
		int tnum = int.Parse(reader.ReadLine());
		if (tnum <= 0) { Debug.Log("Why a number of triangle indices is equal or less than zero?"); return false; }
		int[] t = new int[tnum];
		if (t == null) { Debug.Log("Failed: t = new int[" + tnum + "]"); return false; }
		for (int i = 0; i < tnum; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::t[" + i + "]")) { return false; }
			t[i] = int.Parse(reader.ReadLine());
		}

		Mesh mesh = new Mesh();
		if (mesh == null) { Debug.Log("Failed: mesh = new Mesh()"); return false; }
		mesh.vertices = mv;
		mesh.uv = muv;
		mesh.triangles = t;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		// The previous mesh is destroyed before the new one is assigned; if reading fails after
		// this point the new mesh stays in place while `_currentMapPath` is still empty.
		if (_filter.sharedMesh != null) { DestroyImmediate(_filter.sharedMesh); }
		_filter.sharedMesh = mesh;
		_collider.sharedMesh = mesh;

		if (!AppHelper.DoesHaveMoreData(reader, "MapController::mapTex")) { return false; }
		_renderer.sharedMaterial.mainTexture = Resources.Load("Textures/Maps/" + reader.ReadLine()) as Texture;

		if (!AppHelper.DoesHaveMoreData(reader, "MapController::count")) { return false; }
		int count = int.Parse(reader.ReadLine());
		for (int i = 0; i < count; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::obstaclePath")) { return false; }
			string objectPath = AppHelper.ConvertPathToResourcePath(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::x")) { return false; }
			int x = int.Parse(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::y")) { return false; }
			int y = int.Parse(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::obstacleWidth")) { return false; }
			int w = int.Parse(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::obstacleHeight")) { return false; }
			int h = int.Parse(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "MapController::rot")) { return false; }
			int rot = int.Parse(reader.ReadLine());

			GameObject prefab = Resources.Load(objectPath) as GameObject;
			// A prefab that does not load is skipped, and its cells stay unmarked in `_bObstacle`.
			if (prefab != null)
			{
				GameObject go = Instantiate(prefab, GetObjectPosition(x, y, w, h), Quaternion.Euler(0f, rot, 0f)) as GameObject;
				if (go != null)
				{
					int endY = y + h;
					int endX = x + w;
					// Cell loops use exclusive ends, so a footprint at x 2 with w 2 marks columns
					// 2 and 3.
					for (int j = y; j < endY; j++)
					{
						for (int k = x; k < endX; k++)
						{
							_bObstacle[j, k] = true;
						}
					}
					go.transform.parent = transform;
					_obstacles.Add(go);
				}
			}
		}

		_currentMapPath = resourcePath;
		// The path is recorded before the side mesh is built, so the result returned here comes
		// from `MapSideController` alone.
		return MapSideController.Instance.CreateSideMesh();
	}
	
	public float SampleHeight(Vector3 pos)
	{
		// The ray starts at y 10 and reaches 11 units down, so terrain between y 10 and y -1 can
		// be found.
		pos.y = 10f;
		RaycastHit hit;
		Physics.Raycast(pos, Vector3.down, out hit, 11f, _myLayerMask);
		return hit.point.y;
	}

	public float SampleHeightBySphereCast(Vector3 pos)
	{
		pos.y = 10f;
		RaycastHit hit;
		// A 0.5-radius sphere reports the highest contact under its footprint rather than the
		// single point below the centre.
		Physics.SphereCast(pos, 0.5f, Vector3.down, out hit, 11f, _myLayerMask);
		return hit.point.y;
	}

	public void Destroy()
	{
		if (_collider != null) { _collider.sharedMesh = null; }
		if (_filter != null && _filter.sharedMesh != null)
		{
			DestroyImmediate(_filter.sharedMesh);
			_filter.sharedMesh = null;
		}
		_renderer.sharedMaterial.mainTexture = null;
		_currentMapPath = string.Empty;
		if (_obstacles != null)
		{
			foreach (GameObject obstacle in _obstacles)
			{
				DestroyImmediate(obstacle);
			}
			_obstacles.Clear();
		}
	}

	public void ChangeObstacleMaterialsAll(int matIndex)
	{
		foreach (GameObject obstacle in _obstacles)
		{
			MaterialController[] comp = obstacle.GetComponentsInChildren<MaterialController>();
			if (comp != null)
			{
				foreach (MaterialController c in comp)
				{
					// Every `MaterialController` under each obstacle, including nested children,
					// gets the same index.
					c.OnChangeMaterial(matIndex);
				}
			}
		}
	}
}

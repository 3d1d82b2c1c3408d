using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so every test class runs in this one collection, one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection { }

public static class TestEnv
{
	public static readonly string Root = FindRoot();

	/// <summary>Resets the engine stand-in and points it at the repo's resources and a new, empty persistent data folder.</summary>
	public static string Fresh()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Root, "Assets", "Resources"));
		StandIn.Reset();
		return data;
	}

	/// <summary>The boot object as the start makes it (FontCon, then ControlTower), its boot steps off: the tables read its resolution.</summary>
	public static ControlTower Boot()
	{
		GameObject boot = new GameObject("ControlTower");
		FontCon fonts = boot.AddComponent<FontCon>();
		foreach (string field in new[] { "_480p", "_480pNum" })
			typeof(FontCon).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fonts, new Font[4]);
		ControlTower tower = boot.AddComponent<ControlTower>();
		tower.enabled = false;
		return tower;
	}

	/// <summary>The map objects as a scene holds them: the terrain with its mesh parts, and its sides.</summary>
	public static void Map()
	{
		GameObject map = new GameObject("Map");
		map.AddComponent<MeshFilter>();
		map.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		map.AddComponent<MeshCollider>();
		map.AddComponent<MapController>();
		GameObject side = new GameObject("MapSide");
		side.AddComponent<MeshFilter>();
		side.AddComponent<MeshRenderer>();
		side.AddComponent<MapSideController>();
		StandIn.Frame();
	}

	public static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>A prefab asset: an object under an inactive holder, each component's serialized fields wired; one with a folder in its path is registered as an asset.</summary>
	public static GameObject Prefab(Transform holder, string path, params Type[] types)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.transform.parent = holder;
		foreach (Type type in types)
		{
			Component c = go.AddComponent(type);
			if (c is MonoBehaviour)
				Wire(c);
		}
		if (path.Contains('/'))
			StandIn.AddAsset(path, go);
		return go;
	}

	// Puts each serialized object field that is still empty on a new child object; an array gets 4.
	public static void Wire(Component owner)
	{
		for (Type t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(owner) != null)
					continue;
				if (!f.FieldType.IsArray)
				{
					f.SetValue(owner, Part(owner, f.Name, f.FieldType));
					continue;
				}
				Array items = Array.CreateInstance(f.FieldType.GetElementType(), 4);
				for (int i = 0; i < items.Length; i++)
					items.SetValue(Part(owner, f.Name, f.FieldType.GetElementType()), i);
				f.SetValue(owner, items);
			}
	}

	// A child object for a wired field of this type (a GUIText under each behaviour), "" for a string, a blank texture, else null.
	static object Part(Component owner, string name, Type type)
	{
		if (type == typeof(string))
			return "";
		if (type == typeof(Texture))
			return new Texture2D(2, 2, TextureFormat.ARGB32, false);
		if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			return null;
		GameObject go = new GameObject(name);
		go.transform.parent = owner.transform;
		if (type == typeof(GameObject) || type == typeof(Transform))
			return type == typeof(Transform) ? go.transform : go;
		if (typeof(MonoBehaviour).IsAssignableFrom(type))
			go.AddComponent<GUIText>();
		if (type == typeof(ClipperCamController))
			go.AddComponent<Camera>();
		Component part = go.AddComponent(type);
		if (part is MonoBehaviour)
			Wire(part);
		return part;
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}
}

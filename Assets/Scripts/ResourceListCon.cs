/*
 * Caches objects loaded through Resources.Load by path. ListedResource wraps one loaded object and
 * its path. ResourceListCon keeps a list of them: Load returns the cached object for a repeated
 * path or loads and appends a new one, and RemoveAll drops every reference. Startup must run
 * before Load or RemoveAll because it creates the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListedResource
{
	public Object obj;
	public string path = string.Empty;
	
	public virtual bool OnLoad(string path)
	{
		this.path = path;
		obj = Resources.Load(path);
		if (obj == null)
		{
			Debug.Log("Failed: obj = Resources.Load(" + path + ")");
		}
		return obj != null;
	}
	
	public virtual void OnDestroy()
	{
		obj = null;
		path = null;
	}
}

public class ResourceListCon
{
	protected List<ListedResource> _con;

	protected Object Find(string path)
	{
		foreach (ListedResource i in _con)
		{
			// Linear scan with an exact path match, so differently written paths are cached
			// separately.
			if (i.path == path)
				return i.obj;
		}
		return null;
	}
	
	public virtual bool Startup()
	{
		if (_con == null)
		{
			_con = new List<ListedResource>();
			if (_con == null)
			{
				Debug.Log("Failed: _con = new List<ListedResource>()");
				return false;
			}
		}
		return true;
	}

	public virtual Object Load(string path)
	{
		Object found = Find(path);
		if (found != null)
			return found;
		
		ListedResource res = new ListedResource();
		if (res == null)
		{
			Debug.Log("Failed: resource = new ListedResource()");
			return null;
		}
		// Failed loads are not cached, so a later call with the same path tries again.
		if (!res.OnLoad(path))
			return null;
		_con.Add(res);
		return res.obj;
	}
	
	public virtual void RemoveAll()
	{
		foreach (ListedResource i in _con)
		{
			i.OnDestroy();
		}
		_con.Clear();
	}
}

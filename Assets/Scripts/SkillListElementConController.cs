/*
 * Builds a fixed set of skill-list rows when the object awakes. It loads the SkillListElement
 * prefab for the current resolution from Resources, instantiates _max copies as children, stores
 * their controllers in Elements and hides them all. Any failed step quits through AppHelper.Quit
 * and returns early, so Transform is set only when every row was created.
 */
using UnityEngine;

public class SkillListElementConController : MonoBehaviour
{
	private Transform _transform;
	private SkillListElementController[] _elements;
	[SerializeField]
	private int _max = 9;

	public Transform Transform
	{
		get { return _transform; }
	}

	public SkillListElementController[] Elements
	{
		get { return _elements; }
	}
	
	void Awake()
	{
		_elements = new SkillListElementController[_max];

		if (_elements == null)
		{
			AppHelper.Quit("Failed: _elements = new SkillListElementController[" + _max + "]");
			return;
		}

		GameObject prefab = Resources.Load("Prefabs/UI/" +
						ControlTower.Instance.ResolutionName + "/SkillListElement") as GameObject;

		if (prefab == null)
		{
			AppHelper.Quit("Failed: prefab = Resources.Load(Prefabs/UI/" +
					ControlTower.Instance.ResolutionName + "/SkillListElement) as GameObject");
			return;
		}

		for (int i = 0; i < _elements.Length; i++)
		{
			GameObject go = Instantiate(prefab) as GameObject;

			if (go == null)
			{
				AppHelper.Quit("Failed: go = Instantiate(" + prefab.name + ") as GameObject");
				return;
			}
			
			go.transform.parent = transform;

			_elements[i] = go.GetComponent<SkillListElementController>();

			if (_elements[i] == null)
			{
				AppHelper.Quit("Failed: _elements[" + i + "] = go.GetComponent<" +
						"SkillListElementController>()");
				return;
			}
		}

		_transform = transform;

		// Rows start hidden; callers fill and enable the ones they need through Elements.
		DisableAll();
	}

	public void DisableAll()
	{
		foreach (SkillListElementController element in _elements)
		{
			element.Enable(false);
		}
	}
}

// 1. namespace

using UnityEngine;

/// <summary>
/// Pool of skill list rows built once in Awake from a prefab and parented under this object.
/// AllSkillListController positions and fills the rows by index. Any failure calls AppHelper.Quit
/// and stops building the pool.
/// </summary>
public class AllSkillListElementConController : MonoBehaviour
{
    // 3. private

    // 3.1. variables

    private Transform _transform;

    private                 AllSkillListElementController[]     _elements;

    /// <summary>
    /// Pool size, which caps how many rows the list can show.
    /// </summary>
    [SerializeField]
    private int _max = 9;

    // 4 public

    // 4.1 property

    public Transform Transform { get { return _transform; } }
    public AllSkillListElementController[] Elements { get { return _elements; } }

    // 4.3 member functions

    // awake
    void Awake()
    {
        // 배열 할당
        _elements = new AllSkillListElementController[_max];

        if (_elements == null)
        {
            AppHelper.Quit("Failed: _elements = new AllSkillListElementController[" + _max + "]");
            return;
        }

        // prefab load
        GameObject prefab = Resources.Load("Prefabs/UI/" + ControlTower.Instance.ResolutionName + "/AllSkillListElement") as GameObject;
        // The path depends on ControlTower.Instance.ResolutionName, so each resolution folder
        // needs its own AllSkillListElement prefab.
        if (prefab == null)
        {
            AppHelper.Quit("Failed: prefab = Resources.Load(Prefabs/UI/" + ControlTower.Instance.ResolutionName + "/AllSkillListElement) as GameObject");
            return;
        }

        // allocating

        for (int i = 0; i < _elements.Length; i++)
        {
            // 인스턴스를 만듬.
            GameObject go = Instantiate(prefab) as GameObject;
            if (go == null)
            {
                AppHelper.Quit("Failed: go = Instantiate(" + prefab.name + ") as GameObject");
                return;
            }

            // setting spawn parent
            go.transform.parent = this.gameObject.transform;

            // element controller
            _elements[i] = go.GetComponent<AllSkillListElementController>();
            if (_elements[i] == null)
            {
                AppHelper.Quit("Failed: _elements[" + i + "] = go.GetComponent<AllSkillListElementController>()");
                return;
            }
        }

        // Assigned only after the whole pool is built, so an early return above leaves Transform
        // null.
        _transform = this.transform;

        // Rows start hidden until AllSkillListController.Show fills them.
        DisableAll();
    }

    // disable all
    public void DisableAll()
    {
        // Every slot must be filled, because a slot left null by a failed Awake throws here.
        foreach (AllSkillListElementController element in _elements)
        {
            element.Hide();
        }
    }
}

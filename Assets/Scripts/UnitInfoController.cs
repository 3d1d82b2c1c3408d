/*
 * Floats a unit's status display above its owner. Each LateUpdate places it at the owner's
 * position plus _lift, which is 1.5 up by default. It holds the HP, mana and TP gauges, buff
 * particles driven through ChangeState, and mark objects that are switched off at startup.
 */
using UnityEngine;

public class UnitInfoController : MonoBehaviour {

	[SerializeField] private BillboardGaugeController _hpGauge = null;
	[SerializeField] private BillboardGaugeController _manaGauge = null;
	[SerializeField] private BillboardGaugeController _tpGauge = null;
	[SerializeField] private BuffController _buffController = null;
	
	[SerializeField] private Transform _owner = null;
	[SerializeField] private GameObject[] _marks = null;
	
	private Transform _transform = null;
	private Vector3 _lift = new Vector3(0f, 1.5f, 0f);
	
	//=======================================================
	
	public Transform Transform {
		get { return _transform; }
	}
	
	public BillboardGaugeController HPGauge
	{
		get{return _hpGauge;}
	}
	
	public BillboardGaugeController ManaGauge
	{
		get{return _manaGauge;}
	}
	
	public BillboardGaugeController TPGauge
	{
		get{return _tpGauge;}
	}
	
	public Transform Owner
	{
		set{ _owner = value; }
	}
	
	public float Lift
	{
		get{return _lift.y;}
		// Only the height is kept; any x or z offset is replaced by zero.
		set{ _lift = new Vector3(0, value, 0); }
	}
	
	//=======================================================
		
	private void Awake()
	{
		// The gauges start hidden and are shown through EnableGauge(true).
		EnableGauge(false);
	}
	
	void Start ()
	{
		_transform = transform;
		
		for(int i = 0; i < _marks.Length; i++)
			SetPresentMark(i, false);
	}
	
	void LateUpdate ()
	{
		_transform.position = _owner.position + _lift;
	}
	
	#region API
	
	public void ChangeState(int state, bool bEnabled)
	{
		// The state number is used directly as an index into BuffController's particle array.
		_buffController.Enable(state, bEnabled);
	}
	
	public void SetPresentMark(int index, bool bPresent)
	{
		_marks[index].SetActive(bPresent);
	}
	
	public void EnableGauge(bool bEnable)
	{
		_hpGauge.Enable(bEnable);
		_manaGauge.Enable(bEnable);
		_tpGauge.Enable(bEnable);
	}
	#endregion
}

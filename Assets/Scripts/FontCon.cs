/*
 * Holds per-resolution font arrays set in the Inspector and returns the entry for ControlTower's
 * current tier. Any tier other than k1080p or k480p falls back to the 640p arrays.
 * ControlTower.Instance must already be set, and the index must fit that tier's array.
 */
using UnityEngine;

public class FontCon : MonoBehaviour
{
	[SerializeField] private Font[]	_1080p;
	[SerializeField] private Font[]	_1080pNum;
	[SerializeField] private Font[]	_640p;
	[SerializeField] private Font[]	_640pNum;
	[SerializeField] private Font[]	_480p;
	[SerializeField] private Font[]	_480pNum;
	
	public Font GetFont(int index)
	{
		if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k1080p)
			return _1080p[index];
		else if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k480p)
			return _480p[index];
		else
			return _640p[index];
	}

	public Font GetNumFont(int index)
	{
		if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k1080p)
			return _1080pNum[index];
		else if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k480p)
			return _480pNum[index];
		else
			return _640pNum[index];
	}
}

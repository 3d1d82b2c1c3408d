using UnityEngine;

/// <summary>
/// Keeps only the loading screen that matches the screen resolution.
/// </summary>
public class FirstLoadingController : MonoBehaviour 
{
	[SerializeField]
	private GameObject[] _loadings;
	
	// Use this for initialization
	void Start () 
	{
		// Index 0 is kept for 480p, 1 for 640p and 2 for 1080p; any other resolution leaves all
		// three active.
		if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k1080p)
		{
			_loadings[0].SetActive(false);
			_loadings[1].SetActive(false);
		}
		else if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k640p)
		{
			_loadings[0].SetActive(false);
			_loadings[2].SetActive(false);
		}
		else if (ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k480p)
		{
			_loadings[1].SetActive(false);
			_loadings[2].SetActive(false);
		}
	}
}

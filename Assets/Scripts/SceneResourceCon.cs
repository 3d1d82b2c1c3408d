/*
 * Scene-held prefabs, materials and audio clips assigned in the Inspector, exposed through a
 * static Instance that Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class SceneResourceCon : MonoBehaviour
{
	static SceneResourceCon _instance;
	public static SceneResourceCon Instance { get { return _instance; } }
	
	public Material[] RangeMaterial;
	public GameObject MissPrefab;
	public GameObject CriticalPrefab;
	public GameObject ComboPrefab;
	public GameObject LevelUpPrefab;
	public AudioClip LevelUpSound;
	public int MissCount;
	public AudioClip VictoryBGM, DefeatBGM;
	
	void Awake()
	{
		_instance = this;
	}
    
	void OnDestroy()
	{
		_instance = null;
	}
}

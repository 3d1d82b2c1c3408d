/*
 * Scene-held set of fonts, skill icons and item icons assigned in the Inspector. Awake publishes
 * it as Instance and OnDestroy clears it, so Instance is null when no such object is loaded.
 */
using UnityEngine;

public class DeployResourceCon : MonoBehaviour
{
	static DeployResourceCon _instance;
	public static DeployResourceCon Instance { get { return _instance; } }
	
	public Font[] LargeFonts;
	public Font[] MediumFonts;
	public Font[] SmallFonts;
	public Texture[] EnabledSkillIcons;
	public Texture[] DisabledSkillIcons;
	public Texture[] ItemIcons;
	
	void Awake()
	{
		_instance = this;
	}
    
	void OnDestroy()
	{
		_instance = null;
	}
}

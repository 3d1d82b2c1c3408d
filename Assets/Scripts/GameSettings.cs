/*
 * Static player settings stored in PlayerPrefs: Load reads them and Save writes them back. The
 * boolean flags use an inverted encoding where a stored 0 means enabled, so a missing BGM or Sound
 * key reads as on.
 */
using UnityEngine;

public static class GameSettings
{
	/// <summary>
	/// ObstacleShader 0 keeps the obstacles' alpha material; any other value ignores depth.
	/// </summary>
	public enum eObstacleShader
	{
		TRANSPARENCY = 0,
	}

	public static bool IsPlayingBGM;
	public static bool IsPlayingSound;
	public static int FPS;
	public static int HDR;
	public static int ObstacleShader;
	public static bool DoesObstacleHaveTransparency;
	
	public static void Load()
	{
		IsPlayingBGM				= PlayerPrefs.GetInt("BGM", 0) == 0;
		IsPlayingSound				= PlayerPrefs.GetInt("Sound", 0) == 0;
		FPS							= PlayerPrefs.GetInt("FPS", 60);
		// HDR and ObstacleShader keep their current static values when their keys have never been
		// saved.
		if (PlayerPrefs.HasKey("HDR"))
			HDR						= PlayerPrefs.GetInt("HDR", 1);
		if (PlayerPrefs.HasKey("ObstacleShader"))
			ObstacleShader				= PlayerPrefs.GetInt("ObstacleShader", 0);
		// Transparency defaults to 1, so it reads as off until a 0 is saved.
		DoesObstacleHaveTransparency= PlayerPrefs.GetInt("Transparency", 1) == 0;
	}
	
	public static void Save()
	{
		PlayerPrefs.SetInt("BGM", IsPlayingBGM ? 0 : 1);
		PlayerPrefs.SetInt("Sound", IsPlayingSound ? 0 : 1);
		PlayerPrefs.SetInt("FPS", FPS);
		PlayerPrefs.SetInt("HDR", HDR);
		PlayerPrefs.SetInt("ObstacleShader", ObstacleShader);
		PlayerPrefs.SetInt("Transparency", DoesObstacleHaveTransparency ? 0 : 1);
	}
}

/*
 * Static values that survive scene loads: stage progression, tutorial step, and the expansion and
 * main OBB paths that ControlTower fills in.
 */
using UnityEngine;

public static class ImmortalCon
{
	public static int NextFlag = 0;
	public static string NextStageName = "DreamCut1";
	public static string CurrentStageName = "DreamCut1";
	public static bool IsEdwardDevil = false;
	public static bool IsContinued = false;
	public static int TutorialStep = 0;
	
	public static string ExpansionPath, MainPath;
}

/*
 * Holds three help flags in static fields and stores them in PlayerPrefs as the integers 1 or 0;
 * Load must run before the flags are read, and a key never saved reads as false.
 */
using UnityEngine;

public static class HelpSettings
{
	public static bool ToInventoryHelp;
	public static bool InInventoryHelp;
	public static bool EntryHelp;
	
	public static void Load()
	{
		ToInventoryHelp			= PlayerPrefs.GetInt( "ToInventoryHelp", 0 )	== 1;
		InInventoryHelp			= PlayerPrefs.GetInt( "InInventoryHelp", 0 )	== 1;
		EntryHelp				= PlayerPrefs.GetInt( "EntryHelp", 0 )			== 1;
	}
	
	public static void Save()
	{
		PlayerPrefs.SetInt( "ToInventoryHelp",	ToInventoryHelp		? 1 : 0 );
		PlayerPrefs.SetInt( "InInventoryHelp",	InInventoryHelp		? 1 : 0 );
		PlayerPrefs.SetInt( "EntryHelp",		EntryHelp			? 1 : 0 );
	}
}

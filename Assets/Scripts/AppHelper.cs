/*
 * Holds stateless helpers for the game: quitting with an optional log, turning file paths into
 * Resources-relative load paths, loading text, prefabs, textures and objects from Resources, and
 * reading a stage number out of a name. The UI prefab and equipment icon loaders insert
 * ControlTower.Instance.ResolutionName into the path, so one name resolves to a per-resolution
 * folder. CheckAllContainers starts the singleton containers in a fixed order and reports the
 * first failure.
 */
using UnityEngine;
using System.IO;

/////////////////////////////////////////////////////////////////
// AppHelper静的クラス
// アプリ全体で使用するヘルパー関数を定義している
/////////////////////////////////////////////////////////////////
public static class AppHelper {
	/// <summary>
	/// Enemy._enemyType; 0 is the melee type. EnemyTurn picks the move logic by these values.
	/// </summary>
	public enum EnemyType
	{
		kRanger = 1, kMagicalAttacker = 2, kHealer = 3, kEternal = 4,
	}

	public static void Quit ()
	{
		Application.Quit ();
	}

	public static void Quit (string log)
	{
		Debug.Log (log);
		Application.Quit ();
	}

	public static bool DoesHaveMoreData (TextReader reader, string description)
	{
	    // Peek does not consume a character, so the reader is left unchanged whether or not data
	    // remains; -1 means end of input.
	    if (reader.Peek () == -1) {
		    if (description != null && description != string.Empty) {
				Debug.Log ("Data missing: " + description);
		    } else {
				Debug.Log ("Data missing");
		    }
			return false;
		}
		return true;
	}

	public static string ConvertPathToResourcePath (string path)
	{
		if (path == string.Empty) {
			return string.Empty;
		}
		// Drops a fixed 17-character prefix, then cuts at the first '.', so a name containing
		// extra dots loses everything after the first one.
		string converted = path.Substring (17);
		if (converted == null)
			Debug.Log ("Failed: converted = path.Substring(17)");
		else {
			converted = converted.Substring (0, converted.IndexOf ('.'));
			if (converted == null)
				Debug.Log ("Failed: converted = converted.Substring(0, " + converted.IndexOf ('.') + ")");
			// Backslashes become forward slashes because Resources.Load expects '/' separators.
			converted = converted.Replace ('\\', '/');
		}
		return converted;
	}

	public static string ConvertMaskPathToIdentifier (string path)
	{
		// Same steps as ConvertPathToResourcePath, but with a 32-character prefix.
		string converted = path.Substring (32);
		if (converted == null)
			Debug.Log ("Failed: converted = path.Substring(32)");
		else {
			converted = converted.Substring (0, converted.IndexOf ('.'));
			if (converted == null)
				Debug.Log ("Failed: converted = converted.Substring(0, " + converted.IndexOf ('.') + ")");
			converted = converted.Replace ('\\', '/');
		}
		return converted;
	}

	public static string GetSoundPath (string name)
	{
		return "Sounds/" + name;
	}

	public static string GetBGMPath (string name)
	{
		return "BGMs/" + name;
	}

	public static string GetFileName (string path)
	{
		path = path.Replace ('\\', '/');
		// Takes everything after the last '/', then cuts at the first '.'; for example
		// "a\\b\\map.txt" becomes "a/b/map.txt", then "map.txt", then "map".
		string fileName = path.Substring (path.LastIndexOf ('/') + 1);
		if (fileName == null)
			Debug.Log ("Failed: converted = path.Substring(" + (path.LastIndexOf ('/') + 1) + ")");
		else {
			fileName = fileName.Substring (0, fileName.IndexOf ('.'));
			if (fileName == null)
				Debug.Log ("Failed: converted = converted.Substring(0, " + fileName.IndexOf ('.') + ")");
		}
		return fileName;
	}

	public static string ConvertMapPathToResourcePath (string path)
	{
		// With the example above this yields "Maps/Gamemap", with no separator added after "Game".
		return "Maps/Game" + GetFileName (path);
	}

	public static StringReader StringReaderFromTextAsset (string path)
	{
		TextAsset ta = Resources.Load (path) as TextAsset;
		if (ta == null)
		{
			Debug.Log ("Failed: ta = Resources.Load(" + path + ") as TextAsset");
			// Returns null instead of throwing, so callers must check the result before reading.
			return null;
		}
		return new StringReader (ta.text);
	}
	
	// すべてのレイヤー値を変更する
	public static void ChangeLayersInChildren (Transform transform, int layer)
	{
		// GetComponentsInChildren includes the root transform itself, so the root's layer changes
		// too; by default inactive children are skipped.
		Transform[] transforms = transform.GetComponentsInChildren<Transform> ();
		foreach (Transform tra in transforms)
		{
			tra.gameObject.layer = layer;
		}
	}

	public static bool CheckAllContainers ()
	{
		// Each container is skipped if its instance is null, and checking stops at the first
		// Startup that returns false, so later containers are not started.
		if (OccupationCon.Instance != null) {
			if (!OccupationCon.Instance.Startup ()) {
				return false;
			}
		}
		if (CharSkillCon.Instance != null) {
			if (!CharSkillCon.Instance.Startup ()) {
				return false;
			}
		}
		if (DefCharCon.Instance != null) {
			if (!DefCharCon.Instance.Startup ()) {
				return false;
			}
		}
		if (DefItemCon.Instance != null) {
			if (!DefItemCon.Instance.Startup ()) {
				return false;
			}
		}
		if (CharCon.Instance != null) {
			if (!CharCon.Instance.Startup ()) {
				return false;
			}
		}
		if (Players.Instance != null) {
			if (!Players.Instance.Startup ()) {
				return false;
			}
		}
		if (AccessoryCon.Instance != null) {
			if (!AccessoryCon.Instance.Startup ()) {
				return false;
			}
		}
		if (TouchController.Instance != null) {
			if (!TouchController.Instance.OnStart ())
				return false;
		}
		return true;
	}

	public static string GetDocumentsPath ()
	{
		return Application.persistentDataPath + "/";
	}

	// 文字列から数値を読み込む
	public static int GetStageNumber (string stageName)
	{
		// The tutorial scene always reports stage 2, whatever name is passed.
		if (Application.loadedLevelName == "TutorialDeploy") {
			return 2;
		}
		int index = 0;
		// 文字列から数字が出現する最初のインデックスを探す
		for(; index < stageName.Length; index++) {
			if (stageName[index] >= '0' && stageName[index] <= '9') {
				break;
			}
		}
		int i = index + 1;
		// 数字が終わるインデックスを探す
		for(; i < stageName.Length; i++) {
			if (stageName[i] < '0' || stageName[i] > '9') {
				break;
			}
		}
		// Example: "Stage12a" gives index 5 and i 7, so Substring(5, 2) is "12" and the result is
		// 12; a name with no digit makes Substring throw.
		return int.Parse(stageName.Substring (index, (i - index)));
	}

	public static bool CreateUIPrefab (string prefabName)
	{
		GameObject prefab = Resources.Load ("Prefabs/UI/" + ControlTower.Instance.ResolutionName + "/" + prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.Log ("Failed: prefab = Resources.Load(Prefabs/UI/" + ControlTower.Instance.ResolutionName + "/" + prefabName + ") as GameObject");
			return false;
		}
		// The created instance is not kept or returned; only success is reported.
		if (Object.Instantiate (prefab) == null)
		{
			Debug.Log ("Failed: Instantiate(" + prefab.name + ")");
			return false;
		}
		return true;
	}

	public static Texture GetEquipmentIcon (int itemIndex)
	{
		string[] names = {
			"Dagger",
			"Raiper",
			"Sword",
			"Claw",
			"Bow",
			"Staff",
			"Cloth",
			"LightArmor",
			"HeavyArmor",			// armor
		};

		// itemIndex must be 0 to 8 to match the names array; any other value throws
		// IndexOutOfRangeException.
		return Resources.Load("Textures/Equipments/" + ControlTower.Instance.ResolutionName + "/" + names[itemIndex]) as Texture;
	}

	public static Object GetSundries (string name)
	{
		// Returns null when nothing exists at the path.
		return Resources.Load ("Prefabs/Sundries/" + name);
	}
}

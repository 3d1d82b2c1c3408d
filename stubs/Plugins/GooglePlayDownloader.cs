// Stand-in for the outside Google Play expansion-file (OBB) downloader plugin: the device and the
// Play download. It reports an Android device, keeps the expansion folder under the persistent
// data folder, and FetchOBB puts an empty main OBB file there, as the download would.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	// Made-up package and version: Play names the main file main.<version>.<package>.obb.
	const string PackageName = "com.example.game";
	const int Version = 1;

	public static bool RunningOnAndroid()
	{
		return true;
	}

	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "Android", "obb", PackageName);
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null)
			return null;
		string path = Path.Combine(expansionFilePath, "main." + Version + "." + PackageName + ".obb");
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		string folder = GetExpansionFilePath();
		Directory.CreateDirectory(folder);
		File.WriteAllBytes(Path.Combine(folder, "main." + Version + "." + PackageName + ".obb"), new byte[0]);
	}
}

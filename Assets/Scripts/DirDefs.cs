/*
 * Defines the four camera and four character directions, their display names and yaw angles, and
 * grid helpers that turn between directions and unit steps. North is +y and east is +x. In both
 * enums `kLength` is the count and also serves as the "no direction" value.
 */
using UnityEngine;

public static class DirDefs
{
	public enum CamDir { kNorthEast, kSouthEast, kSouthWest, kNorthWest, kLength };
	public enum CharDir { kNorth, kEast, kSouth, kWest, kLength };

	/// <summary>
	/// Indexed by `(int)CharDir`, so the order must follow the enum; `CAM_DIRS` likewise follows
	/// `CamDir`.
	/// </summary>
	private static readonly string[] CHAR_DIRS = { "North", "East", "South", "West" };
	private static readonly string[] CAM_DIRS = { "North-east", "South-east", "South-west", "North-west" };
	private static readonly float[] CHAR_DIR_ROTATIONS = { 0f, 90f, 180f, 270f };

	public static string[] CharDirs {
		get { return CHAR_DIRS; }
	}

	public static string[] CamDirs {
		get { return CAM_DIRS; }
	}

	public static float[] CharDirRotations {
		get { return CHAR_DIR_ROTATIONS; }
	}

	/// <summary>
	/// Only straight moves give a direction; e.g. (2,3)→(2,5) is north, while a diagonal move or
	/// the same cell returns `kLength`.
	/// </summary>
	public static CharDir GetDir(int sx, int sy, int tx, int ty)
	{
		if ((sx == tx) && (sy < ty)) { return CharDir.kNorth; }
		if ((sx == tx) && (sy > ty)) { return CharDir.kSouth; }
		if ((sy == ty) && (sx < tx)) { return CharDir.kEast; }
		if ((sy == ty) && (sx > tx)) { return CharDir.kWest; }
		return CharDir.kLength;
	}

	public static int DirX(CharDir dir)
	{
		if (dir == CharDir.kEast) { return 1; }
		if (dir == CharDir.kWest) { return -1; }
		return 0;
	}

	public static int DirY( CharDir dir)
	{
		if (dir == CharDir.kNorth) { return 1; }
		if (dir == CharDir.kSouth) { return -1; }
		return 0;
	}

	/// <summary>
	/// True only for one north/south and one east/west direction; `kLength` is never orthogonal to
	/// anything.
	/// </summary>
	public static bool IsOrthogonal(CharDir dir1, CharDir dir2)
	{
		if ((dir1 == CharDir.kNorth) || (dir1 == CharDir.kSouth))
		{
			if ((dir2 == CharDir.kEast) || (dir2 == CharDir.kWest)) { return true; }
		}
		else if ((dir1 == CharDir.kEast) || (dir1 == CharDir.kWest))
		{
			if ((dir2 == CharDir.kNorth) || (dir2 == CharDir.kSouth)) { return true; }
		}
		return false;
	}
}

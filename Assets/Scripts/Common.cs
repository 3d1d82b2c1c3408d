/// <summary>
/// Constants shared by the UI panels.
/// </summary>
public static class Common
{
	/// <summary>
	/// Index into ControlTower.Fonts; the standard font is the one the store's messages use (Fonts[1]).
	/// </summary>
	public enum FontKind
	{
		kStandardFont = 1,
	}
}

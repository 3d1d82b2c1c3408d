/// <summary>
/// Material index of the obstacle parts (MaterialController.OnChangeMaterial).
/// </summary>
public enum eObstacleMaterial
{
	ALPHA = 0, TRANSPARENCY = 1, IGNORE_DEPTH = 2,
}

/// <summary>
/// Distance band of a skill: targets from min to max tiles away, both included.
/// </summary>
public struct Range
{
	public int min;			// Nearest distance
	public int max;			// Farthest distance

	// Constructor
	public Range(int min, int max) {this.min = min; this.max = max;}
}

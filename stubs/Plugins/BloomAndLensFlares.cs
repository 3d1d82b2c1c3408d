// Stand-in for the outside bloom image effect (a camera component): it keeps its values and
// draws nothing.
using UnityEngine;

public class BloomAndLensFlares : MonoBehaviour
{
	public float bloomIntensity;
	public float bloomThreshhold;
	public int bloomBlurIterations;
	public float sepBlurSpread;
}

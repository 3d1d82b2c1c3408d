using UnityEngine;

/// <summary>
/// On each part of an obstacle model: it shows the part in one of its materials, indexed as
/// eObstacleMaterial (0 alpha, 1 transparency, 2 ignore depth), set in the model.
/// </summary>
public class MaterialController : MonoBehaviour
{
	#region Field
	[SerializeField]
	private Material[] _materials;
	#endregion
	
	
	
	
	
	#region Member Function
	public void OnChangeMaterial(int matIndex)
	{
		renderer.material = _materials[matIndex];
	}
	#endregion
}

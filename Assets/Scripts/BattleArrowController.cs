/*
 * Holds the serialized clipping camera and the attacker and defender arrow panels, and exposes
 * them to other scripts through read-only properties.
 */
using UnityEngine;

public class BattleArrowController : MonoBehaviour {
	[SerializeField]
	ClipperCamController _camera;
	[SerializeField]
	EachBattleArrowController _attacker;
	[SerializeField]
	EachBattleArrowController _defender;

	public ClipperCamController ClipperCam { get { return _camera;} }
	public EachBattleArrowController Attacker { get { return _attacker; } }
	public EachBattleArrowController Defender { get { return _defender; } }
}

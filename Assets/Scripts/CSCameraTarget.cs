/*
 * A cutscene step that points the camera at the vehicle of the character with the loaded object
 * ID; when skipped the camera jumps there at once, otherwise the step completes once the camera is
 * no longer changing target.
 */
using UnityEngine;

public class CSCameraTarget : CSObject {
	public override bool OnStart(bool bSkip) {
		CharInfo charInfo = CharCon.Instance.Find(_objID);
		if (charInfo == null) {
			Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
			return false;
		}
		
		if (bSkip) {
			CameraController.Instance.SetTargetPosImmediately(charInfo.VehicleController.Transform.position);
		} else {
			CameraController.Instance.SetTargetTransformInCutScene(charInfo.VehicleController.Transform);
		}
		base.OnStart(bSkip);
		return true;
	}

	public override bool OnUpdate() {
		return _bCompleted = !CameraController.Instance.IsTargetChanging;
	}
}

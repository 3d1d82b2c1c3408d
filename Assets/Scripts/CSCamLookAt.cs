/*
 * Moves the camera target to the centre of tile _pos at ground height, at once when skipping and
 * smoothly otherwise, and finishes once the target stops moving.
 */
using UnityEngine;

public class CSCamLookAt : CSPos {
	
	public CSCamLookAt() {
	}
	
	public override bool OnStart(bool bSkip) {
		// Tile (3, 7) becomes (3.5, h, 7.5), where h is the map height sampled at that point.
		Vector3		pos		= new Vector3(_pos.x + 0.5f, 0.0f, _pos.y + 0.5f);
		pos.y = MapController.Instance.SampleHeight(pos);
        if (bSkip) {
            CameraController.Instance.SetTargetPosImmediately(pos);
        } 
        else {
            CameraController.Instance.SetTargetPosInCutScene(pos);
        }
		
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return this._bCompleted	= (false == CameraController.Instance.IsTargetChanging);
	}
}

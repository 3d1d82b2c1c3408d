/*
 * Spawns a particle prefab above the centre of tile _pos after a delay measured in frames. Load
 * reads the prefab path, where an empty line means no particle, then the delay and a height
 * offset. OnUpdate creates the prefab once at the ground height plus _yUp and finishes when the
 * delay has passed.
 */
using System.IO;
using UnityEngine;

public class CSParticleOnPos : CSPos {
	GameObject			_particlePrefab ;
	int					_particleStartFrame ;
	/// <summary>
	/// This offset is added on top of the sampled ground height.
	/// </summary>
	float				_yUp;
	
	float				_particleStartTime ;
	ParticleController	_particle;
	bool				_bParticleCompleted ;
	
	public CSParticleOnPos() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		string	path			= reader.ReadLine();
		if(string.Empty != path) {
			this._particlePrefab	= Resources.Load(AppHelper.ConvertPathToResourcePath(path)) as GameObject;
			if(null == this._particlePrefab) {
				Debug.Log("Failed: _particlePrefab = Resources.Load(" + AppHelper.ConvertPathToResourcePath(path) + ") as GameObject");
				return false;
			}
		} else {
			_bParticleCompleted	= true ;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSParticleOnPos::_particleStartFrame")) {
			return false;
		}
		this._particleStartFrame			= int.Parse(reader.ReadLine());
		if(false == AppHelper.DoesHaveMoreData(reader, "CSParticleOnPos::_yUp")) {
			return false;
		}
		this._yUp			= float.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			if(null != this._particlePrefab) {
				// At 0.033 s per frame, a _particleStartFrame of 30 spawns the effect about 0.99 s
				// after the start.
				this._particleStartTime		= Time.time + this._particleStartFrame * 0.033f ;
			}
		}
		base.OnStart(bSkip);
		this._bParticleCompleted 	= true ;
		return true ;
	}
	
	public override bool OnUpdate() {
		if(null != this._particlePrefab && this._particleStartTime <= Time.time) {
			Vector3		pos	= new Vector3(_pos.x + 0.5f, 0.0f, _pos.y + 0.5f);
			// For example, tile (3, 7) with ground height 2.0 and _yUp 1.5 gives (3.5, 3.5, 7.5).
			pos.y			= MapController.Instance.SampleHeight(pos) + this._yUp;
			GameObject	go	= Object.Instantiate(this._particlePrefab, pos, Quaternion.identity) as GameObject;
			this._particle			= go.GetComponent("ParticleController") as ParticleController ;
			if(null == this._particle) {
				Debug.Log("Failed: _particle = go.GetComponent<ParticleController>()");
				this._bParticleCompleted	= true ;
			}
			// Clearing the prefab after spawning means it is created only once.
			this._particlePrefab		= null ;
		}
		// _bParticleCompleted is already true from OnStart, so this finishes once the start time
		// is reached. With no prefab the start time stays 0, so the step ends on the first update.
		return _bCompleted = (true == this._bParticleCompleted && this._particleStartTime <= Time.time) ;
	}	
}

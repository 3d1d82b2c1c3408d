/*
 * Spawns a particle prefab at a character's position after a delay measured in frames. Load
 * resolves the prefab path, where an empty line means no particle. OnStart finds the character and
 * schedules the start time. OnUpdate creates the prefab once and reports completion when the delay
 * has passed.
 */
using System.IO;
using UnityEngine;

public class CSParticle : CSObject {
	GameObject			_particlePrefab ;
	int					_particleStartFrame ;

	VehicleController	_controller ;
	float				_particleStartTime ;
	ParticleController	_particle;
	bool				_bParticleCompleted ;

	public CSParticle() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		// An empty line leaves _particlePrefab null, so no particle is ever created.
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
		if(false == AppHelper.DoesHaveMoreData(reader, "CSParticle::_particleStartFrame")) {
			return false;
		}
		this._particleStartFrame		= int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			CharInfo charInfo	= CharCon.Instance.Find(this._objID) ;
			if(null == charInfo) {
				Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + this._objID + ")");
				return false;
			}
			this._controller	= charInfo.VehicleController ;
			if(null != this._particlePrefab) {
				// At 0.033 s per frame, a _particleStartFrame of 15 spawns the effect about 0.5 s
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
			GameObject	go	= Object.Instantiate(this._particlePrefab) as GameObject;
			go.transform.position	= this._controller.Transform.position;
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

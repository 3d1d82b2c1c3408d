/*
 * Holds a legacy particle emitter off for _delayTime seconds, lets it emit at its full rate for
 * _stayTime, then scales its min and max emission linearly down to zero over _rampDownTime and
 * disables itself.
 */
using UnityEngine;

public class DelayAndRampDownController : MonoBehaviour {

	[SerializeField]
	private float _delayTime = 0f;
	[SerializeField]
	private float _stayTime = 1f;
	[SerializeField]
	private float _rampDownTime = 1f;

	private ParticleEmitter _emitter = null;
	private float _originalMinEmission = 0;
	private float _originalMaxEmission = 0;
	private float _originalRampDownTime = 0;

	void Start () {
		_emitter = particleEmitter;
		if(_emitter == null) {
			// Without an emitter Update would have nothing to drive, so the component turns itself
			// off.
			enabled = false;
			return;
		}

		_originalMinEmission = _emitter.minEmission;
		_originalMaxEmission = _emitter.maxEmission;
		_originalRampDownTime = _rampDownTime;
		_emitter.emit = false;
	}
	
	void Update () {
		// エミッション開始
		_delayTime -= Time.deltaTime;
		if(!_emitter.emit && _delayTime < 0) {
			_emitter.emit = true;
		}
		
		// ランプダウン開始ならエミッションを下げていく
		if(_delayTime + _stayTime < 0) {
			_rampDownTime -= Time.deltaTime;
			// Clamping to zero makes the final factor exactly 0 and lets the equality check below
			// stop the component.
			_rampDownTime = _rampDownTime < 0 ? 0 : _rampDownTime;
			// The remaining share of the ramp is the emission factor, e.g. 1 s left of 2 s gives
			// half.
			_emitter.minEmission = _originalMinEmission * _rampDownTime / _originalRampDownTime;
			_emitter.maxEmission = _originalMaxEmission * _rampDownTime / _originalRampDownTime;
			if(_rampDownTime == 0) {
				enabled = false;
			}
		}
	}
}

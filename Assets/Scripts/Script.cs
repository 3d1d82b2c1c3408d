/*
 * Two Unity components: one moves its object each frame at a constant velocity; the other keeps a
 * particle emitter off until a delay ends, then scales its emission down to zero.
 */
using System;
using UnityEngine;

[Serializable]
public partial class moveThis : MonoBehaviour {
    public moveThis() => translationSpeedY = 1;
    public void Update() => transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
}
[Serializable]
public partial class rampDownParticle : MonoBehaviour {
    public rampDownParticle() => rampDownTime = 1;
    public void Start() {
        origMinEmission = particleEmitter.minEmission;
        origMaxEmission = particleEmitter.maxEmission;
        particleEmitter.emit = false;
    }
    public void Update() {
        if (delayTime + delayPlusTime > 0) delayTime -= Time.deltaTime;
        // Emission turns on when delayTime reaches zero; the fade below begins delayPlusTime
        // seconds later.
        if (delayTime <= 0 && !particleEmitter.emit) particleEmitter.emit = true;
        if (delayTime + delayPlusTime <= 0) {
            // Emission is multiplied by the remaining rampDownTime, so the default of 1 fades from
            // full rate to zero in one second.
            particleEmitter.minEmission = origMinEmission * rampDownTime;
            particleEmitter.maxEmission = origMaxEmission * rampDownTime;
            rampDownTime -= Time.deltaTime;
            if (rampDownTime < 0) rampDownTime = 0;
        }
    }
}

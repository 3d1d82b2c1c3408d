[global::System.Serializable]
public partial class moveThis : global::UnityEngine.MonoBehaviour {
    public moveThis() => translationSpeedY = 1;
    public void Update() => this.transform.Translate(new global::UnityEngine.Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * global::UnityEngine.Time.deltaTime);
}
[global::System.Serializable]
public partial class rampDownParticle : global::UnityEngine.MonoBehaviour {
    public rampDownParticle() => rampDownTime = 1;
    public void Start() {
        origMinEmission = this.particleEmitter.minEmission;
        origMaxEmission = this.particleEmitter.maxEmission;
        this.particleEmitter.emit = false;
    }
    public void Update() {
        // Counting continues past zero, so fading begins delayPlusTime seconds after emission
        // starts: delay 2, plus 1 emits at 2s and fades from 3s.
        if (!(delayTime + delayPlusTime <= 0)) delayTime -= global::UnityEngine.Time.deltaTime;
        if (!(delayTime > 0) && !this.particleEmitter.emit) this.particleEmitter.emit = true;
        if (!(delayTime + delayPlusTime > 0)) {
            // Rates scale by rampDownTime, so its starting value of 1 fades emission out over one
            // second.
            this.particleEmitter.minEmission = origMinEmission * rampDownTime;
            this.particleEmitter.maxEmission = origMaxEmission * rampDownTime;
            rampDownTime -= global::UnityEngine.Time.deltaTime;
            // Clamping keeps the rates from going negative.
            if (!(rampDownTime >= 0)) rampDownTime = 0;
        }
    }
}

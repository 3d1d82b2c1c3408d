// The fields of the two helpers in Script.cs, set on their prefabs.
public partial class moveThis {
    public float translationSpeedX;
    public float translationSpeedY;
    public float translationSpeedZ;
}
public partial class rampDownParticle {
    public float delayTime;
    public float delayPlusTime;
    public float rampDownTime;
    private float origMinEmission;
    private float origMaxEmission;
}

/*
 * Secondary fight-view camera that copies CameraController's position and rotation after each
 * frame's updates while active, and configures its bloom effect from GameSettings.HDR. Awake
 * registers the static Instance, and Start hides the object, so the camera stays off until
 * Enable(true) is called.
 */
using UnityEngine;

// 전투화면용 보조 카메라.
public class FightCamController : MonoBehaviour
{
    private static FightCamController _instance;
    public static FightCamController Instance { get { return _instance; } }

    [SerializeField]
    BloomAndLensFlares _hdr;

    [SerializeField]
    private int _fightUnitLayer = 12;
    public int FightUnitLayer { get { return _fightUnitLayer; } }

    private Transform _transform;

    public bool IsActivated { get { return this.gameObject.activeSelf; } }

    private void Awake()
    {
        _transform = this.transform;

        SetHDR();

        _instance = this;
    }

    private void Start()
    {
        Enable(false);
    }

    private void LateUpdate()
    {
        if (this.enabled == true)
        {
            _transform.position = CameraController.Instance.Transform.position;
            _transform.rotation = CameraController.Instance.Transform.rotation;
        }
    }

    public void Enable(bool bEnabled)
    {
        this.gameObject.SetActive(bEnabled);

        // Snaps to the main camera right away so the first frame after activation does not render
        // from a stale pose.
        if (bEnabled == true)
        {
            _transform.position = CameraController.Instance.Transform.position;
            _transform.rotation = CameraController.Instance.Transform.rotation;
        }
    }

    // HDR 설정
    public void SetHDR()
    {
        // HDR 0 turns the effect off. Values 1 and 2 each apply a bloom preset, and 2 uses a lower
        // threshold, two blur iterations and a wider spread. Any other nonzero value enables the
        // effect with whatever settings it already has.
        if (_hdr != null)
        {
            _hdr.enabled = (GameSettings.HDR == 0) ? false : true;
        }

        if (_hdr != null && GameSettings.HDR == 1)
        {
            _hdr.bloomIntensity = 0.5f;
            _hdr.bloomThreshhold = 0.3f;
            _hdr.bloomBlurIterations = 1;
            _hdr.sepBlurSpread = 0.1f;
        }
        else if (_hdr != null && GameSettings.HDR == 2)
        {
            _hdr.bloomIntensity = 0.5f;
            _hdr.bloomThreshhold = 0.25f;
            _hdr.bloomBlurIterations = 2;
            _hdr.sepBlurSpread = 1;
        }
    }
}

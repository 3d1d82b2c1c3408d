/*
 * Shows a dragged face image that follows the main touch. On release, it drops the face into an
 * entry box or reports it back to the entry controller.
 */
using UnityEngine;

public class FaceBoxController : MonoBehaviour
{
    private static FaceBoxController _instance;
    [SerializeField] GUITexture _face;
    int _identifier;
    
    public FaceBoxController(){}
    
    public static FaceBoxController Instance
    { 
        get {
            return _instance;
        }
    }
    public bool IsActivated{get{return _face.enabled;}}
    public int Identifier{get{return _identifier;}}
    
    void Awake()
    {
        Enable(false);
        _instance = this;
    }
    
	void Update()
    {
        // Acts only on a touch that no other script has claimed this frame, and then claims it in
        // turn.
        if(!TouchController.Instance.IsTouchUsed && _face.enabled){
            TouchInfo t = TouchController.Instance.MainTouch;
            if(t.kind == TouchInfo.TouchKind.kMoved){
                SetPos();
                TouchController.Instance.IsTouchUsed = true;
            }
            else if(t.kind == TouchInfo.TouchKind.kEnded){
                // When no non-required box lies under the touch, the face goes back through Check
                // with false.
                if(!EntryController.Instance.EntryBoxes.Register(_face.texture, _identifier)){
                    EntryController.Instance.Check(_identifier, false);
                }
                Enable(false);
                TouchController.Instance.IsTouchUsed = true;
            }
        }
	}
    
    void SetPos()
    {
        Rect r = _face.pixelInset;
        // Centers the image on the touch: a 64x64 face with the touch at (300, 200) gets x 268 and
        // y 168.
        r.x = TouchController.Instance.MainTouch.currentPos.x - (r.width * 0.5f);
        r.y = TouchController.Instance.MainTouch.currentPos.y - (r.height * 0.5f);
        _face.pixelInset = r;
    }
    
    void Enable(bool bEnabled)
    {
        _face.enabled = bEnabled;
    }
    
    public void Activate(Texture texture, int identifier)
    {
        _identifier = identifier;
        _face.texture = texture;
        _face.pixelInset = new Rect(0, 0, texture.width, texture.height);
        Enable(true);
        SetPos();
    }
}

/*
 * Shows one party member in a two-row slot grid and lets a touch either start a drag or open the
 * member's status. A touch that begins on the slot marks it. Moving inside the slot then passes
 * the face to the shared face box and covers the slot, while releasing on it plays a sound and
 * shows the inventory status. A shown face cover marks the slot as unavailable for dragging.
 */
using UnityEngine;

public class PartySlotController : MonoBehaviour
{
    [SerializeField] GUITexture _back;
    [SerializeField] GUITexture _face;
    [SerializeField] GUITexture _faceCover;
    [SerializeField] GUIText _level;
    [SerializeField] GUIText _exp;
    [SerializeField] Texture[] _backTextures;
    [SerializeField] AudioClip _sound;
    bool _bActivated;
    int _identifier;
    bool _bTouched;

    public PartySlotController(){}
    
    public bool IsActivated{get{return _bActivated;}}
    public int Identifier{get{return _identifier;}}
    
    void Update()
    {
        // Ignores input while the tutorial's advice box is up.
        if(Application.loadedLevelName == "TutorialDeploy" && AdviceBoxController.Instance.IsPresent)
            return;
        if(!TouchController.Instance.IsTouchUsed && _bActivated){
            TouchInfo t = TouchController.Instance.MainTouch;
            if(t.kind == TouchInfo.TouchKind.kBegan){
                if(_back.GetScreenRect().Contains(t.currentPos)){
                    _bTouched = true;
                }
            }
            if(_bTouched){
                if(t.kind == TouchInfo.TouchKind.kMoved){
                    // Only one face can be dragged at a time, and covered slots cannot start a
                    // drag.
                    if(!FaceBoxController.Instance.IsActivated && !_faceCover.enabled){
                        if(_back.GetScreenRect().Contains(t.currentPos)){
                            FaceBoxController.Instance.Activate(_face.texture, _identifier);
                            Enable(false);
                            _bTouched = false;
                        }
                    }
                }
                else if(t.kind == TouchInfo.TouchKind.kEnded){
                    if(_back.GetScreenRect().Contains(t.currentPos)){
                        SoundCon.Instance.PlaySound(_sound);
                        InventoryStatusController.Instance.Show(Players.Instance[Players.Instance.FindByID(_identifier)], true);
                    }
                    _bTouched = false;
                }
            }
        }
    }
    
    public void Initialize(int index, int horzGap, int vertGap)
    {
        // Indices 0 to 5 form the first row, and 6 and up form the second, shifted down by
        // vertGap. For example, index 8 with horzGap 70 and vertGap 80 lands in column 2, moved
        // 140 right and 80 down.
        float vertOffset = index < 6 ? 0 : -vertGap;
        index %= 6;
    
        // Offsets are added to the current insets, so each call shifts the slot again from
        // wherever it is.
        Rect r = _back.pixelInset;
        r.x += index * horzGap;
        r.y += vertOffset;
        _back.pixelInset = r;
    
        r = _face.pixelInset;
        r.x += index * horzGap;
        r.y += vertOffset;
        _face.pixelInset = r;
    
        r = _faceCover.pixelInset;
        r.x += index * horzGap;
        r.y += vertOffset;
        _faceCover.pixelInset = r;
    
        _level.pixelOffset = new Vector2(_level.pixelOffset.x + index*horzGap,
                                         _level.pixelOffset.y + vertOffset);
        _exp.pixelOffset = new Vector2(_exp.pixelOffset.x + index*horzGap,
                                       _exp.pixelOffset.y + vertOffset);
    
        _faceCover.enabled = false;
        _level.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
        _exp.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
        Activate(false, -1, 0, 0, null, false);
    }
    
    public void SetBack(int index)
    {
        _back.texture = _backTextures[index];
    }
    
    public void Enable(bool bEnabled)
    {
        // Inverted: enabling the slot hides the cover, and disabling it shows the cover.
        _faceCover.enabled = !bEnabled;
    }
    
    public void Activate(bool bActivated, int identifier, int level, int exp, Texture face, bool bRequired)
    {
        if(bActivated){
            _identifier = identifier;
            _face.texture = face;
            _level.text = level.ToString();
            _exp.text = exp.ToString();
            _back.texture = _backTextures[0];
            // Required members get their cover shown, which blocks dragging them out.
            Enable(!bRequired);
        }
        else 
            _back.texture = _backTextures[1];
        _face.enabled = bActivated;
        _level.enabled = bActivated;
        _exp.enabled = bActivated;
        _bActivated = bActivated;
    }
    
    public void ChangeLevel(int level)
    {
        _level.text = level.ToString();
    }
}

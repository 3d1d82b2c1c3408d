/*
 * Acts as one drop box on the party entry screen, holding a character's face texture and
 * identifier. Register and RegisterRequired fill the box from outside. Register also tells
 * EntryController to release the previous occupant's party slot and mark the new one, while
 * RegisterRequired sets the required mark, which stops all touch handling on the box. Update runs
 * a small touch state machine that empties a filled box when a tap both begins and ends on it.
 */
using UnityEngine;

public class EntryBoxController : MonoBehaviour
{
    [SerializeField]
    private GUITexture _face = null;
    [SerializeField]
    private GUITexture _required = null;
    [SerializeField]
    private Texture _border = null;
    [SerializeField]
    private AudioClip _sound = null;
    
    /// <summary>
    /// _bFocused means the current touch began on this box; _bTouched means that touch is over the
    /// box right now.
    /// </summary>
    private bool _bFocused = false;
    private bool _bTouched = false;
    
    /// <summary>
    /// -1 means the box holds no character.
    /// </summary>
    private int _identifier = -1;

    //##########################################################################
    public bool IsRequired
    {
        get {
            return _required.enabled;
        }
    }

    public int Identifier
    {
        get {
            return _identifier;
        }
    }

    //##########################################################################
    void Awake()
    {
        _face.texture = _border;
        _required.enabled = false;
    }

    //##########################################################################
    void Update()
    {
        // While the advice panel is up in the deploy tutorial, the box ignores touches entirely.
        if (Application.loadedLevelName == "TutorialDeploy" && AdviceBoxController.Instance.IsPresent) {
            return;
        }

        if (!TouchController.Instance.IsTouchUsed && !FaceBoxController.Instance.IsActivated && !_required.enabled) {
            TouchInfo touch = TouchController.Instance.MainTouch;
            Vector3 touchPos = touch.currentPos;

            if (touch.kind == TouchInfo.TouchKind.kBegan) {
                if (_face.GetScreenRect().Contains(touchPos)) {
                    _bFocused = true;
                    _bTouched = true;
                }
            } else if (touch.kind == TouchInfo.TouchKind.kMoved) {
                // Dragging out clears _bTouched but keeps _bFocused, so dragging back over the box
                // re-arms it; releasing outside does nothing.
                if (_bTouched) {
                    if (!_face.GetScreenRect().Contains(touchPos)) {
                        _bTouched = false;
                    }
                } else if (_bFocused) {
                    if (_face.GetScreenRect().Contains(touchPos)) {
                        _bTouched = true;
                    }
                }
            } else if (touch.kind == TouchInfo.TouchKind.kEnded) {
                // An empty box still plays the sound and resets to the border; only a box with an
                // identifier unchecks that character in EntryController.
                _bFocused = false;
                if (_bTouched) {
                    SoundCon.Instance.PlaySound(_sound);
                    SetFace(null);
                    if (_identifier != -1) {
                        EntryController.Instance.Check(_identifier, false);
                        _identifier = -1;
                    }
                    _bTouched = false;
                }
            }

            // The touch stays claimed as long as it started here, even when dragged off, so
            // nothing else reacts to it.
            if (_bFocused || _bTouched) {
                TouchController.Instance.IsTouchUsed = true;
            }
        }
    }

    //##########################################################################
    public void SetFace(Texture face)
    {
        _face.texture = (face == null) ? _border : face;
    }

    //##########################################################################
    public void RegisterRequired(Texture face, int identifier)
    {
        _face.texture = face;
        _identifier = identifier;
        _required.enabled = true;
    }

    //##########################################################################
    public bool Contains(Vector3 pos)
    {
        return _face.GetScreenRect().Contains(pos);
    }

    //##########################################################################
    public void Register(Texture face, int identifier)
    {
        SoundCon.Instance.PlaySound(_sound);

        this.SetFace(face);
        // Replacing an occupant first re-enables the old occupant's party slot, then disables the
        // slot of the new identifier.
        if (_identifier != -1) {
            EntryController.Instance.Check(_identifier, false);
        }

        _identifier = identifier;
        EntryController.Instance.Check(_identifier, true);
        
        _required.enabled = false;
    }
}

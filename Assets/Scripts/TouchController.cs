/*
 * Tracks up to two touches as main and sub TouchInfo records, refreshed once per frame by OnUpdate
 * after OnStart has created them. Each frame, the kinds reset to kNone and the used flag resets to
 * false. Scripts that act on a touch set IsTouchUsed to keep later scripts from acting on it too.
 * While locked, MainTouch and SubTouch return a blank record, but ForcedMainTouch still gives the
 * real one.
 */
using UnityEngine;

public class TouchController
{
    private TouchInfo _mainTouch;
    private TouchInfo _subTouch;
    private TouchInfo _emptyTouch;
    private bool _bTouchUsed;
    private bool _bLocked;
    /// <summary>
    /// Distance in pixels on either axis from the start point; a touch that passes it counts as
    /// moved.
    /// </summary>
    private float _minMoveCheck;
    
    private TouchController(){}
    private static TouchController _instance = new TouchController();
    public static TouchController Instance{get{return _instance;}}
    public TouchInfo MainTouch{get{return _bLocked?_emptyTouch:_mainTouch;}}
    public TouchInfo SubTouch{get{return _bLocked?_emptyTouch:_subTouch;}}
    public TouchInfo ForcedMainTouch{get{return _mainTouch;}}
    public bool IsTouchUsed{get{return _bTouchUsed;} set{_bTouchUsed = value;}}
    public bool IsLocked{get{return _bLocked;} set{_bLocked = value;}}
    public float MinMoveCheck{set{_minMoveCheck = value;}}
    
    void AnalysisTouch(TouchInfo info, int index)
    {
        Touch touch = Input.GetTouch(index);
        if(touch.phase == TouchPhase.Began){
            info.bTouched = true;
            info.bMoved = false;
            info.fingerID = touch.fingerId;
            info.kind = TouchInfo.TouchKind.kBegan;
            info.beganPos = info.currentPos = info.lastPos = touch.position;
        }
        else if(touch.phase == TouchPhase.Moved){
            info.kind = TouchInfo.TouchKind.kMoved;
            if(!info.bMoved){
                if(Mathf.Abs(info.beganPos.x - touch.position.x) > _minMoveCheck ||
                   Mathf.Abs(info.beganPos.y - touch.position.y) > _minMoveCheck){
                    info.bMoved = true;
                }    
            }
            info.lastPos = info.currentPos;
            info.currentPos = touch.position;
        }
        else if(touch.phase != TouchPhase.Stationary){
            info.kind = TouchInfo.TouchKind.kEnded;
            info.bTouched = false;
            info.fingerID = 99;
        }
    }
    
    public bool OnStart()
    {
        if(_mainTouch == null){
            _mainTouch = new TouchInfo();
            if(_mainTouch == null){
                Debug.Log("Failed: _mainTouch = new TouchInfo()");
                return false;
            }
        }
        else
            _mainTouch.Clear();
        if(_subTouch == null){
            _subTouch = new TouchInfo();
            if(_subTouch == null){
                Debug.Log("Failed: _subTouch = new TouchInfo()");
                return false;
            }
        }
        else
            _subTouch.Clear();
        if(_emptyTouch == null){
            _emptyTouch = new TouchInfo();
            if(_emptyTouch == null){
                Debug.Log("Failed: _emptyTouch = new TouchInfo()");
                return false;        
            }
            else
                _emptyTouch.kind = TouchInfo.TouchKind.kNone;
        }
        
        return true;
    }
    
    public void OnUpdate()
    {
        _bTouchUsed = false;
        _mainTouch.kind = TouchInfo.TouchKind.kNone;
        _subTouch.kind = TouchInfo.TouchKind.kNone;
        
        if(Input.touchCount == 0){
            _mainTouch.Clear();
            _subTouch.Clear();
        }
        else if(Input.touchCount == 1){
            if(_mainTouch.bTouched){
                // In the single-touch case, a different finger replaces the old main touch rather
                // than continuing it.
                if(_mainTouch.fingerID != Input.GetTouch(0).fingerId)
                    _mainTouch.Clear();
            }
            _subTouch.Clear();
            AnalysisTouch(_mainTouch, 0);
        }
        else if(Input.touchCount > 1){
            // With two or more touches, indices 0 and 1 go to main and sub without matching finger
            // IDs.
            AnalysisTouch(_mainTouch, 0);
            AnalysisTouch(_subTouch, 1);
        }
    }
    
    public static void EnableMultiTouch(bool bEnable)
    {
        Input.multiTouchEnabled = bEnable;
    }
}

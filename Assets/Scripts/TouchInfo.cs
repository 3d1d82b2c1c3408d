/*
 * Holds the state of one tracked touch: its phase, finger, flags and its start, current and
 * previous positions.
 */
using UnityEngine;

public class TouchInfo
{
    public enum TouchKind
    {
        kNone,
        kBegan,
        kMoved,
        kEnded,
        kCancelled
    };

    //##########################################################################
    public TouchKind kind = TouchKind.kNone;
    public int fingerID = 99;
    public bool bTouched = false;
    public bool bMoved = false;
    public Vector3 beganPos;
    public Vector3 currentPos;
    public Vector3 lastPos;

    //##########################################################################
    public void Clear()
    {
        // Resets kind, fingerID and bTouched only; bMoved and the three positions keep their
        // values.
        kind = TouchKind.kNone;
        fingerID = 99;
        bTouched = false;
    }
};

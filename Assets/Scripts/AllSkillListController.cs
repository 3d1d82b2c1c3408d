// 1. namespace

using UnityEngine;

/// <summary>
/// Scrollable skill list. Show fills one pooled row per skill the unit's level has unlocked. Update
/// drags the row container with touch movement and moves a scroll box to match. Awake deactivates
/// the object, so Update does not run until Show is called, and ElementCon must be assigned before
/// that.
/// </summary>
public class AllSkillListController : MonoBehaviour
{
    // 3. private

    // 3.1. variables

    [SerializeField]
    private             GUITexture                  _scrollBox;

    /// <summary>
    /// Pixel distance the scroll box travels between the top and bottom of the list.
    /// </summary>
    [SerializeField]
    private             float                       _scrollbarHeight;

    [SerializeField]
    private             ClipperCamController        _camera;

    [SerializeField]
    private             float                       _skillListElementHeight;

    private             AllSkillListElementConController _elementCon;

    private             Rect                        _originalScrollBoxPixelInset;

    /// <summary>
    /// Highest y the container may reach; it is 0 when every row fits.
    /// </summary>
    private             float                       _scrollLimit;

    // 4 public

    // 4.1 property

    public AllSkillListElementConController ElementCon { set { _elementCon = value; } }

    // 4.3 member functions

    // awake
    void Awake()
    {
        // Stored so each Show can put the scroll box back at its top position.
        _originalScrollBoxPixelInset = _scrollBox.pixelInset;

        Enable(false);
    }

    void Update()
    {
        // Skips touches another handler already consumed, and marks this one used further down so
        // later handlers skip it.
        if (TouchController.Instance.IsTouchUsed == false)
        {
            TouchInfo mainTouch = TouchController.Instance.MainTouch;

            if (mainTouch.kind == TouchInfo.TouchKind.kMoved)
            {
                // Pixel movement becomes a fraction of screen height times two. For example, 54
                // pixels on a 1080-pixel screen gives 0.1.
                float delta = (mainTouch.currentPos.y - mainTouch.lastPos.y) / Screen.height * 2;
                Vector3 position = _elementCon.Transform.position;

                if (delta != 0)
                {
                    // Dragging down is clamped at 0, the unscrolled top. Dragging up only moves
                    // when the list overflows, and it is clamped at _scrollLimit.
                    if (delta < 0)
                    {
                        if (position.y + delta < 0)
                        {
                            position.y = 0;
                        }
                        else
                        {
                            position.y += delta;
                        }
                    }
                    else if (_scrollLimit > 0)
                    {
                        if (position.y + delta > _scrollLimit)
                        {
                            position.y = _scrollLimit;
                        }
                        else
                        {
                            position.y += delta;
                        }
                    }


                    _elementCon.Transform.position = position;

                    Rect pixelInset = _scrollBox.pixelInset;
                    // At position.y equal to _scrollLimit, the box sits _scrollbarHeight pixels
                    // below its original inset. The zero test prevents dividing by a zero limit.
                    pixelInset.y = _originalScrollBoxPixelInset.y - ((_scrollLimit == 0) ? 0 : (position.y / _scrollLimit) * _scrollbarHeight);
                    _scrollBox.pixelInset = pixelInset;

                    TouchController.Instance.IsTouchUsed = true;
                }
            }
        }
    }

    void AddSkill(DefSkilledChar.DefSkillRef skillRef, UnitInfo unit, int index, float y)
    {
        // There is no bounds check, so more unlocked skills than pooled rows throws here.
        _elementCon.Elements[index].Transform.position = new Vector3(0, y, 0);
        _elementCon.Elements[index].Set(skillRef, unit);
    }

    private void Enable(bool bEnabled)
    {
        this.gameObject.SetActive(bEnabled);
    }

    // show
    public void Show(UnitInfo unit)
    {
        Enable(true);

        _elementCon.DisableAll();

        _scrollBox.pixelInset = _originalScrollBoxPixelInset;

        _elementCon.Transform.position = Vector3.zero;
        // Row height converted into the same units as the container's position.
        float lineSpacing = _skillListElementHeight / _camera.Height;
        float y = 0;
        int index = 0;
        foreach (DefSkilledChar.DefSkillRef skillRef in unit.DefSkilledChar.Skills)
        {
            if (skillRef.LevelLimit <= unit.Level)
            {
                AddSkill(skillRef, unit, index, y);
                index++;
                y -= lineSpacing;
            }
        }

        // For example, 12 rows at spacing 0.1 give 1.2 − 1 = 0.2 of scroll. Eight rows give −0.2,
        // which is clamped to 0 and hides the scroll box.
        _scrollLimit = index * lineSpacing - 1;
        _scrollLimit = (_scrollLimit > 0) ? _scrollLimit : 0;

        _scrollBox.enabled = (_scrollLimit > 0) ? true : false;
    }

    public void CloseSkillWindow()
    {
        _elementCon.DisableAll();
        
        Enable(false);
    }
}

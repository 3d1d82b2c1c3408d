/*
 * Owns the twelve party slots of the entry screen and answers lookups on them by character
 * identifier. Awake builds the slots from a prefab under this object and gives each its index and
 * spacing, and Add then activates a slot with a character's data. EntryBoxController calls Check
 * when a character enters or leaves a box, which disables or re-enables that character's slot.
 * GetPrev and GetNext step through the active slots and resolve the neighbouring character through
 * Players.
 */
using UnityEngine;

public class EntryController : SlidingController
{
    //##########################################################################
    private static EntryController _instance = null;

    [SerializeField]
    private GameObject _partySlotPrefab = null;
    [SerializeField]
    private int _partySlotHorzGap = 0;
    [SerializeField]
    private int _partySlotVertGap = 0;
    [SerializeField]
    private EntryBoxesController _entryBoxes = null;

    private PartySlotController[] _slots = null;
    private int _count = 0;

    //##########################################################################
    public EntryController()
    {
    }

    //##########################################################################
    public static EntryController Instance
    {
        get {
            return _instance;
        }
    }

    public int Count
    {
        get {
            return _count;
        }
    }
    
    public EntryBoxesController EntryBoxes
    {
        get {
            return _entryBoxes;
        }
    }

	//##########################################################################
	void Awake()
    {
        _instance = this;

        _slots = new PartySlotController[12];
        if (_slots == null) {
            AppHelper.Quit("Failed: _slots = new PartySlotController[12]");
            return;
        }

        GameObject go;
        for (int i = 0; i < _slots.Length; ++i) {
            // Any failed instantiation or missing component stops Awake at that slot, so the later
            // slots are never created.
            go = Object.Instantiate(_partySlotPrefab) as GameObject;
            if (go == null) {
                AppHelper.Quit("Failed: go = Instantiate(_partySlotPrefab) as GameObject");
                return;
            }

            go.transform.parent = this.transform;

            _slots[i] = go.GetComponent<PartySlotController>();
            if (_slots[i] == null) {
                AppHelper.Quit("Failed: _slots[" + i + "] = go.GetComponent<PartySlotController>()");
                return;
            }
            _slots[i].Initialize(i, _partySlotHorzGap, _partySlotVertGap);
        }
    }

    //##########################################################################
    public void Add(int index, int identifier, int level, int exp, Texture face, bool bRequired)
    {
        // index is a slot position from 0 to 11, not an identifier; Count only ever grows, by one
        // per call.
        _slots[index].Activate(true, identifier, level, exp, face, bRequired);
        ++_count;
    }

    //##########################################################################
    public void ChangeLevel(int identifier, int level)
    {
        // Matches on identifier alone, inactive slots included, and stops at the first hit.
        foreach (PartySlotController slot in _slots) {
            if (slot.Identifier == identifier) {
                slot.ChangeLevel(level);
                break;
            }
        }
    }

    //##########################################################################
    public void Check(int identifier, bool bCheck)
    {
        foreach (PartySlotController slot in _slots) {
            if (slot.IsActivated && slot.Identifier == identifier) {
                // A checked character has been placed in a box, so its slot is disabled;
                // unchecking enables the slot again.
                slot.Enable(!bCheck);
                break;
            }
        }
    }

    //##########################################################################
    public void EnableImmediately(bool bEnabled)
    {
        this.gameObject.SetActive(bEnabled);
    }

    //##########################################################################
    public Player GetPrev(int identifier)
    {
        int index = 0;
        for (; index < _slots.Length; ++index) {
            if (_slots[index].IsActivated && _slots[index].Identifier == identifier) {
                break;
            }
        }
        if (index == _slots.Length) {
            return null;
        }

        // Searches backwards from the slot before the match, and only a match in slot 0 wraps,
        // starting at slot 11. With active slots 0, 1 and 2, asking for slot 0's character returns
        // slot 2's, and asking for slot 1's returns slot 0's.
        for (int i = (index == 0) ? _slots.Length - 1 : index - 1; i >= 0; --i) {
            if (_slots[i].IsActivated) {
                return Players.Instance[Players.Instance.FindByID(_slots[i].Identifier)];
            }
        }
        return null;
    }

    //##########################################################################
    public Player GetNext(int identifier)
    {
        int index = 0;
        for (; index < _slots.Length; ++index) {
            if (_slots[index].IsActivated && _slots[index].Identifier == identifier) {
                break;
            }
        }
        if (index == _slots.Length) {
            return null;
        }

        // The search starts after the match, or at slot 0 for a match in slot 11, and if that
        // first slot is inactive it restarts from 0, so the first active slot is returned. With
        // only slots 0 and 1 active, asking for slot 1's character returns slot 0's, and with only
        // slot 0 active it returns the same character.
        int start = (index == _slots.Length - 1) ? 0 : index + 1;
        start = (!_slots[start].IsActivated) ? 0 : start;
        for (int i = start; i < _slots.Length; ++i) {
            if (_slots[i].IsActivated) {
                return Players.Instance[Players.Instance.FindByID(_slots[i].Identifier)];
            }
        }
        return null;
    }

    //##########################################################################
    public new void Show(bool bShow)
    {
        base.Show(bShow);
    }
}

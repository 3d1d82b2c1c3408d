/*
 * Builds a character from an NPC definition looked up by id. Initialize loads the definition's
 * resources, instantiates its game object, fetches the NPCController and places the definition and
 * controller into CharInfo's character and vehicle slots. Unlike Enemy, it calls no base
 * Initialize and fills no skill or armed-vehicle slots.
 */
using UnityEngine;

public class NPC : CharInfo
{
    NPCController _controller = null;
    DefNPC _defNPC = null;

    public NPC()
    {
    }

    public NPCController Controller
    {
        get { return _controller; }
    }

    public DefNPC DefNPC
    {
        get { return _defNPC; }
    }

    /// <summary>
    /// Each failure returns false, but fields set by earlier steps stay assigned; for example,
    /// _defNPC is kept when LoadResource fails.
    /// </summary>
    public override bool Initialize(int id)
    {
        _defNPC = DefCharCon.Instance.FindNPC(id);

        if (_defNPC == null)
        {
            Debug.Log("Failed: _defNPC = DefCharCon.Instance.FindNPC(" + id + ")");
            return false;
        }

        if (!_defNPC.LoadResource())
        {
            Debug.Log("Failed: _defNPC.LoadResource()");
            return false;
        } // if (!_defNPC.LoadResource())

        _gameObject = _defNPC.Instantiate();

        if (_gameObject == null)
        {
            Debug.Log("Failed: _gameObject = _defNPC.Instantiate()");
            return false;
        }

        _controller = _gameObject.GetComponent<NPCController>();

        if (_controller == null)
        {
            Debug.Log("Failed: _controller = _gameObject.GetComponent<NPCController>()");
            return false;
        }

        _defChar = _defNPC;
        _vehicleController = _controller;

        return true;
    }

    /// <summary>
    /// Base cleanup runs first, then the definition reference is dropped.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        _defNPC = null;
    }
}

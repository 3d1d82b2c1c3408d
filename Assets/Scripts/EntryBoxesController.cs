/*
 * Holds the entry boxes of a deploy screen and moves players into them. Dropped faces are placed
 * by touch position, and filled boxes are copied into the platoon by index.
 */
using UnityEngine;

public class EntryBoxesController : MonoBehaviour
{
    [SerializeField] EntryBoxController[] _boxes;
    
    public EntryBoxesController(){}

    public void RegisterRequired(int index, Texture face, int identifier)
    {
        _boxes[index].RegisterRequired(face, identifier);
    }
    
    public bool Register(Texture face, int identifier)
    {
        // Takes the first box, skipping required ones, whose area holds the current main touch.
        // False means no box took the face.
        foreach(EntryBoxController box in _boxes){
            if(box.IsRequired) continue;
            if(box.Contains(TouchController.Instance.MainTouch.currentPos)){
                box.Register(face, identifier);
                return true;
            }
        }
        return false;
    }
    
    public bool SetPlatoonCon()
    {
        if(!PlatoonCon.Instance.New())
            return false;
        for(int i=0; i<_boxes.Length; i++){
            if(_boxes[i].Identifier != -1)
                PlatoonCon.Instance.Set(i, Players.Instance[Players.Instance.FindByID(_boxes[i].Identifier)]);
        }
        
        return true;
    }
    
    public int GetRegistrationCount()
    {
        int count = 0;
        foreach(EntryBoxController box in _boxes){
            if(box.Identifier != -1)
                count++;
        }
        return count;
    }
}

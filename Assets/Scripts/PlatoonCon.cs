/*
 * Keeps the current platoon as up to six Player references in a single instance, and writes or
 * reads it as a list of player IDs. The saved form is a count line followed by one ID per line,
 * for filled slots only. Loading in check mode only tests that the lines exist, without touching
 * the platoon.
 */
using UnityEngine;
using System.IO;

public class PlatoonCon
{
    Player[] _players;
    
    private PlatoonCon(){}
    private static PlatoonCon _instance = new PlatoonCon();
    public static PlatoonCon Instance{get{return _instance;}}
    public Player[] List{get{return _players;}}
    
    public bool New()
    {
        // Drops the old array so that each platoon starts empty.
        OnDestroy();
        _players = new Player[6];
    	if(_players == null){
    		Debug.Log("Failed: _players = new Player[6]");
    		return false;
    	}
        
        return true;
    }
    
    public void Set(int index, Player p)
    {
        _players[index] = p;
    }
    
    public void OnDestroy()
    {
        if(_players != null){
            for(int i=0; i<_players.Length; i++)
                _players[i] = null;
            _players = null;
        }
    }
    
    public void Save(StreamWriter writer)
    {
        int count = 0;
        for(int i=0; i<_players.Length; i++){
            if(_players[i] != null)
                count++;
        }
        writer.WriteLine(count);
        for(int i=0; i<_players.Length; i++){
            if(_players[i] != null)
                writer.WriteLine(_players[i].DefPlayer.ID);
        }
    }
    
    public bool Load(StreamReader reader, bool bOnlyCheck)
    {
        if(bOnlyCheck){
            if(!AppHelper.DoesHaveMoreData(reader, "PlatoonCon::count"))
                return false;
            int count = int.Parse(reader.ReadLine());
            for(int i=0; i<count; i++){
                if(!AppHelper.DoesHaveMoreData(reader, "PlatoonCon::playerID"))
                    return false;
                reader.ReadLine();
            }
        }
        else {
            // Unlike the check pass, this pass reads without testing for more lines. Players go to
            // indices from 0 in the order they were written.
            if(!New())
                return false;
            int count = int.Parse(reader.ReadLine());
            for(int i=0; i<count; i++){
                int id = int.Parse(reader.ReadLine());
                int index = Players.Instance.FindByID(id);
                if(index == -1){
                    Debug.Log("Failed: pi = Players.Instance.FindByID("+id+")");
                    return false;
                }
                // Each player's resources must load; otherwise loading stops with the slots filled
                // so far.
                if(!Players.Instance[index].LoadResources())
                    return false;
                Set(i, Players.Instance[index]);
            }
        }

        return true;
    }
}

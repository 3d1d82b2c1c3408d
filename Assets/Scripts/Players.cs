/*
 * Keeps one shared, fixed-size table of Player slots and routes lookups, lifetime calls, backups
 * and save data through it. Startup must run first, because it sizes the array from DefCharCon's
 * player count and every other member reads _players. Add and AddWithoutLoading fill the first
 * empty slot, or return the slot already holding that definition ID. The Find methods map an ID to
 * a slot index, with -1 meaning none. The broadcast methods skip empty slots, and the save and
 * load pair write the slot count followed by one entry per slot.
 */
using System.IO;
using UnityEngine;

public class Players {
	private bool _bInitialized;
	
	// ids of game objects handled by ControlTower
	private Player[] _players;
	
	//
	private Players() {}
	
	// singleton!
	private static Players _instance = new Players();
	
	public static Players Instance {
		get {
			return _instance;
		}
	}
	
	//
	public bool IsInitialized {
		get {
			return _bInitialized;
		}
	}
	
	public int Length {
		get {
			return _players.Length;
		}
	}
	
	public Player this [int i] {
		get {
			return _players[i];
		}
	}

	//
	public bool Startup() {
		if(!_bInitialized) {
			// Allocation happens only once, so a second call keeps the existing slots; capacity
			// never changes afterward.
			_players = new Player[DefCharCon.Instance.GetCount(CharDefs.Category.kPlayer)];
			if(null == _players) {
				Debug.Log("Failed: _players = new Player[" + DefCharCon.Instance.GetCount(CharDefs.Category.kPlayer) + "]");
				return false;
			}
			
			_bInitialized = true;
		}
		
		return true;
	}
	
	/// <summary>
	/// Scans in index order and stops at the first empty slot, where it creates and initializes a
	/// Player, or at the first slot whose definition ID equals id. Example with slots [id 3, empty,
	/// empty]: Add(3) returns 0, and Add(5) fills slot 1 and returns 1. With every slot full and no
	/// match, the loop runs out and the result is -1.
	/// </summary>
	public int Add(int id) {
		int i = 0;
		for(; i < _players.Length; i++)	 {
			if(null == _players[i]) {
				_players[i] = new Player();
				if(null == _players[i]) {
					Debug.Log("Failed: _players[" + i + "] = new Player()");
					return -1;
				}
					
				if(!_players[i].Initialize(id)) {
					Debug.Log("Failed: _players[" + i + "].Initialize("+ id + ")");
					return -1;
				}
				
				break;
			}
			else if(_players[i].DefPlayer.ID == id) {
				break;
			}
		}
		
		return i == _players.Length ? -1 : i;
	}
	
	public bool LoadAllResources() {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i] && _players[i].IsPartyMember) {
				// initalize resources
				if(!_players[i].LoadResources()) {
					Debug.Log("Failed: _players["+ i + "].LoadResources()");
					return false;
				}
				
				if(!_players[i].LoadSkillResources()) {
					Debug.Log("Failed: _players["+ i + "].LoadSkillResources()");
					return false;
				}
			}
		}
		
		return true;
	}
	
	public void ReleaseAllResources() {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i]) {
				_players[i].OnDestroy();
			}
		}
	}
	
	/// <summary>
	/// Same slot search as Add, but it initializes through InitializeWithoutLoading;
	/// LoadGeneralInfoAll uses it to place players read from saved data.
	/// </summary>
	public int AddWithoutLoading(int id) {
		int i = 0;
		for(; i < _players.Length; i++)	 {
			if(null == _players[i]) {
				_players[i] = new Player();
				if(null == _players[i]) {
					Debug.Log("Failed: _players[" + i + "] = new Player()");
					return -1;
				}
					
				if(!_players[i].InitializeWithoutLoading(id)) {
					Debug.Log("Failed: _players[" + i + "].Initialize("+ id + ")");
					return -1;
				}
				
				break;
			}
			else if(_players[i].DefPlayer.ID == id) {
				break;
			}
		}
		
		return i == _players.Length ? -1 : i;
	}
	
	public int FindByID(int id) {
		int index = 0;
		for(; index < _players.Length; index++) {
			if(null != _players[index] && _players[index].DefPlayer.ID == id) {
				break;
			}
		}
		
		return index == _players.Length ? -1 : index;
	}
	
	public int FindByObjID(int objID) {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i] && _players[i].ObjID == objID) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Unlike ReleaseAllResources, which only calls OnDestroy, this also empties every slot so Add
	/// can reuse them.
	/// </summary>
	public void Clear() {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i]) {
				_players[i].OnDestroy();
				_players[i] = null;
			}
		}
	}
	
	public void BackupAllStatus() {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i]) {
				_players[i].BackupStatusWithoutPos();
			}
		}
	}
	
	public void Backup() {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i]) {
				_players[i].Backup();
			}
		}
	}
	
	public void GoToPast() {
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i]) {
				_players[i].GoToPast();
			}
		}
	}
	
	public void SaveGeneralInfoAll(StreamWriter writer) {
		// Layout is a line with the slot count, then for each slot either that player's
		// SaveGeneralInfo output or a lone -1 line for an empty slot; LoadGeneralInfoAll reads the
		// first line of each entry as the player ID.
		writer.WriteLine(_players.Length);
		for(int i = 0; i < _players.Length; i++) {
			if(null != _players[i]) {
				_players[i].SaveGeneralInfo(writer);
			}
			else {
				writer.WriteLine(-1);
			}
		}
	}
	
	/// <summary>
	/// With bOnlyCheck set it reads the data only to validate it and changes no slots; otherwise it
	/// rebuilds slots from it. int.Parse throws on a line that is not a number.
	/// </summary>
	public bool LoadGeneralInfoAll(StreamReader reader, bool bOnlyCheck) {
		if(bOnlyCheck) {
			if(!AppHelper.DoesHaveMoreData(reader, "Players::count")) {
				return false;
			}
			int totalCount = int.Parse(reader.ReadLine());
			if(totalCount > _players.Length) {
				Debug.Log("Loading general informations failed: " + totalCount + " / " + _players.Length);
				return false;
			}
			
			for(int i = 0; i < totalCount; i++) {
				if(!AppHelper.DoesHaveMoreData(reader, "Players::playerID")) {
					return false;
				}
				int id = int.Parse(reader.ReadLine());
				if(id == -1) {
					continue;
				}
				
				if(null == DefCharCon.Instance.FindPlayer(id)) {
					Debug.Log("Failed: DefCharCon.Instance.FindPlayer("+ id + ")");
					return false;
				}
	
				if(!Player.CheckGeneralInfo(reader)) {
					return false;
				}
			}
		}
		else {
			// number of players
			int totalCount = int.Parse(reader.ReadLine());
			// This pass makes no DoesHaveMoreData or definition checks, so it relies on an earlier
			// check pass over the same data.
			for(int i = 0; i < totalCount; i++) {
				int id = int.Parse(reader.ReadLine());
				if(id == -1) {
					_players[i] = null;
				}
				else {
					int pos = AddWithoutLoading(id);
					if(pos == -1) {
						return false;
					}
	
					// AddWithoutLoading returns the slot it filled or found, which can differ from
					// i; the player is then also referenced from slot i, so the table follows the
					// saved order. With slots 0 to i-1 filled and slot i empty, pos equals i.
					_players[i] = _players[pos];
					
					_players[i].LoadGeneralInfo(reader);
				}
			}
		}
		
		return true;
	}
}

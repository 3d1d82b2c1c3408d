/*
 * Keeps a singleton list of the characters in play, each tied to a game object ID. Startup must
 * run first because Add, Find and Clear use the list it creates, and later calls to Startup do
 * nothing. Add builds or reuses a character and appends it, Find looks one up by object ID, and
 * Clear releases every entry.
 */
using UnityEngine;
using System.Collections.Generic;

//キャラクターコンテナ
public class CharCon
{
	private static CharCon _instance = new CharCon();
	private bool _bInitialized;
	private List<CharInfo> _characters;
	
	//シングルトン
	public static CharCon Instance { get { return _instance; } }

	private CharCon()
	{
	}
	
	public bool IsInitialized { get { return _bInitialized; } }
	
	public bool Startup()
	{
		if( !_bInitialized )
		{
			//キャラクターパラメータリストを生成する。
			_characters = new List<CharInfo>();
			if( _characters == null )
			{
				Debug.Log( "Failed: _characters = new List<CharInfo>()" );
				return false;
			}
			_bInitialized = true;
		}
		return true;
	}
	
	/// <summary>
	/// Players come from the Players store by character ID; a missing one is added there, and a
	/// present one has its resources reloaded. Enemies and NPCs are created fresh and initialized
	/// from charID. Any failure returns null and leaves the list unchanged.
	/// </summary>
	public CharInfo Add( CharDefs.Category charCategory, int charID, int objID )
	{		
		CharInfo charInfo = null;
		//プレイヤーキャラの場合は、他のセーブデータが食いつぶしている可能性があるので独立管理する。
		if( charCategory == CharDefs.Category.kPlayer )
		{
			int posParam = Players.Instance.FindByID( charID );
			if( posParam == -1 )
			{
				posParam = Players.Instance.Add( charID );
				if( posParam == -1 )
				{
					Debug.Log( "Could not add a player: " + charID );
					return null;
				}
			}
			else
			{
				if( !Players.Instance[posParam].LoadResources() ) return null;
			}
			charInfo = Players.Instance[posParam];
		}
		else
		{
			if( charCategory == CharDefs.Category.kEnemy )
			{
				charInfo = new Enemy();
				if( charInfo == null )
				{
					Debug.Log( "Failed: charInfo = new Enemy()" );
					return null;
				}
			}
			else if ( charCategory == CharDefs.Category.kNPC )
			{
				charInfo = new NPC();
				if( charInfo == null )
				{
					Debug.Log( "Failed: charInfo = new NPC()" );
					return null;
				}
			}
			if( !charInfo.Initialize( charID ) )
			{
				Debug.Log( "Failed: charInfo.Initialize(" + charID + ")" );
				return null;
			}
		}
		if( charInfo != null )
		{
			//ゲームオブジェクトとパラメータのIDを割り当てる。
			charInfo.ObjID = objID;
			_characters.Add( charInfo );
		}
		return charInfo;
	}
	
	/// <summary>
	/// Scans in insertion order, so with duplicate object IDs the earliest entry wins; null means
	/// no match.
	/// </summary>
	public CharInfo Find( int objID )
	{
		foreach( CharInfo charInfo in _characters )
			if( charInfo.ObjID == objID ) return charInfo;
		return null;
	}
	
	/// <summary>
	/// Each entry's OnDestroy runs before the list is emptied. The container stays initialized, so
	/// Add can be called again without Startup.
	/// </summary>
	public void Clear()
	{
		foreach( CharInfo charInfo in _characters ) charInfo.OnDestroy();
		_characters.Clear();
	}
}

/*
 * Keeps the battle turn order for all players and enemies in one list sorted by SequenceValue,
 * highest first. Startup or Load fills the list, DecideSequence adds a quickness-based charge and
 * sorts, and TurnOver sends the acting head to the back and re-sorts. DecideSequence, TurnOver and
 * Sync push the current order to TurnListController. GetCurrent reports the head only once its
 * value reaches 100, and Save and Load write and read the order as a count followed by kind and ID
 * line pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

//--------------------------------------------------
//
// BattleSequence
//
//--------------------------------------------------
public class BattleSequence
{
	//--------------------------------------------------
	//
	// fields
	//
	//--------------------------------------------------
	private List<UnitInfo>				_sequenceList;						// ソート前に開始値として足すこともできるように
	
	////////////////////////////////////////
	// サブ処理
	//------------------------------
	// 降順にソートする
	private void SortList()
	{
		// Exchange sort: each slot n is swapped with any later entry holding a strictly larger
		// value, leaving the list in descending order; the cost grows with the square of the
		// count.
		for( int n = 0; n < _sequenceList.Count; n++ )
		{
			for( int m = n + 1 ; m < _sequenceList.Count; m ++ )
			{
				if( _sequenceList[ n ].SequenceValue < _sequenceList[ m ].SequenceValue )
				{
					UnitInfo temp = _sequenceList[ n ];
					_sequenceList[ n ] = _sequenceList[ m ];
					_sequenceList[ m ] = temp;
				}
			}
		}
	}
	
	
	////////////////////////////////////////
	// publicメソッド
	//------------------------------
	// リストの確保とキャラのチャージ時間の初期化を行う
	public bool Startup( List<Player> players, List<Enemy> enemies )
	{
		_sequenceList				= new List<UnitInfo>( 64 );
		if( _sequenceList == null )
		{
			Debug.Log( "Failed: _sequenceList = new List<UnitInfo>(64)" );
			return false;
		}
		
		// Players go in before enemies, which is the order the first sort starts from.
		foreach( Player player in players )
		{
			_sequenceList.Add( player );
		}
		foreach( Enemy enemy in enemies )
		{
			_sequenceList.Add( enemy );
		}
		
		return true;
	}
	//----------
	// 最初にどちらが先かを決定する
	public void DecideSequence()
	{
		// 素早さに従ってチャージ時間を増やす
		for ( int counter = 0; counter < _sequenceList.Count; counter ++ )
		{
			int temp							= _sequenceList[ counter ].GetCurrentAbility( Ability.Kind.kQuickness );
			// Integer math: quickness 50 adds 2500 / 1000 = 2, while any quickness below 32 adds
			// 0.
			_sequenceList[ counter ].SequenceValue	+= temp * temp / 1000;
		}
	
		SortList();
		
		// ターンリストへ反映させる
		TurnListController.Instance.SyncWithSequence( _sequenceList );
	}
	//----------
	// 行動済みか
	public UnitInfo GetCurrent()
	{
		// Relies on the list being sorted so the head holds the highest value; e.g. 120 at the
		// head returns that unit, 95 returns null. The list must not be empty.
		return ( _sequenceList[ 0 ].SequenceValue >= 100 ) ? _sequenceList[ 0 ] : null;
	}
	//----------
	// 任意の要素を得る
	public UnitInfo Get( int index )
	{
		// Returns null for an index past the end, e.g. index 3 in a three-unit list.
		return ( index >= _sequenceList.Count ) ? null : _sequenceList[ index ];
	}
	//----------
	// ターンを渡す
	public void TurnOver()
	{
		// SequenceValue is not changed here; the head moves to the back and the re-sort then
		// decides where it settles.
		UnitInfo oldUnit = _sequenceList[ 0 ];
		_sequenceList.RemoveAt( 0 );
		_sequenceList.Add( oldUnit );
		
		SortList();
		
		// ターンリストへ反映させる
		TurnListController.Instance.SyncWithSequence( _sequenceList );
	}
	//----------
	// ターンリストと連携させる
	public void Sync()
	{
		// ターンリストへ反映させる
		TurnListController.Instance.SyncWithSequence( _sequenceList );
	}
	//----------
	// 死などしてしまった場合に要素を削除する
	public void Remove( UnitInfo unit )
	{
		// Removing a unit that is not in the list leaves the list unchanged.
		_sequenceList.Remove( unit );
	}
	//----------
	// シーン移動時に全員消す
	public void OnDestroy()
	{
		_sequenceList.Clear();
		// After this, Startup or Load must run again before any other call.
		_sequenceList = null;
	}
	//-------------------------
	// 保存・読み込み処理
	public void Save( StreamWriter writer )
	{
		writer.WriteLine( _sequenceList.Count );
		foreach ( UnitInfo ui in _sequenceList )
		{
			// Kind 0 marks a player, saved by its DefChar.ID; every other unit is saved by its
			// ObjID.
			writer.WriteLine( ( ui is Player ) ? 0 : 1 );
			writer.WriteLine( ( ui is Player ) ? ui.DefChar.ID : ui.ObjID );
		}
	}
	public static bool Check( StreamReader reader )
	{
		if ( !AppHelper.DoesHaveMoreData( reader, "BattleSequence::count" ) ) return false;
		
		// Two lines per unit, so a count of 3 means 6 more lines; each is read and discarded,
		// which advances the reader past this block.
		int max = int.Parse( reader.ReadLine() ) * 2;
		for ( int i = 0; i < max; i ++ )
		{
			if ( !AppHelper.DoesHaveMoreData( reader, i % 2 == 0 ? "BattleSequence::unitKind" + i : "BattleSequence::unitID" + i ) )
				return false;
			else
				reader.ReadLine();
		}
		
		return true;
	}
	public bool Load( StreamReader reader, List<Player> players, List<Enemy> enemies )
	{
		_sequenceList				= new List<UnitInfo>( 64 );
		if( _sequenceList == null )
		{
			Debug.Log( "Failed: _sequenceList = new List<UnitInfo>(64)" );
			return false;
		}
	
		// Parsed without presence checks, so int.Parse throws on a missing or non-numeric line;
		// Check walks the same layout and only confirms that each line exists.
		int num						= int.Parse( reader.ReadLine() );
		for ( int i = 0; i < num; i ++ )
		{
			int kind				= int.Parse( reader.ReadLine() );
			int id					= int.Parse( reader.ReadLine() );
			
			// Every unit whose ID matches is added, an ID that matches nothing adds no entry, and
			// any kind other than 0 is looked up among the enemies.
			if ( kind == 0 )
			{
				foreach( Player player in players )
				{
					if ( player.DefChar.ID == id )
					{
						_sequenceList.Add( player );
					}
				}
			}
			else
			{
				foreach( Enemy enemy in enemies )
				{
					if ( enemy.ObjID == id )
					{
						_sequenceList.Add( enemy );
					}
				}
			}
		}
		
		return true;
	}
}

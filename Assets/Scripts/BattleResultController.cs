/*
 * Shows a battle result panel whose image comes from _textures, index 0 for a victory and index 1
 * for a defeat.
 */
using UnityEngine;

public class BattleResultController : SlidingController
{
	private static BattleResultController _instance;
	[SerializeField]
	private GUITexture _result;
	[SerializeField]
	private Texture[] _textures;
	
	public static BattleResultController Instance
	{
		get{ return _instance; }
	}
	
	private void Awake()
	{
		_instance = this;
	}
	
	public void Show( bool bShow, bool bVictory )
	{
		// Only a show request swaps the image, so hiding keeps the last one.
		if( bShow ) _result.texture = bVictory ? _textures[0] : _textures[1];
		Show( bShow );
	}
}

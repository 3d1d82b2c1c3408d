/*
 * Abstract base for a game character that holds a DefChar, a GameObject and a VehicleController
 * reference. Subclasses fill these in Initialize, and OnDestroy releases them.
 */
using UnityEngine;
using System;

///////////////////////////////////////////////////////////////////////////////
// CharInfo.cs
///////////////////////////////////////////////////////////////////////////////
public abstract class CharInfo {
	protected int				_objID;
	protected GameObject		_gameObject;
	protected VehicleController	_vehicleController;
	protected DefChar			_defChar;
	
	// Properties ..............................................................
	public int ObjID {
		get { return _objID; }
		set { _objID = value; }
	}
	
	public VehicleController VehicleController {
		get { return _vehicleController; }
	}
	
	public DefChar DefChar {
		get { return _defChar; }
	}
	
	// Methods .................................................................
	public virtual void OnDestroy() {
		///////////////////////////////////////////////////////////////////////
		// _defChar 객체의 파괴를 지시한다.
		if ( _defChar != null ) {
			// Each field is set to null after release, so calling OnDestroy a second time skips
			// objects that are already gone.
			_defChar.ReleaseResource();
			_defChar = null;
		}
		
		// 캐릭터 본인의 파괴를 지시한다.
		if ( _gameObject != null ) {
			// DestroyImmediate removes the object at once instead of at the end of the frame.
			UnityEngine.Object.DestroyImmediate( _gameObject );
			_gameObject = null;
		}
		
		// 참조하던 컨트롤러의 참조를 지운다.
		_vehicleController = null;
	}
	
	/// <summary>
	/// Subclasses set up the character for the given id and report the outcome through the bool
	/// result.
	/// </summary>
	public abstract bool Initialize( int id );
}

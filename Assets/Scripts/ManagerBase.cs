/*
 * Provides the scene managers with the per-frame OnUpdate state delegate and the back-key quit
 * prompt; each manager calls CheckAndroidQuit from its Update.
 */
using UnityEngine;

public class ManagerBase : MonoBehaviour
{
	#region Field

	protected OnWhateverDelegate OnUpdate;
	
	protected bool _bQuit;
	protected float _quitTime;
	#endregion
	
	
	
	
	
	#region Member Function

	protected void CheckAndroidQuit()
	{
		if (_bQuit)
		{
			if (Time.time >= _quitTime)
			{
				_bQuit = false;
				Application.Quit();
			}
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Time.timeScale = 0f;

				ConfirmBoxController.Instance.OnButtonCallback = OnAndroidQuitMessageButton;
				
				ConfirmBoxController.Instance.ShowImmediately(ControlTower.Instance.AndroidQuitMessage, true);
			}
		}
	}
	
	
	protected void OnApplicationPause(bool bPasued)
	{
		
	}
	
	
	private void OnAndroidQuitMessageButton(int index)
	{
		if (index == 0)
		{
			_bQuit = true;
			// timeScale is set back to 1 next, and Application.Quit then runs on the first
			// CheckAndroidQuit call at least 0.1 seconds later.
			_quitTime = Time.time + 0.1f;
			
			Time.timeScale = 1f;

			TouchController.Instance.IsLocked = true;
			
			OnUpdate = null;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}




	#endregion
}

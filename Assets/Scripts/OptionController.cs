/*
 * An options panel with six switches (BGM, sound, frame rate, HDR, obstacle shader and obstacle
 * transparency) and a close button. Show(true, caller) sets each switch from GameSettings and
 * stores who opened the panel. Each switch change writes GameSettings at once, plays a click when
 * the value really changed, and applies the effect. Closing saves GameSettings, then either turns
 * the map menu back on (caller 0) or re-enables the title screen (caller 1).
 */
using UnityEngine;

public class OptionController : MonoBehaviour
{
	private static OptionController _instance;
	
	[SerializeField]
	private GUITextureSwitchController _bgm;
	[SerializeField]
	private GUITextureSwitchController _sound;
	[SerializeField]
	private GUITextureSwitchController _fps;
	[SerializeField]
	private GUITextureSwitchController _hdr;
	[SerializeField]
	private GUITextureSwitchController _shader;
	[SerializeField]
	private GUITextureSwitchController _transparency;
	[SerializeField]
	private GUITextureButtonController _quit;
	[SerializeField]
	private AudioClip _buttonSound1;
	[SerializeField]
	private AudioClip _buttonSound2;
	
	// 0: 맵
	// 1: 타이틀
	private int _caller;

	public static OptionController Instance { get { return _instance; } }
	public bool IsPresent { get { return gameObject.activeSelf; } }

	void Awake()
	{
		_instance = this;

		_bgm.OnSelectedCallback = new OnSelectedDelegate(OnSelectSwitch);
		_sound.OnSelectedCallback = new OnSelectedDelegate(OnSelectSwitch);
		_fps.OnSelectedCallback = new OnSelectedDelegate(OnSelectSwitch);
		_hdr.OnSelectedCallback = new OnSelectedDelegate(OnSelectSwitch);
		_shader.OnSelectedCallback = new OnSelectedDelegate(OnSelectSwitch);
		_transparency.OnSelectedCallback = new OnSelectedDelegate(OnSelectSwitch);
		_quit.OnSelectedCallback = new OnSelectedDelegate(OnClose);
		
		// The panel is made inactive after its callbacks are wired; Show(true, caller) activates
		// it.
		gameObject.SetActive(false);
	}
	
	private void OnSelectSwitch(object sender)
	{
		if (sender == _bgm)
		{
			// For BGM, sound and transparency, switch index 0 means on and 1 means off.
			if (GameSettings.IsPlayingBGM != (_bgm.SelectedIndex == 0))
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
			
			GameSettings.IsPlayingBGM = _bgm.SelectedIndex == 0;
			if (GameSettings.IsPlayingBGM)
			{
				SoundCon.Instance.PlayBGM();
			}
			else
			{
				SoundCon.Instance.StopBGM();
			}
		}
		else if (sender == _sound)
		{
			// This first click fires only when sound is currently off and is being turned on. The
			// check after the new value is stored fires on any change.
			if (GameSettings.IsPlayingSound != (_sound.SelectedIndex == 0) && !GameSettings.IsPlayingSound)
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
			
			bool isPlayingSoundBackup = GameSettings.IsPlayingSound;
			GameSettings.IsPlayingSound = _sound.SelectedIndex == 0;
			if (isPlayingSoundBackup != GameSettings.IsPlayingSound)
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
		}
		else if (sender == _fps)
		{
			int fpsBackup = GameSettings.FPS;
			// Index 0 selects 60 frames per second and any other index selects 30.
			GameSettings.FPS = (_fps.SelectedIndex == 0) ? 60 : 30;
			if (fpsBackup != GameSettings.FPS)
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
		}
		else if (sender == _hdr)
		{
			int hdrBackup = GameSettings.HDR;
			// The setting and the switch index run in opposite directions: index 0 gives HDR 2,
			// index 1 gives 1, and index 2 gives 0.
			GameSettings.HDR = 2 - _hdr.SelectedIndex;
			if (hdrBackup != GameSettings.HDR)
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
			
			// The cameras are updated only when the panel was opened from the map; from the title
			// they are left alone.
			if (_caller == 0)
			{
				FightCamController.Instance.SetHDR();
				CameraController.Instance.SetHDR();
			}
		}
		else if (sender == _shader)
		{
			if (GameSettings.ObstacleShader != _shader.SelectedIndex)
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
			
			GameSettings.ObstacleShader = _shader.SelectedIndex;
			// The obstacle material depends on both switches. Transparency on gives TRANSPARENCY;
			// with it off, the TRANSPARENCY shader gives ALPHA and any other shader gives
			// IGNORE_DEPTH. The transparency branch below follows the same rule.
			if (GameSettings.DoesObstacleHaveTransparency)
			{
				MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.TRANSPARENCY);
			}
			else
			{
				if (GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY)
				{
					MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.ALPHA);
				}
				else
				{
					MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
				}
			}
		}
		else if (sender == _transparency)
		{
			if (GameSettings.DoesObstacleHaveTransparency != (_transparency.SelectedIndex == 0))
			{
				SoundCon.Instance.PlaySound(_buttonSound1);
			}
			
			GameSettings.DoesObstacleHaveTransparency = _transparency.SelectedIndex == 0;
			if (GameSettings.DoesObstacleHaveTransparency)
			{
				MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.TRANSPARENCY);
			}
			else
			{
				if (GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY)
				{
					MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.ALPHA);
				}
				else
				{
					MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
				}
			}
		}
	}
	
	private void OnClose(object sender)
	{
		// The close click plays only when sound is on.
		if (GameSettings.IsPlayingSound)
		{
			SoundCon.Instance.PlaySound(_buttonSound2);
		}
		
		GameSettings.Save();
		// The 0 passed here has no effect when hiding; the caller stored when the panel was opened
		// decides what is re-enabled.
		Show(false, 0);
	}
	
	// -----------------------------------------------
	
	public void Show(bool bShow, int caller)
	{
		gameObject.SetActive(bShow);
		if (bShow)
		{
			_bgm.SelectedIndex = GameSettings.IsPlayingBGM ? 0 : 1;
			_sound.SelectedIndex = GameSettings.IsPlayingSound ? 0 : 1;
			_fps.SelectedIndex = (GameSettings.FPS == 60) ? 0 : 1;
			_hdr.SelectedIndex = 2 - GameSettings.HDR;
			_shader.SelectedIndex = GameSettings.ObstacleShader;
			_transparency.SelectedIndex = GameSettings.DoesObstacleHaveTransparency ? 0 : 1;
			_caller = caller;
		}
		else
		{
			// Caller 0 turns the condition panel and menu buttons back on, undoing the options
			// case in MenuController. Caller 1 re-enables the title screen. Any other value
			// re-enables nothing.
			if (_caller == 0)
			{
				ConditionController.Instance.EnableImmediately(true);
				MenuController.Instance.EnableImmediately(true);
			}
			else if (_caller == 1)
			{
				TitleController.Instance.EnableAll(true);
				TitleController.Instance.HideAll(false);
			}
		}
	}
}

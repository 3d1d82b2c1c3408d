using UnityEngine;
using System.IO;

/// <summary>
/// Title menu in the "Title" UI prefab. Its buttons report their index to SSManager: 0 continue,
/// 1 new game, 2 tutorial, 3 load, 4 store; the options button opens OptionController itself.
/// </summary>
public class TitleController : MonoBehaviour
{
	#region Field
	/// <summary>
	/// The continue files the scenes write on pause or quit, found in the documents folder.
	/// </summary>
	private static readonly string[] CONTINUE_FILE_NAMES = {	"ContinueGame.dat",
																"ContinueDeploy.dat",
																"ContinueCutScene.dat",
																"ContinueEndingScene.dat" };

	private static TitleController _instance;

	[SerializeField]
	private GUITextureButtonController[] _buttons;
	[SerializeField]
	private GUITextureButtonController _option;
	[SerializeField]
	private AudioClip _buttonSound;

	private OnButtonDelegate OnButton;
	private string _continueFileName;
	#endregion

	public static TitleController Instance { get { return _instance; } }
	public OnButtonDelegate OnButtonCallback { set { OnButton = value; } }
	public string ContinueFileName { get { return _continueFileName; } }





	#region Member Function
	void Awake()
	{
		// When several continue files are left, the newest one is the last scene played.
		_continueFileName = string.Empty;
		System.DateTime newest = System.DateTime.MinValue;
		foreach (string fileName in CONTINUE_FILE_NAMES)
		{
			string path = AppHelper.GetDocumentsPath() + fileName;
			if (File.Exists(path) && File.GetLastWriteTime(path) > newest)
			{
				newest = File.GetLastWriteTime(path);
				_continueFileName = fileName;
			}
		}

		foreach (GUITextureButtonController button in _buttons)
		{
			button.OnSelectedCallback = new OnSelectedDelegate(OnSelected);
		}
		_option.OnSelectedCallback = new OnSelectedDelegate(OnSelectOption);

		_instance = this;
	}

	void Start()
	{
		EnableAll(true);
	}

	private void OnSelected(object sender)
	{
		int index = 0;
		for (; index < _buttons.Length; index++)
		{
			if (_buttons[index] == sender)
				break;
		}

		if (index < _buttons.Length)
		{
			SoundCon.Instance.PlaySound(_buttonSound);

			if (OnButton != null) OnButton(index);
		}
	}

	private void OnSelectOption(object sender)
	{
		SoundCon.Instance.PlaySound(_buttonSound);

		// OptionController gives the title back with EnableAll(true) and HideAll(false) on close.
		EnableAll(false);
		HideAll(true);
		OptionController.Instance.Show(true, 1);
	}

	/// <summary>
	/// The continue button stays disabled while there is no continue file.
	/// </summary>
	public void EnableAll(bool bEnabled)
	{
		foreach (GUITextureButtonController button in _buttons)
		{
			button.IsDisabled = !bEnabled;
		}
		_buttons[0].IsDisabled = !bEnabled || _continueFileName == string.Empty;
		_option.IsDisabled = !bEnabled;
	}

	/// <summary>
	/// Hides the title buttons while another panel (save slots, store, options) covers the title.
	/// </summary>
	public void HideAll(bool bHidden)
	{
		foreach (GUITextureButtonController button in _buttons)
		{
			button.IsHidden = bHidden;
		}
		_option.IsHidden = bHidden;
	}
	#endregion
}

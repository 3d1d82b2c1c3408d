using UnityEngine;

/// <summary>
/// Dim backdrop behind the in-game menu. FadeOut darkens the screen while the menu opens; FadeIn
/// clears it and deactivates the backdrop, as FIOController fades its overlay.
/// </summary>
public class MenuBackController : MonoBehaviour
{
	#region Field
	private GUITexture _guiTexture;
	/// <summary>
	/// 0 idle, 1 fading in toward clear, 2 fading out to half darkness.
	/// </summary>
	private int _fadeState;
	private float _speed = 3f;
	#endregion





	#region Member Function
	void Awake()
	{
		// Without a GUITexture of its own, a white texture is made so color alone tints it.
		_guiTexture = guiTexture;
		if (_guiTexture == null)
		{
			_guiTexture = gameObject.AddComponent<GUITexture>();
			if (_guiTexture == null)
			{
				AppHelper.Quit("Failed: _guiTexture = gameObject.AddComponent<GUITexture>()");
				return;
			}

			Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			for (int i = 0; i < tex.height; i++)
			{
				for (int j = 0; j < tex.width; j++)
					tex.SetPixel(j, i, Color.white);
			}
			tex.Apply();
			_guiTexture.texture = tex;
		}
		_guiTexture.pixelInset = new Rect(-(Screen.width * 0.5f), -(Screen.height * 0.5f), Screen.width, Screen.height);
		_guiTexture.color = new Color(0, 0, 0, 0);
	}

	void Start()
	{
		// Starts cleared until the menu opens.
		if (_fadeState == 0)
			gameObject.SetActive(false);
	}

	void Update()
	{
		if (_fadeState == 1)
		{
			Color color = _guiTexture.color;
			color.a -= _speed * Time.deltaTime;
			if (color.a <= 0)
			{
				color.a = 0;
				_fadeState = 0;
				_guiTexture.color = color;
				gameObject.SetActive(false);
				return;
			}
			_guiTexture.color = color;
		}
		else if (_fadeState == 2)
		{
			Color color = _guiTexture.color;
			color.a += _speed * Time.deltaTime;
			if (color.a >= 0.5f)
			{
				color.a = 0.5f;
				_fadeState = 0;
			}
			_guiTexture.color = color;
		}
	}

	public void FadeIn()
	{
		_fadeState = 1;
	}

	public void FadeOut()
	{
		// Activated first, since Update does not run on an inactive object.
		gameObject.SetActive(true);
		_fadeState = 2;
	}
	#endregion
}

/*
 * Scales the GUITexture inset on awake so the image covers the whole screen with its aspect ratio
 * kept, then centres it on the object's position.
 */
using UnityEngine;

public class TitleBackController : MonoBehaviour
{	
	void Awake()
	{
		GUITexture texture = guiTexture;

		if (texture != null)
		{
			Rect rect = texture.pixelInset;

			// Height is fitted first, then width, e.g. 800x600 on a 1024x768 screen becomes
			// 1024x768 at -512, -384.
			if (rect.height < Screen.height)
			{
				float scale = Screen.height / rect.height;
				rect.height = Screen.height;
				rect.width = Mathf.Round(rect.width * scale);
			}

			if (rect.width < Screen.width)
			{
				float scale = Screen.width / rect.width;
				rect.width = Screen.width;
				rect.height = Mathf.Round(rect.height * scale);
			}

			rect.x = -rect.width * 0.5f;
			rect.y = -rect.height * 0.5f;
			texture.pixelInset = rect;
		}
	}
}

/*
 * Animates a flipbook of textures on the renderer's shared material. Start shows the first frame,
 * then InvokeRepeating calls NextFrame every 1/_fps seconds, and the index wraps to 0 after the
 * last texture.
 */
using UnityEngine;

public class AnimatedTextureController : MonoBehaviour
{
    // animation fps
    [SerializeField] private float			_fps = 30;
    [SerializeField] private Texture[]		_frames;
    
	int _frameIndex;
	Material _material;

	void Start()
	{
		if (renderer != null)
		{
			_material = renderer.sharedMaterial;
		}
		
		NextFrame();
		// Because the shared material is changed, every object using that material shows the same
		// frame.
		InvokeRepeating("NextFrame", 1 / _fps, 1 / _fps);
	}

	void NextFrame()
	{
		if (_material != null)
		{
			_material.mainTexture = _frames[_frameIndex];
			_frameIndex++;
			_frameIndex = _frameIndex >= _frames.Length ?
						  0 : _frameIndex;
		}
	}
}

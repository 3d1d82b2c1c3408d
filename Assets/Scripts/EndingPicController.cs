/*
 * Shows an ending picture under a cover texture and fades them out across frames. Show(index)
 * loads a picture and its cover for the current resolution, centres both, sets them half-bright
 * and half-transparent, and starts the cover fade; Show(-1) asks for the picture to fade as well.
 * Update drives this through _turn: 1 fades only the cover, 2 fades the cover and then the
 * picture, and 0 is idle.
 */
using UnityEngine;

public class EndingPicController : MonoBehaviour
{
	private static EndingPicController _instance;

	[SerializeField]
	private GUITexture _pic;
	[SerializeField]
	private GUITexture _cover;

	private int _turn;

	public static EndingPicController Instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (_turn == 1 || _turn == 2)
		{
			if (_cover.color.a > 0f)
			{
				Color color = _cover.color;
				// Alpha drops by one unit per second, so the 0.5 alpha set in Show is gone in
				// about half a second.
				color.a -= 1f * Time.deltaTime;
				color.a = color.a < 0f ? 0f : color.a;
				_cover.color = color;
				if (color.a == 0f)
				{
					_cover.enabled = false;
					// In state 2 the state is kept, so the picture fade below can still run.
					if (_turn == 1) _turn = 0;
				}
			}
		}
		if (_turn == 2)
		{
			if (_pic.color.a > 0f)
			{
				Color color = _pic.color;
				color.a -= 1f * Time.deltaTime;
				color.a = color.a < 0f ? 0f : color.a;
				_pic.color = color;
				if (color.a == 0f)
				{
					_pic.enabled = false;
					_pic.texture = null;
					_cover.texture = null;
					// After the picture has faded out, both textures are dropped and the
					// controller goes idle.
					_turn = 0;
				}
			}
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void Show(int index)
	{
		if (index == -1)
		{
			// The final fade starts only while a picture is shown; otherwise Show(-1) does
			// nothing.
			if (_pic.enabled) _turn = 2;
		}
		else
		{
			_pic.texture = Resources.Load("Textures/EndingPic/" + ControlTower.Instance.ResolutionName + "/" + index) as Texture;
			_cover.texture = Resources.Load("Textures/EndingPic/" + ControlTower.Instance.ResolutionName + "/" + index + "C") as Texture;
			
			// If either texture fails to load, nothing is shown and _turn keeps its previous
			// value.
			if (_pic.texture != null && _cover.texture != null)
			{
				float width = _pic.texture.width;
				float height = _pic.texture.height;
				// Centres the texture at its full size.
				_pic.pixelInset = new Rect(-width * 0.5f, -height * 0.5f, width, height);
				
				width = _pic.texture.width;
				height = _pic.texture.height;
				_cover.pixelInset = new Rect(-width * 0.5f, -height * 0.5f, width, height);
				
				_pic.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				_cover.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				
				_pic.enabled = true;
				_cover.enabled = true;
				
				_turn = 1;
			}
		}
	}
}

/*
 * Drives a full-screen tinted overlay used for screen fades. The fade methods set a color, a speed
 * and a mode in _flag. Update then steps the alpha each frame until the mode's target is reached
 * and resets _flag to 0. Fading in ends with the overlay hidden, while fading out stops at a
 * partial alpha and calls the one registered callback. The Is... queries read _flag and the
 * overlay's enabled state, so other scripts can poll for a finished fade.
 */
using UnityEngine;

public class FIOController : MonoBehaviour
{
    static FIOController _instance;
    OnWhateverDelegate OnFadeOut;

    GUITexture _guiTexture;
    /// <summary>
    /// 0 is idle, 1 moves alpha down to 0, 2 moves alpha up to 0.5, and 3 moves alpha up to 0.4.
    /// </summary>
    int _flag;
    /// <summary>
    /// Alpha change per second; at 3, a fade from 0 to 0.5 takes about a sixth of a second.
    /// </summary>
    float _speed;
    
    public FIOController(){}
    public static FIOController Instance{get{return _instance;}}
    public OnWhateverDelegate OnFadeOutCallback{set{OnFadeOut = value;}}

    void Start()
    {
        _guiTexture = guiTexture;
        if(_guiTexture == null){
            _guiTexture = gameObject.AddComponent<GUITexture>();
            if(_guiTexture == null){
                AppHelper.Quit("Failed: _guiTexture = gameObject.AddComponent<GUITexture>()");
                return;
            }

            // With no texture, a 2x2 white texture is built so that the overlay color alone
            // decides the tint.
            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            for(int i=0; i<tex.height; i++){
                for(int j=0; j<tex.width; j++)
                    tex.SetPixel(j, i, Color.white);
            }
            tex.Apply();
            _guiTexture.texture = tex;
        }
        // Sized to the full screen and offset by half of it in each direction, so it is centered
        // on the GUITexture's position.
        _guiTexture.pixelInset = new Rect(-(Screen.width * 0.5f),
                                          -(Screen.height * 0.5f),
                                                Screen.width,
                                                Screen.height);
        _guiTexture.color = new Color(0, 0, 0, 0);
        _guiTexture.enabled = false;
        // Instance stays null until Start has run, and also stays null if the component could not
        // be added.
        _instance = this;
    }
    
    // Update is called once per frame
    void Update()
    {
        if(_flag == 1){
            Color color = _guiTexture.color;
            color.a -= _speed * Time.deltaTime;
            if(color.a <= 0){
                color.a = 0;
                _flag = 0;
                _guiTexture.enabled = false;
            }
            _guiTexture.color = color;
        }
        else if(_flag == 2){
            Color color = _guiTexture.color;
            color.a += _speed * Time.deltaTime;
            if(color.a >= 0.5f){
                color.a = 0.5f;
                _flag = 0;
                if(OnFadeOut != null)
                    OnFadeOut();
            }
            _guiTexture.color = color;
        }
        else if(_flag == 3){
            Color color = _guiTexture.color;
            color.a += _speed * Time.deltaTime;
            if(color.a >= 0.4f){
                color.a = 0.4f;
                _flag = 0;
                if(OnFadeOut != null)
                    OnFadeOut();
            }
            _guiTexture.color = color;
        }
    }
    
    public void FadeIn()
    {
        if(!_guiTexture.enabled){
            _guiTexture.enabled = true;
            _guiTexture.color = new Color(0, 0, 0, 0);
        }
        _speed = 3;
        _flag = 1;
    }
    
    public void FadeOut()
    {
        _guiTexture.enabled = true;
        // Only the color changes, not the alpha, so a fade out continues from the current
        // darkness.
        _guiTexture.color = new Color(0, 0, 0, _guiTexture.color.a);
        _speed = 3;
        _flag = 2;
    }
    
    public void HalfFadeOut()
    {
        _guiTexture.enabled = true;
        _guiTexture.color = new Color(0, 0, 0, _guiTexture.color.a);
        _speed = 3;
        _flag = 3;
    }
    
    public void WhiteFadeIn(float speed)
    {
        if(!_guiTexture.enabled){
            _guiTexture.enabled = true;
            _guiTexture.color = new Color(1, 1, 1, _guiTexture.color.a);
        }
        _speed = speed;
        _flag = 1;
    }
    
    public void WhiteFadeOut(float speed)
    {
        _guiTexture.enabled = true;
        _guiTexture.color = new Color(1, 1, 1, _guiTexture.color.a);
        _speed = speed;
        _flag = 2;
    }
    
    public bool IsFadeOut()
    {
        // Reads as _flag == 2 || (_flag == 0 && enabled): true while fading out, or once the
        // overlay rests shown.
        return _flag == 2 || _flag == 0 && _guiTexture.enabled;
    }
    
    public bool IsFadeOutCompleted()
    {
        return _flag == 0 && _guiTexture.enabled;
    }
    
    public bool IsFadeIn()
    {
        return _flag == 0 && !_guiTexture.enabled;
    }
    
    public void FadeOutImmediately()
    {
        _guiTexture.color = new Color(0, 0, 0, 1.5f);
        _guiTexture.enabled = true;
    }
}

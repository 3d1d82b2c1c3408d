/*
 * Cycles the scene fog color through _fogColors. Each of red, green and blue steps toward the
 * current target by _fogColorChangeDamping per second. Once all three match, the target advances,
 * wrapping back to the first color. SetFog switches fog off, or on with a fixed linear range.
 */
using UnityEngine;

public class FogController : MonoBehaviour
{
    private static FogController _instance;
    public static FogController Instance { get { return _instance; } }

    [SerializeField]
    private Color[] _fogColors;
    private int _fogColorIndex;
    private Color _currentFogColor;

    [SerializeField]
    private float _fogColorChangeDamping = 0.1f;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        _fogColorIndex = 0;
        // Needs at least one color, because an empty array throws here.
        RenderSettings.fogColor = _fogColors[_fogColorIndex];
        _currentFogColor = _fogColors[_fogColorIndex];
    }

    private void Update()
    {
        // With a single color, the fog keeps the color set in Start.
        if (_fogColors.Length > 1)
        {
            bool bChangeColor = true;
            // Only channels 0 to 2 are stepped, so alpha never changes.
            for (int i = 0; i < 3; i++)
            {
                if (_currentFogColor[i] != _fogColors[_fogColorIndex][i])
                {
                    if (_currentFogColor[i] < _fogColors[_fogColorIndex][i])
                    {
                        _currentFogColor[i] += Time.deltaTime * _fogColorChangeDamping;
                        // Clamping to the target stops overshoot, so the exact equality test can
                        // succeed. For example, at 0.1 per second, a channel moving from 0.2 to
                        // 0.5 takes about 3 seconds.
                        _currentFogColor[i] = (_currentFogColor[i] > _fogColors[_fogColorIndex][i]) ? _fogColors[_fogColorIndex][i] : _currentFogColor[i];
                    }
                    else
                    {
                        _currentFogColor[i] -= Time.deltaTime * _fogColorChangeDamping;
                        _currentFogColor[i] = (_currentFogColor[i] < _fogColors[_fogColorIndex][i]) ? _fogColors[_fogColorIndex][i] : _currentFogColor[i];
                    }
                    bChangeColor = false;
                }
            }

            if (bChangeColor == true)
            {
                _fogColorIndex++;

                // Wraps to the first color after the last one, and the new target takes effect
                // from the next Update.
                _fogColorIndex = (_fogColorIndex >= _fogColors.Length) ? 0 : _fogColorIndex;
            }


            RenderSettings.fogColor = _currentFogColor;
        }
    }
    
    public void SetFog(bool bFog)
    {
        RenderSettings.fog = bFog;

        if (bFog == true)
        {
            RenderSettings.fogMode = FogMode.Linear;

            RenderSettings.fogStartDistance = 0;

            RenderSettings.fogEndDistance = 50;
        }
    }
}

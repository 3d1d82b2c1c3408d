/*
 * Projects a spinning circle texture onto a board cell. Show either places the projector 10 units
 * above the unit's cell centre with a texture chosen by index, or deactivates the object. Update
 * turns it about the vertical at 180 degrees per second, one full turn every two seconds.
 */
using UnityEngine;

// magic circle. (있는 쇼)
// *주의 : FightBoardController가 생성, 파괴 해준다.
public class MagicCircleController : MonoBehaviour
{
    private static MagicCircleController _instance;
    public static MagicCircleController Instance { get { return _instance; } }

    [SerializeField]
    private Texture[]                   _magicCircles;              // 각종 마법진 그림들 (아군, 적군, 이동, 공격).

    private Transform                   _transform;

    private Projector _projector;

    private float _currentYRot;

    private void Awake()
    {
        _transform = this.transform;

        _projector = this.GetComponent<Projector>();
        if (_projector == null)
        {
            AppHelper.Quit("Failed: _projector = GetComponent<Projector>()");
            return;
        }

        _currentYRot = _transform.rotation.eulerAngles.y;

        Show(false, 0, null);

        _instance = this;
    }

    private void Update()
    {
        _currentYRot += 180 * Time.deltaTime;
        // Subtracting 360 keeps the angle in the range 0 to 360.
        _currentYRot = (_currentYRot >= 360) ? _currentYRot - 360 : _currentYRot;

        _transform.rotation = Quaternion.Euler(90, _currentYRot, 0);
    }

    // show
    public void Show(bool bShow, int magicCircleIndex, UnitInfo unit)    // false이면 감추기.
    {
        // unit may be null only when hiding, and magicCircleIndex must fall inside _magicCircles.
        if (bShow)
        {
             _transform.position = new Vector3(unit.PosX + 0.5f, 10, unit.PosY + 0.5f); //z축이 보드의 아래 쪽

			_projector.material.SetTexture("_ShadowTex", _magicCircles[magicCircleIndex]);
        }

        this.gameObject.SetActive(bShow);
    }
}

/*
 * Turns drags on this widget into the player unit's heading. OnDrag measures the pointer against a
 * drag origin and sets the target angle through m_dir, and Update eases the static m_CurrAngle
 * toward it. Each frame, Update publishes the result as GameManager.m_MyUnitMoveDirection and
 * m_MyUnitMoveView, which Player.Update reads for the player's own unit. Update does nothing until
 * the game has started, and nothing while timeScale is 0. OnPress records the finger whose touch
 * hits this widget's box collider.
 */
using UnityEngine;

public class UIInputMove : MonoBehaviour
{
    public static bool m_IsPress = false;

    int m_touch_ID = -1;

    float SCENE_SCALE = 1.0f;

    public static float m_DistAngle;
    public static float m_CurrAngle;

    /// <summary>
    /// The same short-way wrap as Player.SetDestAngle. Example: current 3.0 and a drag toward angle
    /// -3.0 make the target about 3.28.
    /// </summary>
    public Vector2 m_dir
    {
        set
        {
            if (m_CurrAngle > FN.PI_2)
                m_CurrAngle -= FN.PI_2;
            if (m_CurrAngle < -FN.PI_2)
                m_CurrAngle += FN.PI_2;

            float angle = Mathf.Atan2(value.y, value.x);
            m_DistAngle = angle;
            float dist = m_DistAngle - m_CurrAngle;

            if (dist > Mathf.PI)
            {
                m_DistAngle -= Mathf.PI * 2;
            }
            if (dist < -Mathf.PI)
            {
                m_DistAngle += Mathf.PI * 2;
            }
        }
    }

    Vector3 m_Movedir;

    float m_radius = 100.0f;

    // Use this for initialization
    void Start()
    {
        m_BoxCollider = GetComponent<BoxCollider2D>();

		// Example: a screen 1440 wide gives 0.5, so m_radius is 75 and the turn rate is halved.
		SCENE_SCALE = 720f / Screen.width;
        m_radius = 150 * SCENE_SCALE;
    }

    Vector2 _originPosition = Vector2.zero;
    void UpdateAngle(Vector2 dir)
    {
    }

    void Update()
    {
        if (!GameManager.m_GameStart)
            return;

        if (Time.timeScale == 0.0f)
            return;

        // At 60 fps with scale 1 the factor is about 0.42 per frame; the cap of 1 snaps on very
        // long frames.
        float temp = Time.deltaTime * 25 * SCENE_SCALE;
        if (temp > 1f)
            temp = 1f;
        m_CurrAngle = Mathf.Lerp(m_CurrAngle, m_DistAngle, temp);

        GameManager.m_MyUnitMoveDirection = m_Movedir = FN.GetAngle360ToDiraion(m_CurrAngle);
        GameManager.m_MyUnitMoveView = new Vector3(0, 0, (m_CurrAngle / Mathf.PI) * 180);
    }

    //유닛 컨트롤 부분
    void OnDragStart()
    {
        _originPosition = Input.mousePosition;
    }

    void OnDrag(Vector2 delta)
    {

        Vector2 now = Input.mousePosition;
        Vector2 vec = now - _originPosition;
        // Drags of 20 pixels or less don't change the heading, which filters out jitter.
        if (vec.magnitude > 20)
        {
            m_dir = vec;
        }

        // The origin follows the pointer once it is farther than m_radius, so direction tracks
        // recent motion rather than the distant start.
        if (Vector2.Distance(now, _originPosition) > m_radius)
        {
            _originPosition = now;
        }
    }

    ///////////////////////////
    // 터치 이벤트 
    ///////////////////////////

    BoxCollider2D m_BoxCollider;

    float m_CheckDist = 0.05f;

    void OnPress(bool _IsPress)
    {
        if (m_IsPress == false && _IsPress == true)
        {
            // If several touches hit the collider, the last one checked wins.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Vector3 touchPos = Input.GetTouch(i).position;
                Ray ray = UICamera.currentCamera.ScreenPointToRay(touchPos);
                RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity);

                if (hit.collider == m_BoxCollider)
                {
                    m_touch_ID = Input.GetTouch(i).fingerId;
                    m_OldTouchPos = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, 0));
                }
            }
            m_CheckDist = 0.05f;
        }
        else if (_IsPress == false)
        {
            m_touch_ID = -1;
        }
        m_IsPress = _IsPress;
    }

    private float m_TouchDist;
    private Vector3 m_OldTouchPos;

}

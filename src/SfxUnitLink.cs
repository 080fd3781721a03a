/*
 * Plays a short pulse each time the object is enabled. Over 0.25 s the scale grows from one to
 * m_Size1 in the first half, then from m_Size1 to m_Size2 while the tint alpha fades to 0, and it
 * stays there after. SetColor may be called before Start; the color is stored and applied once the
 * material copy exists.
 */
using UnityEngine;

public class SfxUnitLink : MonoBehaviour
{
    Transform m_Trans;
    MeshRenderer m_Mesh;
    Material m_Mat;
    public Vector3 m_Size1 = new Vector3(2, 2, 2);
    public Vector3 m_Size2 = new Vector3(3, 3, 3);
    Color m_BodyColor = Color.white;

    float m_ActiveTime = 0;

    void Awake()
    {
        m_Trans = transform;
    }
    // Use this for initialization
    void Start()
    {
        m_Mesh = GetComponent<MeshRenderer>();
        // A private copy of the material, so the alpha fade doesn't reach other meshes that share
        // it.
        Material newMat = new Material(m_Mesh.material);
        m_Mesh.material = newMat;

        m_Mat = newMat;
        m_Mat.SetColor("_TintColor", m_BodyColor);
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by 4 so the pulse lasts 0.25 s. Example: 0.1 s after enabling, time is 0.4 and
        // doubles to 0.8 of the first lerp; at 0.2 s it is 0.3 of the second lerp, with alpha 0.7.
        float time = (Time.time - m_ActiveTime) * 4;
        if (time > 1)
            time = 1;

        if (time < 0.5f)
        {
            time *= 2;
            m_Trans.localScale = Vector3.Lerp(Vector3.one, m_Size1, time);
        }
        else
        {
            time -= 0.5f;
            time *= 2;
            m_Trans.localScale = Vector3.Lerp(m_Size1, m_Size2, time);
            m_Mat.SetColor("_TintColor", new Color(m_BodyColor.r, m_BodyColor.g, m_BodyColor.b, 1 - time));
        }
    }

    public void SetColor(Color _color)
    {
        m_BodyColor = _color;

        if (m_Mat != null)
        {
            m_Mat.SetColor("_TintColor", m_BodyColor);
        }
    }
    void OnEnable()
    {
        if (m_Mat != null)
            m_Mat.SetColor("_TintColor", m_BodyColor);

        m_ActiveTime = Time.time;
    }
}

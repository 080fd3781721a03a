using UnityEngine;

/// <summary>
/// 리소스 활성
/// </summary>
public class ResourcesActive : MonoBehaviour {

    /// <summary>
    /// FN sets this true while the object is in use and false while it waits in the pool.
    /// </summary>
    private bool m_isactive = false;
    public bool IsActive
    {
        set
        {
            m_isactive = value;
        }
        get
        {
            return m_isactive;
        }
    }

    private Transform m_Tran = null;

    /// <summary>
    /// 화면을 벗어나면. 비 활성
    /// </summary>
    private bool Incam = true;
    /// <summary>
    /// 시작이벤트
    /// </summary>
    void Start () {
        m_Tran = transform;
    }

    void OnEnable()
    {
    }
}

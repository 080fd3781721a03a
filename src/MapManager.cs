using UnityEngine;

/// <summary>
/// 배경 맵. 게임을 새로 시작하면 처음 위치로 돌린다.
/// </summary>
public class MapManager : MonoBehaviour {

	static MapManager m_Instance;

	public Transform m_TransMap;
	Vector3 m_StartPos;

	public static MapManager Inst()
	{
		return m_Instance;
	}

	void Awake()
	{
		m_Instance = this;
		if(m_TransMap == null)
		{
			m_TransMap = transform;
		}
		m_StartPos = m_TransMap.localPosition;
	}

	public void InitMapPos()
	{
		m_TransMap.localPosition = m_StartPos;
	}
}

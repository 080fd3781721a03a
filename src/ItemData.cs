using UnityEngine;

public class ItemData : MonoBehaviour {

	public int m_ItemData;
	public Transform m_Trnas;

	// Use this for initialization
	void Start () {
		m_Trnas = transform;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//pos
	public Vector3 GetPos()
	{
		// Falls back to transform if this is called before Start has run.
		if (m_Trnas == null)
			m_Trnas = transform;

		return m_Trnas.localPosition;
	}
}

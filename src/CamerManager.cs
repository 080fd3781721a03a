using UnityEngine;

public class CamerManager : MonoBehaviour {

    private Transform m_Trans;
    public Transform m_UnitTrans;

	// Use this for initialization
	void Start () {
        m_Trans = transform;
	}
	
	// Update is called once per frame
	void Update () {
        // Keeps the camera 10 units behind the unit on Z. m_UnitTrans must be assigned or this
        // throws every frame.
        m_Trans.position = m_UnitTrans.position + new Vector3(0, 0, -10f);
	}
}

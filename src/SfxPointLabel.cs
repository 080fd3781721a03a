/*
 * Fades a label's alpha linearly from 1 to 0 over _time seconds, then destroys the object.
 * Example: with _time 2, alpha is 0.75 after 0.5 s.
 */
using UnityEngine;

public class SfxPointLabel : MonoBehaviour {

    private float _lifetime;
    public UILabel m_label;
    public bool m_remove = false;
    public float _time = 1.0f;
	// Use this for initialization
	void Start () {
	
	}

    void OnEnable()
    {
        _lifetime = 0;
        m_label.alpha = 1;
    }

    public void Reset(float time)
    {

        _lifetime = 0.0f;
        _time = time;
    }
	
	// Update is called once per frame
	void Update () {
        _lifetime += Time.deltaTime;
        if (_lifetime > _time)
        {
            // With m_remove false, destruction goes through FN.DestroyObject; with true,
            // Object.Destroy is used.
            if (m_remove == false)
                FN.DestroyObject(gameObject, false);
            else
                Object.Destroy(gameObject);
        }
        m_label.alpha = 1 - (_lifetime / _time);

	}
}

/*
 * Counts time since each enable; past _time seconds it hands the object to FN.DestroyObject for
 * pooling, or to Destroy when m_remove is set.
 */
using UnityEngine;

public class RemoveObjectTime : MonoBehaviour {

	public float _time = 1f;
	private float _lifetime = 0f;
	public bool m_remove = false;

	void Start () {
	}
	
	void OnEnable () {
		_lifetime = 0f;
    }

    public void Reset(float time)
    {
        _lifetime = 0f;
        _time = time;
    }

	void Update () {
		_lifetime += Time.deltaTime;
		if(_lifetime > _time)
		{
			if(m_remove == false)
			{
				FN.DestroyObject(gameObject);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}

/*
 * Moves a hand sprite on a repeating path: m_fValue grows by m_Speed per second and its fractional
 * part c chooses the phase. When c is below 0.5 the root sits at x -125 and the hand makes one
 * full turn of radius 125 with angle 0 to 2PI. For the rest of the cycle the root moves to x 125
 * and the hand turns the other way from 3PI down to PI. At the default speed of 0.25, one cycle
 * takes 4 seconds.
 */
using UnityEngine;

public class SfxGameStartHand : MonoBehaviour
{
    public Transform m_TransRoot;
    Transform m_Trans;
    float m_fValue;

    public float m_Speed = 0.25f;

    // Use this for initialization
    void Start()
    {
        m_Trans = transform;
    }

    // Update is called once per frame
    void Update()
    {
        m_fValue += Time.deltaTime * m_Speed;
        float c = m_fValue - Mathf.Floor(m_fValue);
        if (c >= 0.5f)
        {

            m_TransRoot.localPosition = new Vector3(125, -350, 0);
            float f = Mathf.PI + (1 - c) * 2 * Mathf.PI * 2;
            m_Trans.localPosition = new Vector3(Mathf.Cos(f) * 125, Mathf.Sin(f) * 125, 0);
        }
        else
        {

            m_TransRoot.localPosition = new Vector3(-125, -350, 0);

            float f = (c) * 2 * Mathf.PI * 2;
            m_Trans.localPosition = new Vector3(Mathf.Cos(f) * 125, Mathf.Sin(f) * 125, 0);
        }


    }
}

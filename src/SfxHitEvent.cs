/*
 * Tints a particle effect. Awake swaps each child ParticleSystemRenderer's materials for copies
 * tinted gray and keeps them per renderer. SetColor then gives every copy one _TintColor, while
 * SetColorList picks a random color for each material. Player.RemoveUnit calls one of these right
 * after it creates the effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxHitEvent : MonoBehaviour
{
    List<Material[]> m_matList;
    // Use this for initialization
    void Awake()
    {
        m_matList = new List<Material[]>();
        ParticleSystemRenderer[] renderers = gameObject.GetComponentsInChildren<ParticleSystemRenderer>();
        for (int i = 0; i < renderers.Length; ++i)
        {
            Material[] mat = new Material[renderers[i].materials.Length];
            for (int j = 0; j < renderers[i].materials.Length; ++j)
            {
                mat[j] = new Material(renderers[i].materials[j]);
                mat[j].SetColor("_TintColor", Color.gray);
            }
            m_matList.Add(mat);
            renderers[i].materials = mat;
        }
    }

    public void SetColor(Color _color)
    {
        for (int i = 0; i < m_matList.Count; ++i)
        {
            Material[] mat = m_matList[i];
            for (int j = 0; j < mat.Length; ++j)
            {
                mat[j].SetColor("_TintColor", _color);
            }
        }
    }

    public void SetColorList(Color[] _colorList)
    {
        int random = 0;
        for (int i = 0; i < m_matList.Count; ++i)
        {
            Material[] mat = m_matList[i];
            for (int j = 0; j < mat.Length; ++j)
            {
                // The int overload excludes the maximum, so the index runs from 0 to Length - 1;
                // Player calls this only with a non-empty list.
                random = Random.RandomRange(0, _colorList.Length);
                mat[j].SetColor("_TintColor", _colorList[random]);
            }
        }
    }
    void OnEnable()
    {
    }

}

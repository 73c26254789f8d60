/*
 * Full-screen background that shows one texture per region. SetRegion swaps the texture, and
 * m_default is the fallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class Background1000e : MEFixedBackground
{
    public Texture m_default;
    public List<Texture> m_textures = new List<Texture>();

    void OnEnable()
    {
        m_hAlign = MEAlignHorizontal.Stretch;
        m_vAlign = MEAlignVertical.Stretch;
        m_texture = m_default;

        base.OnEnable();
    }

    public void SetRegion(FranceRegion a_region)
    {
        Debug.Log("SetRegion " + a_region);
        int l_region = (int)a_region;
        // The region's int value indexes m_textures. An out-of-range index or a null entry falls
        // back to m_default; with no default, the texture stays as it is.
        if (m_textures.Count > l_region && m_textures[l_region] != null)
        {
            SetTexture(m_textures[l_region]);
        }
        else if (m_default != null)
        {
            SetTexture(m_default);
        }
    }

}

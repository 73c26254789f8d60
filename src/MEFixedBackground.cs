/*
 * Places a background texture on the GUI once and redraws it on every GUI pass. PlaceTexture sets
 * m_rect from the texture's pixel size and MEUtilities.GetResolution, one axis at a time, and runs
 * only on enable and in SetTexture. OnGUI just reads m_rect, so new alignments or a changed
 * resolution show only after the next of those calls.
 */
using UnityEngine;

/// <summary>
/// A texture drawn behind the GUI at its own size, placed on the screen by the alignments;
/// Stretch spans the screen on that axis.
/// </summary>
public class MEFixedBackground : MonoBehaviour
{
    public Texture m_texture;
    public MEAlignHorizontal m_hAlign = MEAlignHorizontal.Center;
    public MEAlignVertical m_vAlign = MEAlignVertical.Middle;

    protected Rect m_rect = new Rect();

    protected void OnEnable()
    {
        PlaceTexture();
    }

    public void SetTexture(Texture a_texture)
    {
        m_texture = a_texture;
        PlaceTexture();
    }

    private void PlaceTexture()
    {
        if (m_texture == null)
        {
            return;
        }

        Vector2 l_res = MEUtilities.GetResolution();
        m_rect.width = m_texture.width;
        m_rect.height = m_texture.height;

        switch (m_hAlign)
        {
            case MEAlignHorizontal.Left:
                m_rect.x = 0f;
                break;
            case MEAlignHorizontal.Center:
                // Example: a 1024-wide screen and a 512-wide texture give x = 256; a texture wider
                // than the screen gets a negative x and overhangs both edges.
                m_rect.x = (l_res.x - m_rect.width) / 2f;
                break;
            case MEAlignHorizontal.Right:
                m_rect.x = l_res.x - m_rect.width;
                break;
            // The width is replaced by the screen's, so DrawTexture scales the texture to fill it.
            case MEAlignHorizontal.Stretch:
                m_rect.x = 0f;
                m_rect.width = l_res.x;
                break;
        }

        switch (m_vAlign)
        {
            case MEAlignVertical.Top:
                m_rect.y = 0f;
                break;
            case MEAlignVertical.Middle:
                m_rect.y = (l_res.y - m_rect.height) / 2f;
                break;
            case MEAlignVertical.Bottom:
                m_rect.y = l_res.y - m_rect.height;
                break;
            case MEAlignVertical.Stretch:
                m_rect.y = 0f;
                m_rect.height = l_res.y;
                break;
        }
    }

    void OnGUI()
    {
        if (m_texture != null)
        {
            // Behind the pages and popups, which draw at depth 0 and below.
            GUI.depth = 1;
            GUI.DrawTexture(m_rect, m_texture);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named sprite animations: the frames of the current one loop at its frame rate from the time it
/// was set, drawn in m_rect (GUI coordinates), flipped horizontally when m_mirrorH is set.
/// </summary>
public class MEMovieClip : MonoBehaviour
{
    [System.Serializable]
    public class SpriteAnimation
    {
        public string name = string.Empty;
        public List<Texture> frames = new List<Texture>();
        public float frameRate = 12f;
    }

    public List<SpriteAnimation> m_animations = new List<SpriteAnimation>();
    public Rect m_rect = new Rect(0f, 0f, 64f, 64f);
    public bool m_mirrorH = false;

    private SpriteAnimation m_current = null;
    private float m_startTime = 0f;

    /// <summary>
    /// Switches to the animation named a_name; the same animation keeps running from where it is.
    /// </summary>
    public void SetAnimation(string a_name)
    {
        if (m_current != null && m_current.name == a_name)
        {
            return;
        }

        m_current = m_animations.Find(a_animation => a_animation.name == a_name);
        m_startTime = Time.time;
    }

    public Texture CurrentFrame
    {
        get
        {
            if (m_current == null || m_current.frames.Count == 0)
            {
                return null;
            }
            int l_index = (int)((Time.time - m_startTime) * m_current.frameRate) % m_current.frames.Count;
            return m_current.frames[l_index];
        }
    }

    void OnGUI()
    {
        Texture l_frame = CurrentFrame;
        if (l_frame != null)
        {
            GUI.DrawTextureWithTexCoords(m_rect, l_frame, m_mirrorH ? new Rect(1f, 0f, -1f, 1f) : new Rect(0f, 0f, 1f, 1f));
        }
    }
}

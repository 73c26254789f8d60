/*
 * Value structs for a pixel with alpha and grayscale, and a coloured 2D triangle.
 */
using UnityEngine;

public struct pixelInfos
{
    public int m_pos_x;
    public int m_pos_y;
    public float m_alpha;
    public float m_grayscale;
}

public struct TriangleCoords
{
	public Vector2 m_coord_0;
	public Vector2 m_coord_1;
	public Vector2 m_coord_2;
	public Color m_background_color;
}

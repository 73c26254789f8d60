/*
 * Holds three colors as one value; the constructor sets them once, and the public fields can still
 * be changed afterwards.
 */
using UnityEngine;

///Only used in editor
public class ColorsSaveForEditor
{
	public Color m_color_0;
	public Color m_color_1;
	public Color m_color_2;

	public ColorsSaveForEditor(Color a_color_0, Color a_color_1, Color a_color_2)
	{
		m_color_0 = a_color_0;
		m_color_1 = a_color_1;
		m_color_2 = a_color_2;
	}

};

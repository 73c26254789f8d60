/*
 * Rect helpers: RectMove returns a shifted copy, since Rect is a struct, and RectPosition returns
 * its x and y.
 */
using UnityEngine;

public static class MEMaths
{
	public static Rect RectMove(Rect a_rect, Vector2 a_move)
	{
		a_rect.x+=a_move.x;
		a_rect.y+=a_move.y;
		return a_rect;
	}

	public static Vector2 RectPosition(Rect a_rect)
	{
		return new Vector2(a_rect.x, a_rect.y);
	}
}

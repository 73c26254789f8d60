/*
 * Three button kinds: go to a page, go back, or run a custom function.
 */
using UnityEngine;

public enum BUTTON_TYPE_t
{
	GOTO_PAGE,
	BACK_PAGE,
	CUSTOM_FUNCTION
}

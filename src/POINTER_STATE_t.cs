/// <summary>
/// Pointer states, including multi-touch variants and a GUI-locked state.
/// </summary>
public enum POINTER_STATE_t
{
	UP,
	DOWN,
	PRESSED,
	RELEASED,
	DOUBLE,
	MULTI_DOWN,
	MULTI_PRESSED,
	EMPTY,
	GUILOCKED
};

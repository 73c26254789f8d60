/// <summary>
/// Pointer source kinds: mouse, touch, or UNKNOW as the last value.
/// </summary>
public enum POINTER_TYPE_t
{
	MOUSE,
	TOUCH,
	UNKNOW
}

using UnityEngine;

/// <summary>
/// Pointer and joystick input, sampled once a frame by MEngine. A pointer sample holds the screen
/// position (origin bottom-left, as Input.mousePosition) while the button is held; a zero position
/// means no sample, the pointer is up.
/// </summary>
public static class MEInput
{
    /// <summary>
    /// Distance in pixels from the press point past which a held pointer is dragging.
    /// </summary>
    public const float DragThreshold = 5f;

    public static POINTER_INPUTS_s CurPointerInputs;
    public static POINTER_INPUTS_s OldPointerInputs;

    /// <summary>
    /// Screen-space move (y up) between the last two samples, zero unless both were held: added to
    /// a GUI scroll position, it makes the content follow the pointer.
    /// </summary>
    public static Vector2 guiDelta = Vector2.zero;

    /// <summary>
    /// True while the held pointer has moved past DragThreshold, and still on the frame of its
    /// release, so the release of a drag is not taken as a click.
    /// </summary>
    public static bool IsDragging = false;

    public static MEJoystick Joystick = null;

    private static Vector2 m_pressPosition = Vector2.zero;

    public static void Sample()
    {
        OldPointerInputs = CurPointerInputs;
        bool l_held = IsMouseDown();
        bool l_wasHeld = OldPointerInputs.position != Vector2.zero;

        CurPointerInputs.position = l_held ? new Vector2(Input.mousePosition.x, Input.mousePosition.y) : Vector2.zero;
        if (l_held)
        {
            CurPointerInputs.state = l_wasHeld ? POINTER_STATE_t.PRESSED : POINTER_STATE_t.DOWN;
        }
        else
        {
            CurPointerInputs.state = l_wasHeld ? POINTER_STATE_t.RELEASED : POINTER_STATE_t.UP;
        }

        guiDelta = (l_held && l_wasHeld) ? CurPointerInputs.position - OldPointerInputs.position : Vector2.zero;

        if (l_held)
        {
            if (!l_wasHeld)
            {
                m_pressPosition = CurPointerInputs.position;
                IsDragging = false;
            }
            IsDragging = IsDragging || (CurPointerInputs.position - m_pressPosition).magnitude > DragThreshold;
        }
        else if (!l_wasHeld)
        {
            IsDragging = false;
        }
    }

    public static bool IsMouseDown()
    {
        return Input.GetMouseButton(0);
    }

    public static void RegisterJoystick(MEJoystick a_joystick)
    {
        Joystick = a_joystick;
    }

    public static void UnregisterJoystick()
    {
        Joystick = null;
    }
}

/*
 * Reads desktop direction input each frame into a vector, from the Horizontal and Vertical axes or
 * from the arrow keys, registering with MEInput on Awake and unregistering on destroy;
 * POINTER_INPUTS_s carries pointer positions and state.
 */
using UnityEngine;

public struct POINTER_INPUTS_s
{
    public Vector2 position;
    public Vector2 position2;
    public POINTER_STATE_t state;

    public Vector2 guiPosition
    {
        get
        {
            // Flips y because screen coordinates start at the bottom and GUI coordinates at the
            // top.
            return new Vector2(position.x, Screen.height - position.y);
        }
    }
}

public class MEJoystick : MonoBehaviour 
{
	// Input stored
    public JoystickMode m_mode;
	Vector2 m_direction = Vector2.zero;
	
	public Vector2 Direction
	{
		 get
		 {
			return m_direction;
		}
	 }
	
	void Awake()
    {
		MEInput.RegisterJoystick(this);
    }
	
    // Update is called once per frame
	void Update () 
	{
		// Cleared every frame, so device types other than PC and MAC always read zero.
		m_direction = Vector2.zero;
		
		switch (MEngine.DeviceType)
		{
		case MEDeviceType.PC:
		case MEDeviceType.MAC:
			
			if(m_mode == JoystickMode.ANALOG)
			{
	            m_direction.x = Input.GetAxis("Horizontal");
	            m_direction.y = Input.GetAxis("Vertical");
			}
			else
			{
				// Opposite keys cancel: left and right held together give x = 0.
				m_direction.x -= Input.GetKey( KeyCode.LeftArrow  )?1:0;
				m_direction.x += Input.GetKey( KeyCode.RightArrow )?1:0;
			
				m_direction.y += Input.GetKey( KeyCode.UpArrow    )?1:0;
				m_direction.y -= Input.GetKey( KeyCode.DownArrow  )?1:0;
			}
			break;
		}
	}

    public string GetStringValue()
    {
        return " PLop : " + m_direction.x + " . " + m_direction.y;
    }
	
	void OnDestroy()
    {
       MEInput.UnregisterJoystick();
    }
}

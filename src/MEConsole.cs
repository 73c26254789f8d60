/*
 * Runs an on-screen debug console as a component that is created lazily on MEngine's game object.
 * It collects log strings, trims them to a fixed count, and four times a second rebuilds a
 * newest-first text block along with a frames-per-second estimate. OnGUI draws all of this in the
 * lower half of the screen. Static Log reaches the component through Instance, so any code can
 * write to it before it has been placed by hand. Text typed in the input field goes to
 * SendMessage, so a command runs the method of that name on the game object's components, such as
 * the lowercase methods at the end of the class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class MEConsole : MonoBehaviour 
{
    private static MEConsole m_instance = null;
    /// <summary>
    /// Returns the cached console. Failing that, it takes the component already on
    /// MEngine.Instance's game object, or adds one there, so the first Log call can create the
    /// console.
    /// </summary>
    public static MEConsole Instance
    {
        get {
            if (m_instance == null)
            {
                m_instance = MEngine.Instance.gameObject.GetComponent<MEConsole>();
                if (m_instance == null)
                {
                    m_instance = MEngine.Instance.gameObject.AddComponent<MEConsole>();
                }
            }
            return (m_instance); 
        }
    }

    List<string> m_logs = new List<string>();
    /// <summary>
    /// Update trims from the front so that at most this many entries remain. For example, 53
    /// entries give RemoveRange(0, 3), which drops the three oldest.
    /// </summary>
    int m_logsLimit = 50;
    string m_displayString = string.Empty;        
    Rect m_rect = new Rect();
    Rect m_infosBtnRect = new Rect();
    Rect m_openBtnRect = new Rect();
    Rect m_closeBtnRect  = new Rect();
    Rect m_inputAreaRect = new Rect();
    Rect m_profileBtnRect = new Rect();
    
    uint m_frameCount;
    double m_nextUpdate;
    double m_updateRate = 4.0; // 4 updates per sec.
    double m_fps;
    bool m_showConsole;
    
    Rect m_consoleDisplay = new Rect();
    Vector2 m_scrollPos = Vector2.zero;
    string m_inputString = string.Empty;
    
    GUIStyle m_style;
    
    /// <summary>
    /// Only the first console to wake claims the static instance. The layout is computed once here
    /// from MEUtilities.GetResolution, so later resolution changes do not move the rectangles.
    /// </summary>
    void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }

        // compute Rects
        float l_btnSize = 30;        
        Vector2 l_res = MEUtilities.GetResolution();
        
        // At 800x600 this gives a box of (0,300,800,300), the close, info and profile buttons at x
        // = 770, 740 and 710 on y = 300, the open button at (770,570), a display area of
        // (0,330,800,270) and an input field of (0,300,710,20).
        m_rect.Set(0,l_res.y/2,l_res.x,l_res.y/2);  
        m_closeBtnRect.Set(l_res.x - l_btnSize, m_rect.y, l_btnSize, l_btnSize);
        m_infosBtnRect.Set(m_closeBtnRect.x -l_btnSize, m_rect.y, l_btnSize, l_btnSize);
        m_profileBtnRect.Set(m_infosBtnRect.x -l_btnSize, m_rect.y, l_btnSize, l_btnSize);
        m_openBtnRect.Set(l_res.x - l_btnSize,l_res.y - l_btnSize, l_btnSize, l_btnSize);
        m_consoleDisplay.Set(0,m_rect.y+l_btnSize,l_res.x,m_rect.y-l_btnSize);
        m_inputAreaRect.Set(0,m_rect.y, m_profileBtnRect.x, 20);
    }

    public bool ShowConsole
    {
        get
        {   
            return m_showConsole;
        }
        
        set
        {
            m_showConsole = value;   
        }
    }
    
    public  void SwitchConsoleDisplay()
    {
        m_showConsole = !m_showConsole;
    }
        
    void Start()
    {    
        m_style = new GUIStyle();  
        m_style.fontSize = 10;
        m_style.fontStyle = FontStyle.Bold;
        m_style.normal.textColor = Color.white; 
        
        m_logs.Add("Type \"help\" for commands list");        
    }
    
    void Update()
    {
        ++m_frameCount;
        // m_nextUpdate starts at zero, so the first frame already refreshes. After that the block
        // runs once every 1/m_updateRate = 0.25 s.
        if (Time.time > m_nextUpdate)
        {
            m_nextUpdate = Time.time + 1/m_updateRate;
            // Frames counted in one quarter-second window, times 4, give frames per second. For
            // example, 15 frames give 60.
            m_fps = m_frameCount * m_updateRate;
            m_frameCount=0;
            
            
            if (m_logs.Count > m_logsLimit)
            {
                m_logs.RemoveRange(0,(m_logs.Count - m_logsLimit));
            }
            
            m_displayString = string.Empty;
            foreach (var l_log in m_logs) 
            {
                // Prepending each entry puts the newest first. Logs [a, b, c] become "c", "b",
                // "a", each followed by a line break.
                m_displayString = l_log +System.Environment.NewLine+m_displayString ;   
            }                        
            GUI.changed = true;
        }
    }
    
    void OnGUI() 
    {
        // While the console is hidden, only the "o" open button is drawn, and only in debug
        // builds. A hidden console in a release build draws nothing.
        if (m_showConsole == false)
        {
            if (Debug.isDebugBuild)
            {
                if (GUI.Button(m_openBtnRect, "o"))
                {
                    SwitchConsoleDisplay();
                }
            }
            return;   
        }
        
        GUI.Box(m_rect,"Console");
        
        
        if (GUI.Button(m_profileBtnRect, "p"))
        {
            ClearProfile();
        }
        
        if (GUI.Button(m_infosBtnRect, "i"))
        {
            DisplayDeviceInfos();
        }
        
        if (GUI.Button(m_closeBtnRect, "x"))
        {
            SwitchConsoleDisplay();
        }
 
         GUILayout.BeginArea(m_consoleDisplay);
        {
             m_scrollPos = GUILayout.BeginScrollView (m_scrollPos);
            GUILayout.Label (m_displayString);                    
            GUILayout.Label (m_displayString);                    
            GUILayout.EndScrollView();      
        }
         GUILayout.EndArea();
  
     
        // ugly scorll WORKAROUND for GUI.VERTICAL with touch
        if (Event.current.isMouse && 
            Event.current.type == EventType.MouseDrag)
        {
            // A zero previous pointer position is treated as no previous touch. Otherwise the
            // vertical pointer delta is added to the scroll position while the drag started inside
            // the display area.
            if (MEInput.OldPointerInputs.position != Vector2.zero)
            {
                if (m_consoleDisplay.Contains(MEInput.OldPointerInputs.guiPosition))
                {
                    m_scrollPos.y += (MEInput.CurPointerInputs.position - MEInput.OldPointerInputs.position).y;
                }
            }
        }
       
        // This name is what the mobile branch compares against the focused control to detect that
        // the keyboard has closed.
        GUI.SetNextControlName("MEConsoleInput");
        m_inputString = GUI.TextField(m_inputAreaRect,m_inputString);
        if (MEngine.DeviceType== MEDeviceType.Android || 
           MEngine.DeviceType== MEDeviceType.iOs)
        {
            // On mobile the text changes with each typed character, so the input is sent once the
            // field has lost the focus (the keyboard is closed) rather than on Return.
            if (m_inputString != string.Empty && GUI.GetNameOfFocusedControl() != "MEConsoleInput")
            {
                SendMessage(m_inputString);
                m_inputString=string.Empty;
            }
        }
        else
        {
            
            // On desktop, Return sends the current text as it is, even when it is empty.
            if (Event.current.type == EventType.KeyDown &&
                Event.current.keyCode == KeyCode.Return )
            {
                SendMessage(m_inputString);
                m_inputString=string.Empty;
            }
            
        }
    }
    
    /// <summary>
    /// New entries appear on screen only at the next quarter-second refresh in Update, not at once.
    /// </summary>
    void AddToConsole(string a_str)
    {
        m_logs.Add(a_str);   
    }
    
    // @cond hidden_for_doyxgen
    public static void Log(string a_str, bool  a_debuglog = false)
    {
        // Goes through Instance, so it can create the console. With a_debuglog set, the line is
        // also written to the Unity log.
        Instance.AddToConsole(a_str);
        if (a_debuglog)
        {
            Debug.Log(a_str);
        }
    }
    // @endcond
    
    public void DisplayDeviceInfos()
    {
        Debug.Log("Device infos");        
        AddToConsole("Res : "+Screen.width+","+Screen.height+"("+Screen.dpi+")");
        // Shows the fps value from the last refresh, not one measured now.
        AddToConsole("Fps : "+m_fps);       
        AddToConsole("Device : "+SystemInfo.deviceModel);
        AddToConsole("OS : "+SystemInfo.operatingSystem);        
        AddToConsole("Cpu Model : "+SystemInfo.processorType); 
        
    }
    
    void help()
    {
        // Adds to the console the names of the methods that MEUtilities.GetMethodInfoList returns
        // for MEConsole. Typed input is passed to SendMessage, so those names act as commands.
        List<MethodInfo> l_list = MEUtilities.GetMethodInfoList(typeof(MEConsole), null,true);
        
        foreach (MethodInfo l_m in l_list)
        {
            AddToConsole(l_m.Name);
        }    
    }

    public void switchcameramode()
    {
        // Looks up the object by the exact name "Main Camera" and flips only its Camera
        // component's enabled flag. The game object itself stays active.
        Camera l_cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        l_cam.enabled = !l_cam.enabled ;
    }

    public void notifs()
    {
        Log(MENotifications.GetStringStatus());
    }

    public void notificationslist()
    {
        MENotifications.GetLocaleNotificationsList();
        MENotifications.GetRemoteNotificationsList();
    }

    public void ClearProfile()
    {
        // Erases the profile and then saves, so the erased state is written out. The "p" button
        // also calls this.
        MEProfile.EraseProfile(true);
        MEProfile.Save();
    }

    public void resolution()
    {
        Log(MEUtilities.GetResolution().ToString());    
    }

    public void ratio()
    {
        Log("MEMenu.ratio = "+MEMenu.GlobalRatio);    
    }
}

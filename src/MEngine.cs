/*
 * Keeps one persistent framework object, samples input on it each frame, and offers static helpers
 * for the device kind and resolution. Instance finds the object by name or creates it, then takes
 * or adds this component. Awake records the first component and keeps its object across scene
 * loads. MEInput.Sample runs only while this component is enabled.
 */
using UnityEngine;

/// <summary>
/// The framework object: the GameObject named "MEngine" carries it and the framework singletons
/// (MEMenu, MEConsole, MEProfile, ...). Its Update samples the pointer once a frame.
/// </summary>
public class MEngine : MonoBehaviour
{
    public const string ObjectName = "MEngine";

    private static MEngine m_instance = null;
    public static MEngine Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject l_object = GameObject.Find(ObjectName);
                if (l_object == null)
                {
                    l_object = new GameObject(ObjectName);
                }

                m_instance = l_object.GetComponent<MEngine>();
                if (m_instance == null)
                {
                    // On an active object, AddComponent runs Awake at once, which already records
                    // this component as the instance.
                    m_instance = l_object.AddComponent<MEngine>();
                }
            }
            return m_instance;
        }
    }

    public static MEDeviceType DeviceType
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return MEDeviceType.Android;
                case RuntimePlatform.IPhonePlayer:
                    return MEDeviceType.iOs;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.LinuxPlayer:
                    return MEDeviceType.PC;
                case RuntimePlatform.OSXPlayer:
                    return MEDeviceType.MAC;
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                    return MEDeviceType.WebBrowser;
                // Editors fall here, e.g. WindowsEditor gives Unknow.
                default:
                    return MEDeviceType.Unknow;
            }
        }
    }

    public static Vector2 Resolution
    {
        get { return MEUtilities.GetResolution(); }
    }

    void Awake()
    {
        // A later MEngine keeps its object alive too, but never replaces the recorded instance.
        if (m_instance == null)
        {
            m_instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        MEInput.Sample();
    }
}

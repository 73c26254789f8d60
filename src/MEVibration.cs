using UnityEngine;

public class MEVibration : MonoBehaviour {

	public static void Vibrate (float a_duration = 0)
	{
	}

    static void Update()
    {
    }

    public static bool IsVibrationAvailable()
    {
#if UNITY_EDITOR
        return false;
#else
        return SystemInfo.supportsVibration;
#endif
    }
}

/// <summary>
/// Device platforms, with Unknow at 0 and so the default value.
/// </summary>
public enum MEDeviceType
{
    Unknow = 0,
    WebBrowser,
    Android,
    iOs,
    PC,
    MAC
}

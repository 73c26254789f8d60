/*
 * Plays movie files full screen through Handheld.PlayFullScreenMovie on Android and keeps a status
 * and the play options for other code to read. Play stores the options and file name, resolves the
 * path, starts playback, and sets PLAYING or ERROR. The next Update turns PLAYING into FINISHED.
 * One instance lives on the MEngine object and is reached through Instance.
 */
using UnityEngine;
using System.IO;

public class MEMovie : MonoBehaviour
{
    private const string VIDEO_PATH = "Movies/";

    #region Fields
    #region Public
    public bool m_DisplayDebug = false;
    #endregion
    #region Private
    private MEMovieStatus	m_movieStatus;
    private MEMovieError    m_movieError    = MEMovieError.NOERROR;
    private bool            m_fullScreen    = true;
    private bool            m_canPause      = true;
    private bool            m_canSkip       = true;
    private string          m_curFileName   = string.Empty;
	#endregion
	#endregion

    #region Static fields
    static private MEMovie m_instance = null;
    #endregion

	#region Accessors
    /// <summary>
    /// Finds the MEngine object on first use and reuses its MEMovie component, adding one if it has
    /// none, then caches the result for later calls.
    /// </summary>
    static public MEMovie Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject gameEngine = GameObject.Find("MEngine");
                m_instance = gameEngine.GetComponent<MEMovie>();

                if (m_instance == null)
                {
                    m_instance = gameEngine.AddComponent<MEMovie>();
                }
            }
            return m_instance;
        }
    }

    public bool canPause { get { return m_canPause; } }
    public bool canSkip { get { return m_canSkip; } }
    public MEMovieStatus Status { get { return m_movieStatus; } }

    /// <summary>
    /// True only while a movie is PLAYING or PAUSED and was started with full screen requested.
    /// </summary>
    public bool isFullScreen
    {
        get
        {
            if (m_fullScreen)
            {
                if (m_movieStatus == MEMovieStatus.PLAYING || m_movieStatus == MEMovieStatus.PAUSED)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public string FileName { get { return m_curFileName; } }
	#endregion

    /// <summary>
    /// The options and file name are stored before the device check, so they change even when no
    /// playback starts, as on WebBrowser or Unknow devices.
    /// </summary>
    public bool Play(string a_fileName, bool a_fullscreen = true, bool a_canPause = true, bool a_canSkip = true)
    {
        m_fullScreen = a_fullscreen;
        m_canPause = a_canPause;
        m_canSkip = a_canSkip;

        Debug.Log("Try to play " + a_fileName + " on " + MEngine.DeviceType);

        m_curFileName = a_fileName;

        switch (MEngine.DeviceType)
        {
            case MEDeviceType.Android:

                #region [[ on device, check that file exists or not ]]
                if (!File.Exists(a_fileName))
                {
                    string new_fileName = "jar:file://" + Application.streamingAssetsPath + "/" + a_fileName;

                    if (!File.Exists(new_fileName))
                    {
                        Debug.Log("No such file " + a_fileName);
                        m_movieStatus = MEMovieStatus.ERROR;
                    }
                    else
                    {
                        a_fileName = new_fileName;
                    }
                }
                #endregion

                if (Handheld.PlayFullScreenMovie(a_fileName))
                {
                    m_movieStatus = MEMovieStatus.PLAYING;
                }
                else
                {
                    m_movieStatus = MEMovieStatus.ERROR;
                }
                break;
            case MEDeviceType.Unknow:
            case MEDeviceType.WebBrowser:

            default: break;
        }

        return false;
    }

    public bool Play(UnityEngine.Object a_file, bool a_fullscreen = true, bool a_canPause = true, bool a_canSkip = true)
    {
        // Uses only the asset's name as the file path.
        return Play(a_file.name, a_fullscreen, a_canPause, a_canSkip);
    }

	public void Update()
	{
        // A PLAYING status becomes FINISHED on the first Update after Play, one frame after a
        // successful start.
        if (m_movieStatus == MEMovieStatus.PLAYING)
        {
            m_movieStatus = MEMovieStatus.FINISHED;
        }
	}

    public void OnGUI()
    {
    }

    public void Pause() {}
    public void Resume() {}
    public void Stop() {}

    public MEMovieError movieError { get { return m_movieError; } }
}

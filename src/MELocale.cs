/*
 * Holds the current language and loads language-specific resources. Init resolves AUTO from the
 * system language, stores it and passes it to METext; the resource getters then try a per-language
 * file name before the plain one.
 */
using UnityEngine;

public class MELocale : MonoBehaviour
{
    #region Multi Language
    public const LANGUAGES DefaultLanguage = LANGUAGES.FR;
    public static string[] LangNames = { "auto","fr", "en", "de", "es" };
    private static LANGUAGES m_lang = DefaultLanguage;

    public static LANGUAGES Language
    {
        get
        {
            return m_lang;
        }
    }

    public static void Init(LANGUAGES a_lang)
    {
        if (a_lang == LANGUAGES.AUTO)
        {
            // Only French and German system languages are recognised; every other one, such as
            // English, falls back to FR.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    a_lang = LANGUAGES.FR;
                    break;
                case SystemLanguage.German:
                    a_lang = LANGUAGES.DE;
                    break;
                default:
                    a_lang = LANGUAGES.FR;
                    break;
            }
            MEConsole.Log("Auto language = " + a_lang);
        }
        m_lang = a_lang;
        METext.Init(m_lang);
    }

    // Return the resource for the current language, or the unlocalized one.
    // Return null if no locale resource was found.
    public static T GetLocaleResource<T>(string a_filename) where T : Object
    {
        T retVal = null;

        // ensure you're trying to convert to a legal object
        if (!(typeof(T).IsSubclassOf(typeof(Object))))
        {
            Debug.LogError("The specified type (" + typeof(T).ToString() + ")cannot be assign to an object.");
            return retVal;
        }

        // The enum name is appended, so with FR a request for "intro" tries "intro_FR" first, then
        // "intro".
        string s = a_filename + "_" + m_lang.ToString();
        retVal = (T)Resources.Load(s, typeof(T));

        if (retVal == null)
        {
            retVal = (T)Resources.Load(a_filename, typeof(T));
        }
        if(retVal == null)
            Debug.LogWarning("NOT FOUND " + a_filename);

        return retVal;
    }

    public static T GetLocaleResource<T>(T a_resource) where T : Object
    {
        // Only the resource's name is used, so the lookup goes through Resources by that name.
        return GetLocaleResource<T>(a_resource.name);
    }

    public static AudioClip GetLocalizedAudioClip(AudioClip a_audioclip)
    {
        AudioClip clip = GetLocaleResource<AudioClip>(a_audioclip.name);
        // When neither a localized nor a plain clip loads, the clip passed in is returned
        // unchanged.
        if (clip != null)
            return clip;

        return a_audioclip;
    }
    #endregion
}

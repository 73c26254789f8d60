using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Localised texts, read from Resources/Texts/&lt;language&gt; as
/// &lt;texts&gt;&lt;text id="_Valid"&gt;...&lt;/text&gt;&lt;/texts&gt;.
/// </summary>
public static class METext
{
    private static Dictionary<string, string> m_texts = new Dictionary<string, string>();

    public static METEXT_STATUS_t Status = METEXT_STATUS_t.EMPTY;

    /// <summary>
    /// Replaces the loaded texts by those of a_lang. A text with an empty or repeated id is
    /// skipped and sets BADIDS; the others stay loaded.
    /// </summary>
    public static void Init(LANGUAGES a_lang)
    {
        m_texts = new Dictionary<string, string>();
        Status = METEXT_STATUS_t.LOADING;

        XmlDocument l_doc = MEData.LoadXMLFromPath("Texts/" + MELocale.LangNames[(int)a_lang]);
        if (l_doc == null)
        {
            Status = METEXT_STATUS_t.NOFILE;
            return;
        }
        if (l_doc.DocumentElement == null || l_doc.DocumentElement.Name != "texts")
        {
            Status = METEXT_STATUS_t.XMLERROR;
            return;
        }

        foreach (XmlNode l_node in l_doc.DocumentElement.SelectNodes("text"))
        {
            XmlAttribute l_id = l_node.Attributes["id"];
            if (l_id == null || l_id.Value == string.Empty || m_texts.ContainsKey(l_id.Value))
            {
                Status = METEXT_STATUS_t.BADIDS;
                continue;
            }
            m_texts.Add(l_id.Value, l_node.InnerText);
        }

        if (Status == METEXT_STATUS_t.LOADING)
        {
            Status = METEXT_STATUS_t.READY;
        }
    }

    /// <summary>
    /// The text of a_key, or a_key itself when no text has that id, so plain texts pass through.
    /// </summary>
    public static string GetText(string a_key)
    {
        string l_text;
        if (a_key != null && m_texts.TryGetValue(a_key, out l_text))
        {
            return l_text;
        }
        return a_key;
    }
}

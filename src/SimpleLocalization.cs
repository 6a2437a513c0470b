/*
 * Loads localized strings from XML files in a per-version folder under the persistent data path,
 * keyed by language and then by string name, and returns text and fonts for the current language.
 * When that folder does not exist, coroutines first copy the files listed in a StreamingAssets
 * config into it, and loading runs again once every copy has finished. Loading ends by setting the
 * system language, which notifies listeners, so a listener added after that call only hears later
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System;
using UnityEngine.UI;

public class SimpleLocalization : MonoBehaviour
{
    [Serializable]
    public class FontInfo
    {
        public Font font;
        public SystemLanguage Language;
    }

    /// <summary>
    /// GetFont returns the font of the first entry whose language matches.
    /// </summary>
    public List<FontInfo> fontList;

    /// <summary>
    /// Stays English until SetLanguage runs, which Load does once it has read the folder.
    /// </summary>
    SystemLanguage m_language = SystemLanguage.English;
    public SystemLanguage k_defaultLanguage = SystemLanguage.English;

    /// <summary>
    /// Names still waiting to be copied; each LoadText removes its own name, and the last removal
    /// starts the reload.
    /// </summary>
    List<string> m_languageList = new List<string>();
    bool m_isLoad = false;

    public bool IsLoad { get { return m_isLoad; } }
    public SystemLanguage Language { get { return m_language; } }

    private Dictionary<SystemLanguage, Dictionary<string, string>> m_textDict;

    static SimpleLocalization m_instance = null;
    public static SimpleLocalization Instance
    {
        get
        {
            if (m_instance == null)
            {
                // m_textDict stays null until a load has read the folder: GetText returns an empty
                // string until then, and callers should check IsLoad before GetFont.
                m_instance = Instantiate(Resources.Load<GameObject>("SimpleLocalization")).GetComponent<SimpleLocalization>();
                m_instance.Load();
            }
            return m_instance;
        }
    }

    public void AddListener(Action<SystemLanguage> listener)
    {
        // Listeners fire on every SetLanguage call, including the one at the end of Load.
        m_languageListener += listener;
    }

    public Font GetFont()
    {
        return GetFont(m_language);
    }

    public Font GetFont(SystemLanguage language)
    {
        SystemLanguage t_language = language;
        // A language with no loaded text uses the default language's font as well, so text and
        // font fall back together; with no matching entry in fontList the result is null.
        if (!m_textDict.ContainsKey(t_language)) t_language = k_defaultLanguage;

        foreach (var item in fontList)
        {
            if (item.Language == t_language)
                return item.font;
        }

        return null;
    }

    public void SetLanguage(SystemLanguage language)
    {
        Debug.Log("[Localization] 切换 语言到" + language);
        // The language is stored even when no text exists for it; lookups then fall back to the
        // default language.
        m_language = language;
        if (m_languageListener != null)
        {
            m_languageListener(m_language);
        }
    }

    public string GetText(string key)
    {
        return GetText(key, m_language);
    }

    public string GetText(string key, SystemLanguage language)
    {
        Dictionary<string, string> t_dict = null;
        // An unloaded language falls back to the default. A missing key returns null from
        // TryGetValue, while no usable dictionary at all, or none loaded yet, returns an empty string.
        if (m_textDict != null && (m_textDict.TryGetValue(language, out t_dict) || m_textDict.TryGetValue(k_defaultLanguage, out t_dict)))
        {
            string t_value = string.Empty;
            t_dict.TryGetValue(key, out t_value);
            return t_value;
        }
        return string.Empty;
    }

    void Load()
    {
        // The app version is part of the folder name, so a new version finds no folder and copies
        // fresh files.
        string t_path = Application.persistentDataPath + "/v" + Application.version +"/Localization/";
        Debug.Log("[Localization] 读取路径" + t_path);
        if (Directory.Exists(t_path))
        {
            m_textDict = new Dictionary<SystemLanguage, Dictionary<string, string>>();

            DirectoryInfo t_directory = new DirectoryInfo(t_path);
            FileInfo[] t_files = t_directory.GetFiles("*", SearchOption.AllDirectories);

            Debug.Log(t_files.Length);

            for (int i = 0; i < t_files.Length; i++)
            {
                // Unity .meta files are skipped.
                if (t_files[i].Name.EndsWith(".meta")) continue;

                // A file that fails to parse, has an unknown language name or repeats a key is
                // dropped from that point on, with the error logged. Entries added before the
                // failure are kept.
                try
                {
                    
                    Debug.Log("Name:" + t_files[i].Name);
                    XmlDocument t_xml = new XmlDocument();
                    t_xml.XmlResolver = null;
                    t_xml.Load(t_path + t_files[i].Name);

                    Dictionary<string, string> t_dict = null;

                    // The language is the file name up to its first dot, so English.xml maps to
                    // SystemLanguage.English; files for the same language merge into one
                    // dictionary.
                    string t_languageString = t_files[i].Name.Split('.')[0];
                    SystemLanguage t_language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), t_languageString);

                    if (!m_textDict.TryGetValue(t_language, out t_dict))
                    {
                        t_dict = new Dictionary<string, string>();
                        m_textDict.Add(t_language, t_dict);
                    }

                    // Entries are the children of the document's first node; each element's name
                    // attribute is the key and its inner text is the value.
                    XmlNode t_node = t_xml.FirstChild.FirstChild;

                    while (t_node!=null)
                    {
                        Debug.Log(t_node.InnerText);
                        t_dict.Add((t_node as XmlElement).GetAttribute("name"), t_node.InnerText);
                        t_node = t_node.NextSibling;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[Localization] " + t_files[i].Name + ": " + e.Message);
                }
            }

            // Set even when some files failed, since their errors are only logged.
            m_isLoad = true;

            SetLanguage(Application.systemLanguage);
        }
        else
        {
            StartCoroutine(LoadConfig());
            Debug.Log("[Localization] 读取路径失败");
        }
    }

    IEnumerator LoadConfig()
    {
        Debug.Log("[Localization]LoadConfig");
        // WWW is used because streamingAssetsPath is not a plain folder on every platform.
        WWW www = new WWW(Application.streamingAssetsPath + "/LanguageConfig.xml");
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            XmlDocument t_xml = new XmlDocument();
            t_xml.XmlResolver = null;
            t_xml.LoadXml(www.text);

            // Each child of the first node holds one language name, which is used as the file name
            // name.xml.
            XmlNode t_node = t_xml.FirstChild.FirstChild;

            while (t_node != null)
            {
                m_languageList.Add(t_node.InnerText);
                t_node = t_node.NextSibling;
            }

                //%LOCALAPPDATA%\..\LocalLow\<company name>\<product name>
                Directory.CreateDirectory(Application.persistentDataPath + "/v" + Application.version + "/Localization/");

            // All copies run at the same time; if the config lists no names, none start and Load
            // does not run again.
            foreach (string name in m_languageList)
            {
                StartCoroutine(LoadText(name));
            }
        }
        else
        {
            Debug.Log("[Localization] LoadConfig 载入失败");
        }
    }

    IEnumerator LoadText(string languageName)
    {
        WWW www = new WWW(Application.streamingAssetsPath + "/Localization/" + languageName + ".xml");
        yield return www;
        // A failed download writes nothing, but it still counts as finished below.
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("[Localization] " + www.text);
            File.WriteAllBytes(Application.persistentDataPath + "/v" + Application.version + "/Localization/" + languageName + ".xml", System.Text.Encoding.UTF8.GetBytes(www.text));
        }

        // Remove takes out one occurrence, so a name listed twice starts two downloads, and each
        // removes one.
        m_languageList.Remove(languageName);
        if (m_languageList.Count == 0)
        {
            // Runs Load again now that the folder exists; languages whose download failed are
            // simply absent.
            Load();
        }
    }
 
    event Action<SystemLanguage> m_languageListener;
}

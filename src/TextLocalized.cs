/*
 * Holds the localized strings for one text language, loaded from an XML resource, and answers
 * lookups through static helpers that find this component on the "AppLanguageManager" object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class TextLocalized : MonoBehaviour
{
    public Dictionary<string,string> _textDict;

	private int _lang = ProfileConfig.TextLanguage_HongKong;

    /// <summary>
    /// Finds the object by name on every access, so it must exist in the scene.
    /// </summary>
    public static TextLocalized sharedTextLocalized{get{
        GameObject sharedManager = GameObject.Find("AppLanguageManager");
        return sharedManager.GetComponent<TextLocalized>();
    }}

    public TextLocalized()
    {
        this._textDict = new Dictionary<string, string> ();
    }

    public int lang
    {
		get{
			return this._lang;
		}
		set{
			this._lang = value;
		}
    }

    /// <summary>
    /// A missing key comes back as the key itself; in both cases a backslash followed by n becomes
    /// a real line break.
    /// </summary>
    string getString(string key)
    {
        if(this._textDict.ContainsKey(key))
        {
            return this._textDict [key].Replace ("\\n", System.Environment.NewLine);
        }
        return key.Replace ("\\n", System.Environment.NewLine);
    }

	public void loadText(int lang)
	{
		this._lang = lang;
        this._textDict.Clear();

		// Hong Kong strings are the default; only the China language switches to the cn file.
		string languagePath = "String/Localized/hk/string";
		if (this._lang == ProfileConfig.TextLanguage_China) 
		{
			languagePath = "String/Localized/cn/string";
		}

        TextAsset asset = (TextAsset)Resources.Load (languagePath);
        string xmlString = asset.text;

        XmlDocument doc = new XmlDocument ();
        doc.XmlResolver = null;
        doc.LoadXml(xmlString);
        // Each child of the root String element becomes an entry keyed by its Name attribute; when
        // names repeat, the first entry is kept.
        XmlNodeList nodes = doc.SelectSingleNode ("String").ChildNodes;

        foreach(XmlElement node in nodes)
        {
            if (!this._textDict.ContainsKey (node.GetAttribute ("Name")))
            {
                this._textDict.Add (node.GetAttribute ("Name"), node.InnerText);
            }
        }
	}

    public static string getText(string key)
    {
        return TextLocalized.sharedTextLocalized.getString (key);
    }

	/// <summary>
	/// Reloads the dictionary, so later getText calls return the new language.
	/// </summary>
	public static void setLang(int lang)
	{
		TextLocalized.sharedTextLocalized.loadText (lang);
	}
}

/*
 * Shows a profile name and rows of title and content text pairs.
 */
using UnityEngine;
using UnityEngine.UI;

public class Report_User_Main_Content : MonoBehaviour {

    public Text _txtName;
    public Text[] _txtTitle;
    public Text[] _txtContent;

    public void setName(string name) {
        _txtName.text = name;
    }

    /// <summary>
    /// Indexes beyond _txtTitle are ignored, and _txtContent must be at least as long as _txtTitle.
    /// </summary>
    public void setContent(int index, string title, string content) {
        if (index < _txtTitle.Length) {
            _txtTitle[index].text = title;
            _txtContent[index].text = content;
        }
    }
}

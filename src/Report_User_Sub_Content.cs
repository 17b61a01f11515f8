/*
 * One book's report row: a background sprite, character slot images that can be highlighted, and
 * overlays for the dim, trial-dim and preparing states.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Report_User_Sub_Content : MonoBehaviour {

    public Image[] _txtText;
    public Image _imgBackground;
    public Image _imgDim;
    public Dictionary<string, Image> _textDictionary;
    public Dictionary<string, int> _textColorCount;

    public GameObject _gmDimView;
    public GameObject _gmDimViewLastTen;
    public GameObject _gmFullDim;
    public GameObject _gmPreparing;

    public void setImageBackground(Sprite sprite) {
        _imgBackground.sprite = sprite;
        _imgDim.sprite = sprite;

    }

    /// <summary>
    /// Links a character to the slot image at index. The dictionary is created on first use, and
    /// adding the same character twice throws.
    /// </summary>
    public void setText(int index, string text) {
        if (_textDictionary == null) {
            _textDictionary = new Dictionary<string, Image>();
        }
        _textDictionary.Add(text, _txtText[index]);
    }

    /// <summary>
    /// Texts longer than one character are skipped and use up no slot index.
    /// </summary>
    public void setText(string[] text) {
        if (_textDictionary == null) {
            _textDictionary = new Dictionary<string, Image>();
        }

        int index = 0;
        foreach (string t in text) {
            if (t.Length > 1) {
                continue;
            }

            setText(index, t);
            index++;
        }
    }

    /// <summary>
    /// Does nothing before any character is linked. A character not linked to this row makes the
    /// lookup throw.
    /// </summary>
    public void addColor(string text) {

        if (_textDictionary == null) {
            return;
        }

        Image image = _textDictionary[text];
        image.color = new Color(242 / 255f, 105 / 255f, 102 / 255f);
    }

    /// <summary>
    /// The dim and trial-dim overlays exclude each other, since each setter turns the other one
    /// off.
    /// </summary>
    public void setDim(bool isDim) {
        _gmDimView.SetActive(isDim);
        _gmDimViewLastTen.SetActive(false);
    }

    public void setDimAsTrial(bool isDim) {
        _gmDimViewLastTen.SetActive(isDim);
        _gmDimView.SetActive(false);
    }

    public void setIsPreparing(bool isPreparing) {
        _gmPreparing.SetActive(isPreparing);
        _gmFullDim.SetActive(isPreparing);
    }
}

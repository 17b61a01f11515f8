/*
 * A level button: setContent stores the listener and the level and fills the sub-image, and each
 * click passes this selector and that level to the listener. A click before setContent does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MissionLevelSelector : MonoBehaviour
{

    public Button _button;
    public Image _subImage;
    public Color _subImageColor;

    private MissionLevelSelectorDelegate _delegate;

    private BookLevelInfo _level;

    void Start()
    {
        _button.onClick.AddListener(() =>
        {
            didButtonClicked();
        });
    }

    private void didButtonClicked()
    {
        if (_delegate != null)
        {
            _delegate.didETDelegateButtonClicked(this, _level);
        }
    }

    public void setContent(MissionLevelSelectorDelegate _delegate, BookLevelInfo level)
    {
        this._delegate = _delegate;
        this._level = level;

        if (_subImage != null)
        {
            // The level must not be null whenever a sub-image is assigned.
            _subImage.sprite = GameManager.currentManager.getWordSprite(level.text, 250);
            _subImage.color = _subImageColor;
        }
    }
}

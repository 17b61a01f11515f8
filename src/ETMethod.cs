/*
 * Static UI helpers that set a button's child label text or alpha, swap its sprite, load a sprite
 * from Resources, and measure a RectTransform's real size. Each setter returns the component it
 * touched, or null if none was found.
 */
using UnityEngine;
using UnityEngine.UI;

public class ETMethod : MonoBehaviour
{
    #region functions

    public static Text setButtonText(Button b, string s)
    {
        Text text = b.GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = s;
        }
        return text;
    }

    public static Text setButtonTextAlpha(Button b, float alpha)
    {
        Text text = b.GetComponentInChildren<Text>();
        if (text != null)
        {
            Color c = text.color;
            c.a = alpha;
            text.color = c;
        }
        return text;
    }

	public static Image setButtonImage(Button b, Sprite image)
	{
		Image _image = b.GetComponent<Image>();
        if (_image != null)
        {
            _image.sprite = image;
        }
		return _image;
	}

    public static Sprite loadImageFromResource(string path)
    {
        return Resources.Load<Sprite>(path);
    }

	public static Vector2 getNatSize(RectTransform rect){ //原本大小
		Vector2 size = rect.sizeDelta;
		Vector2 anchormin = rect.anchorMin;
		Vector2 anchormax = rect.anchorMax;
		// On a stretched axis, sizeDelta is an offset from the parent's size, so the parent's real
		// size is added, found recursively. For example, a parent width of 400 and a sizeDelta.x
		// of -20 give 380.
		if (anchormin.x != anchormax.x || anchormin.y != anchormax.y) {
			Vector2 panrentSizeDelta = getNatSize (rect.parent.gameObject.GetComponent<RectTransform>());
			if(anchormin.x != anchormax.x){
				size.x = panrentSizeDelta.x + size.x;
			}
			if(anchormin.y != anchormax.y){
				size.y = panrentSizeDelta.y + size.y;
			}
		}
		return size;
	}

    #endregion
}

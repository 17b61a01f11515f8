/*
 * Plays a one-time drag tutorial. startDemo copies a target border, a helper border and a helper
 * from the scene under this object, then adds a finger image that fades in. start_animation moves
 * the finger onto the helper, swaps to a second finger sprite, and then drags the helper and
 * finger together onto the target before calling endDemo. endDemo stores a PlayerPrefs key, hides
 * this object and destroys its children; while that key exists, startDemo returns at once. All
 * movement advances a fixed step per frame, so its speed depends on frame rate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestDemo : MonoBehaviour {

    /// <summary>
    /// These copies are built in startDemo, moved by start_animation, and live under this object
    /// until endDemo destroys them.
    /// </summary>
    private GameObject _TargetBorder;
    private GameObject _HelperBorder;
    private GameObject _Helper;
    private GameObject _Finger;
    private Image _FingerImage;
    private BezierCurve _BezierCurve;
    /// <summary>
    /// Multiplied by 4 to give the world-unit step per frame, which is 8 with this default.
    /// </summary>
    private float _speed = 2;
    /// <summary>
    /// PlayerPrefs key whose presence marks the demo as already shown.
    /// </summary>
    private string testDemoTag = "testDemo";

    public void startDemo(int targetIndex)
    {
        // endDemo writes this key, so the demo plays only once until the key is removed.
        if (PlayerPrefs.HasKey(testDemoTag))
        {
            return;
        }
        gameObject.SetActive(true);

        // GameObject.Find only sees active objects and returns null for an unknown name, so for
        // targetIndex 3 an active "3_TargetBorder" must exist, and likewise for the helper border
        // and helper.
        GameObject originTargetBorder = GameObject.Find(targetIndex + "_TargetBorder");
        _TargetBorder = GameObject.Instantiate(originTargetBorder);
        _TargetBorder.name = _TargetBorder.name + "_Demo";
        _TargetBorder.transform.SetParent(gameObject.transform);
        _TargetBorder.transform.localScale = Vector3.one;
        // SetParent keeps world scale, so scale is reset to one afterwards and position is set to
        // sit exactly over the original.
        _TargetBorder.transform.position = originTargetBorder.transform.position;

        // The helper border is always taken from index 0, whatever targetIndex is.
        GameObject originHelperBorder = GameObject.Find("0_HelperBorder");
        _HelperBorder = GameObject.Instantiate(originHelperBorder);
        _HelperBorder.name = originHelperBorder.name + "_Demo";
        _HelperBorder.transform.SetParent(gameObject.transform);
        _HelperBorder.transform.localScale = Vector3.one;
        _HelperBorder.transform.position = originHelperBorder.transform.position;
        
        GameObject originHelper = GameObject.Find(targetIndex + "_Helper");
        _Helper = GameObject.Instantiate(originHelper);
        _Helper.name = _Helper.name + "_Demo";
        _Helper.transform.SetParent(gameObject.transform);
        _Helper.transform.localScale = Vector3.one;
        _Helper.transform.position = originHelper.transform.position;
        // Removing the Animator and StringDragDropHelper leaves the copy with only the coroutine
        // moving it.
        Destroy(_Helper.GetComponentInChildren<Animator>());
        Destroy(_Helper.GetComponentInChildren<StringDragDropHelper>());
        Image[] imageList = _Helper.GetComponentsInChildren<Image>();
        // Every child Image turns black while the helper's own Image keeps its colour, giving a
        // dark silhouette.
        foreach(Image image in imageList) {
            if (image.gameObject == _Helper) continue;
            image.color = Color.black;
        }

        // Adding an Image gives this new object a RectTransform, which the sizeDelta and pivot
        // lines below rely on.
        _Finger = new GameObject();
        _FingerImage = _Finger.AddComponent<Image>();
        _FingerImage.sprite = Resources.Load<Sprite>("Animation/button/sprite/indicator_finger_1");
        // Starts fully transparent so start_animation can fade it in.
        _FingerImage.color = new Color(1, 1, 1, 0);
        _Finger.transform.SetParent(gameObject.transform);
        _Finger.transform.localScale = Vector3.one;
        _Finger.GetComponent<RectTransform>().sizeDelta = new Vector2(_FingerImage.preferredWidth, _FingerImage.preferredHeight);
        // A top-left pivot puts the sprite's upper-left corner on the point the finger is moved
        // to.
        _Finger.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        _Finger.transform.position = _Helper.transform.position;

        // The coroutine runs on this object, so deactivating it in endDemo also stops the
        // animation.
        StartCoroutine(start_animation());
    }

    IEnumerator start_animation()
    {
        RectTransform rectFinger = _Finger.GetComponent<RectTransform>();

        // Offsetting by (300, 400) makes the finger enter from above and to the right, 500 units
        // from the helper at scale one.
        Vector2 v2Finger = rectFinger.anchoredPosition;
        v2Finger += new Vector2(300, 400);
        rectFinger.anchoredPosition = v2Finger;

        // The exit test compares only truncated x and y. MoveTowards lands exactly on the target,
        // so the loop ends after about 63 frames for 500 units at 8 per frame.
        while ((int)rectFinger.position.x != (int)_Helper.transform.position.x || (int)rectFinger.position.y != (int)_Helper.transform.position.y)
        {
            Vector3 newPosition = Vector3.MoveTowards(rectFinger.position, _Helper.transform.position, 4f * _speed);
            rectFinger.position = newPosition;
            // Lerping 30% toward white each frame raises alpha through 0, 0.3, 0.51, 0.657, so it
            // is nearly opaque within a few frames.
            Color newColor = Color.Lerp(_FingerImage.color, Color.white, 0.3f);
            _FingerImage.color = newColor;
            // yield return 0 resumes on the next frame.
            yield return 0;
        }
        yield return new WaitForSeconds(0.25f);
        // Two 0.25 s pauses around the swap to the second sprite show the press before the drag.
        _FingerImage.sprite = Resources.Load<Sprite>("Animation/button/sprite/indicator_finger_2");
        yield return new WaitForSeconds(0.25f);

        // The helper moves toward the target border at the same 8-unit step, and the finger copies
        // its position every frame.
        while ((int)_Helper.transform.position.x != (int)_TargetBorder.transform.position.x || (int)_Helper.transform.position.y != (int)_TargetBorder.transform.position.y) 
        {
            Vector3 newPosition = Vector3.MoveTowards(_Helper.transform.position, _TargetBorder.transform.position, 4f * _speed);
            _Helper.transform.position = newPosition;
            rectFinger.position = newPosition;
            yield return 0;
        }

        // Restores the first sprite and holds for 1.5 s before cleanup.
        _FingerImage.sprite = Resources.Load<Sprite>("Animation/button/sprite/indicator_finger_1");
        yield return new WaitForSeconds(1.5f);
        endDemo();
    }

    /// <summary>
    /// Truncates each coordinate toward zero, so (12.7, -3.9, 0) becomes "12,-3,0".
    /// </summary>
    public string convertPointToString(Vector3 point)
    {
        return string.Format("{0},{1},{2}", (int)point.x, (int)point.y, (int)point.z);
    }

    public void endDemo()
    {
        // The key is written and saved first, so any later startDemo call returns early, also
        // after a restart.
        PlayerPrefs.SetString(testDemoTag, "1");
        PlayerPrefs.Save();
        gameObject.SetActive(false);
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform item in transforms) Destroy(item.gameObject);
    }
		
}

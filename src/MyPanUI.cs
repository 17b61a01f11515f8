/*
 * Traces the movement of each object in listenObject by adding a DrawDot segment from its last
 * recorded position to its new one, under the mask with the same index. initPosition records start
 * positions and discards old segments. Update draws while isStop is false, and clearAll stops
 * drawing and removes the segments. An optional pen image follows the visible tracked objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MyPanUI : MonoBehaviour {

    /// <summary>
    /// listenObject, masks and the dictionaries share list indexes as keys, so masks needs at least
    /// as many entries as listenObject.
    /// </summary>
    public List<GameObject> listenObject;
    public List<GameObject> masks;
    public float spriteScale;

    public DrawPanel userDrawPanel;

    Dictionary<int, List<GameObject>> panList = new Dictionary<int, List<GameObject>>();
    Dictionary<int, Vector2> positionList = new Dictionary<int, Vector2>();
    List<int> keys = new List<int>();

    public List<GameObject> firstDraw;

    public Sprite panImage;
    GameObject panGameObject;
    public Image panImageComponent;

    public bool isStop = false;

    private bool isStarted = false;

    /// <summary>
    /// Skips setup when Start_Manual has already been called from outside before the first frame.
    /// </summary>
    void Start() {
        if (!isStarted) {
            Start_Manual();
        }
    }

    public void Start_Manual() {

        isStarted = true;

        initPosition();

        // The pen is parented to the object named "wordOther", which must exist. With zero anchors
        // and pivot, its bottom-left corner sits at the position it is moved to.
        if (panImage != null) {

            panGameObject = new GameObject();
            panGameObject.name = "Pan";
            panGameObject.transform.SetParent(GameObject.Find("wordOther").transform);
            panGameObject.transform.localScale = Vector3.one;

            var rect = panGameObject.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = Vector2.zero;
            rect.sizeDelta = new Vector2(200, 200);

            panImageComponent = panGameObject.AddComponent<Image>();
            panImageComponent.sprite = panImage;
        }
    }

    public void initPosition() {
        //----reset begin
        positionList.Clear();
        foreach (List<GameObject> dots in panList.Values) {
            foreach (GameObject dot in dots) {
                Destroy(dot);
            }
        }
        panList.Clear();
        keys.Clear();
        //----reset end

        foreach (GameObject obj in listenObject) {
            // Keys are list indexes. IndexOf returns the first match, so an object listed twice
            // repeats a key and Dictionary.Add throws.
            int index = listenObject.IndexOf(obj);

            panList.Add(index, new List<GameObject>());

            RectTransform tran = obj.GetComponent<RectTransform>();
            // World position, matching the world-to-local conversion that Update asks createDot
            // for.
            Vector2 pos = tran.position;
            positionList.Add(index, pos);
            keys.Add(index);
        }
    }


    void Update() {
        if (isStop) {
            return;
        }

        foreach (int key in keys) {
            Vector2 oldPosition = positionList[key];

            GameObject obj = listenObject[key];
            RectTransform tran = obj.GetComponent<RectTransform>();
            Vector2 currentPosition = tran.position;
            Image objImage = obj.GetComponent<Image>();

            // The pen moves to each tracked object whose alpha is in (0, 1], so with several such
            // objects the last in key order wins. Its alpha is the object's plus 0.75; 0.2 gives
            // 0.95.
            if (panGameObject != null) {
                if (objImage.color.a > 0 && objImage.color.a <= 1) {
                    panImageComponent.color = new Color(panImageComponent.color.r, panImageComponent.color.g, panImageComponent.color.b, objImage.color.a + 0.75f);
                    panGameObject.transform.position = currentPosition;
                }
            }

            // Each change of position adds one segment named "Draw:<key>-<count>", without a
            // collider and scaled by spriteScale, then moves the recorded position there, so
            // consecutive segments join end to end.
            if (oldPosition != currentPosition) {
                GameObject dot = DrawDot.createDot(
                    "Draw:" + key + "-" + panList[key].Count,
                    masks[key].transform,
                    oldPosition,
                    currentPosition, true,false,new Vector3(spriteScale,spriteScale)
                );

                panList[key].Add(dot);
                positionList[key] = currentPosition;
            }
        }
    }

    /// <summary>
    /// Recorded positions are left as they were. If isStop is cleared without calling initPosition,
    /// the first new segment joins the old and new positions.
    /// </summary>
    public void clearAll() {

        isStop = true;

        showPan(false);

        foreach (int key in keys) {

            foreach (GameObject dot in panList[key]) {
                Destroy(dot);
            }

            panList[key].Clear();
        }
    }

    public void showPan(bool enable) {

        // The alpha is reset so the pen does not appear at its old opacity before Update sets it
        // again.
        // Without a pen sprite there is no pen image to show or hide.
        if (panImageComponent == null) {
            return;
        }
        if (!enable) {
            panImageComponent.color = new Color(1, 1, 1, 0);
        }

        panImageComponent.gameObject.SetActive(enable);
    }
}

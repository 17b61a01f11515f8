/*
 * Builds a thin tiled-image segment between two points under a UI parent, optionally with a
 * trigger collider, and forwards its trigger events to a TriggerHandler. The shorter createDot
 * overloads fill in, in turn, no world conversion, a collider and unit scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DrawDot : MonoBehaviour {

    public TriggerHandler _delegate;

    public static GameObject createDot(string objectName, Transform parent, Vector2 startPosition, Vector2 endPosition) {
        return createDot(objectName, parent, startPosition, endPosition, false);
    }

    public static GameObject createDot(string objectName, Transform parent, Vector2 startPosition, Vector2 endPosition, bool convertWorldPosition) {
        return createDot(objectName, parent, startPosition, endPosition, convertWorldPosition, true);
    }

    public static GameObject createDot(string objectName, Transform parent, Vector2 startPosition, Vector2 endPosition, bool convertWorldPosition, bool includeCollider) {
        return createDot(objectName, parent, startPosition, endPosition, convertWorldPosition, includeCollider, Vector3.one);
    }

    public static GameObject createDot(string objectName, Transform parent, Vector2 startPosition, Vector2 endPosition, bool convertWorldPosition, bool includeCollider,Vector3 scale) {

        // Loaded from Resources on every call; its width also pads the segment's length.
        Sprite _sprite = Resources.Load<Sprite>("dotA");

        Vector2 tempStart, tempEnd;

        // With conversion the points are world positions mapped into the parent's local space;
        // otherwise they are taken as already local.
        if (convertWorldPosition) {
            tempStart = parent.InverseTransformPoint(startPosition);
            tempEnd = parent.InverseTransformPoint(endPosition);
        } else {
            tempStart = startPosition;
            tempEnd = endPosition;
        }

        GameObject myObject = new GameObject(objectName);
        myObject.transform.SetParent(parent);
        myObject.transform.localScale = Vector3.one;

        var recttrans = myObject.AddComponent<RectTransform>();
        // The segment is centred between the two points, then stretched and rotated about that
        // centre.
        recttrans.anchoredPosition = (tempStart + tempEnd) / 2;
        float distance = Vector2.Distance(tempStart, tempEnd);
        // The length is divided by the scale so that, after localScale, the segment spans the
        // distance plus one scaled sprite width. Distance 30 at scale 0.5 gives a local width of
        // sprite width + 60, which the scale brings to half the sprite width + 30.
        recttrans.sizeDelta = new Vector2(_sprite.rect.size.x + (distance/scale.x) , recttrans.sizeDelta.y);
        recttrans.localScale = scale;

        float degree = DrawDot.get2PointDegree(tempStart, tempEnd);
        recttrans.localEulerAngles = new Vector3(0, 0, degree);

        var img = myObject.AddComponent<Image>();
        img.type = Image.Type.Tiled;
        img.sprite = _sprite;

        // The collider matches the segment and acts as a trigger. The Rigidbody2D, with no gravity
        // or drag, is there because 2D trigger messages need a rigidbody on one side.
        if (includeCollider) {

            var collider = myObject.AddComponent<BoxCollider2D>();
            collider.size = recttrans.sizeDelta * 1f;
            collider.isTrigger = true;

            var rigidbody = myObject.AddComponent<Rigidbody2D>();
            rigidbody.mass = 0;
            rigidbody.angularDrag = 0;
            rigidbody.drag = 0;
            rigidbody.gravityScale = 0;
        }

        myObject.AddComponent<DrawDot>();

        return myObject;
    }


    /// <summary>
    /// Derives the angle in degrees from the slope, so it lies between -90 and 90 and ignores which
    /// end comes first: (0,0) to (10,10) and the reverse both give 45. Equal x with different y
    /// divides by zero, giving infinity and ±90. Equal points return 0.
    /// </summary>
    public static float get2PointDegree(Vector2 v1, Vector2 v2) {

        if (v1 == v2) {
            return 0;
        } else {
            return (Mathf.Atan((v2.y - v1.y) / (v2.x - v1.x))) * (180 / Mathf.PI);
        }
    }

    public static DrawDot getDrawDot(GameObject gameobject) {
        return gameobject.GetComponent<DrawDot>();
    }

    /// <summary>
    /// Trigger callbacks are forwarded only when _delegate has been set; createDot does not set it.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collidedObject) {
        if (_delegate != null) {
            _delegate.OnDotTriggerEnter(collidedObject);
        }
    }

    void OnTriggerExit2D(Collider2D collidedObject) {
        if (_delegate != null) {
            _delegate.OnDotTriggerExit(collidedObject);
        }
    }

    public interface TriggerHandler {
        void OnDotTriggerEnter(Collider2D collidedObject);
        void OnDotTriggerExit(Collider2D collidedObject);
    }

}

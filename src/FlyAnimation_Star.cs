/*
 * Flies one star along a vertically bent curve, then replays the start object's appear state and
 * reports the finish. startAnimation builds the curve, notifies the listener and starts
 * iStartAnimation, which hides the start object and launches doAnimatingMove. On arrival that
 * calls isAnimationReach, which reports the reach and starts isFinished.
 */
using UnityEngine;
using System.Collections;

public class FlyAnimation_Star : FlyAnimation
{

    public GameObject starObject;

    public float speed;

    private GameObject _startObj;
    private GameObject _endObj;

    private int finishedCount;

    public void startAnimation(GameObject start, GameObject end)
    {
        _startObj = start;
        _endObj = end;

        // 把起訖點加入
        RectTransform image_transform = this.GetComponent<RectTransform>();
        image_transform.position = start.transform.position;

        Vector3 startPoint = starObject.transform.position;
        Vector3 controlPoint01 = starObject.transform.position;
        Vector3 controlPoint02 = end.transform.position;
        Vector3 endPoint = end.transform.position;

        string pointQueue = string.Empty;

        pointQueue = pointQueue + convertPointToString(startPoint) + "|";
        // The control points move apart by half the start-to-end height, measured on the start
        // object, not the star. With start y 0 and end y 200, the first moves up 100 and the
        // second moves down 100, which bends the path.
        pointQueue = pointQueue + convertPointToString(controlPoint01, new Vector3(0, (end.transform.position.y - start.transform.position.y) / 2.0f, 0)) + "|";
        pointQueue = pointQueue + convertPointToString(controlPoint02, new Vector3(0, -(end.transform.position.y - start.transform.position.y) / 2.0f, 0)) + "|";
        pointQueue = pointQueue + convertPointToString(endPoint);

        // A start after the first reuses the curve added then, as the move reads that one.
        BezierCurve _curve = starObject.GetComponent<BezierCurve>();
        if (_curve == null)
        {
            _curve = starObject.AddComponent<BezierCurve>();
        }
        _curve.setCurve(pointQueue);

        if (_delegate != null)
        {
            _delegate.FlyAnimation_Start(this);
        }

        StartCoroutine(iStartAnimation());
    }



    private void isAnimationReach(GameObject moveObj)
    {
        finishedCount++;

        if (_delegate != null)
        {
            _delegate.FlyAnimation_Reach(this);
        }

        StartCoroutine(isFinished());
    }

    IEnumerator isFinished()
    {
        // Uses the start object's own Animator here, not one in its children.
        Animator animator = _startObj.GetComponent<Animator>();
        animator.CrossFade("appear", 0);
        // The zero wait lets the cross-fade take effect before the new state's length is read.
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        if (_delegate != null)
        {
            _delegate.FlyAnimation_Finish(this);
        }
    }

    IEnumerator iStartAnimation()
    {
        // 把圖片本身消失
        Animator animator = _startObj.GetComponent<Animator>();
        animator.CrossFade("disappear", 0);
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        // 開始飛行
        StartCoroutine(doAnimatingMove(starObject));

    }

    IEnumerator doAnimatingMove(GameObject moveObj)
    {
        Animator animator = moveObj.GetComponent<Animator>();

        // With no Animator on the star, it does not move and the reach step runs at once.
        if (animator != null)
        {
            animator.CrossFade("appear", 0);
            yield return new WaitForSeconds(0);
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

            float movePoint = 0.0f;

            Vector3 moveObjOriginScale = moveObj.transform.localScale;
            while (true)
            {
                // The parameter rises by speed/100 each frame, so speed 4 arrives in 25 steps;
                // speed must be positive for the loop to end.
                movePoint += speed / 100.0f;
                if (movePoint >= 1.0f)
                {
                    movePoint = 1.0f;
                }

                // Scale moves linearly toward the end object's scale, so it is halfway there at a
                // parameter of 0.5.
                Vector3 newScale = moveObjOriginScale + (_endObj.transform.localScale - moveObjOriginScale) * movePoint;

                Vector3 newPosition = moveObj.GetComponent<BezierCurve>().GetPoint(movePoint);

                float xMax = Mathf.Max(newPosition.x, _endObj.transform.position.x);
                float xMin = Mathf.Min(newPosition.x, _endObj.transform.position.x);

                // For a point at (50,0) and a target at (0,50), atan(-50/-50) is 45, plus 270
                // gives 315; the negated x gap gives the same tilt on either side.
                float newDegree = (Mathf.Atan((newPosition.y - _endObj.transform.position.y) / (xMin - xMax)) * 180.0f / 3.14159f) + 270.0f;

                if (movePoint >= 1.0f)
                {
                    newDegree = 0;
                }

                moveObj.transform.position = newPosition;
                moveObj.transform.localEulerAngles = new Vector3(0, 0, newDegree);
                moveObj.transform.localScale = newScale;

                // Breaking after the yield keeps the final pose on screen for one frame before
                // arrive plays.
                yield return new WaitForSeconds(0);

                if (movePoint >= 1.0f)
                {
                    break;
                }
            }

            animator.CrossFade("arrive", 0);
        }
            isAnimationReach(moveObj);
    }
}

/*
 * Sends a row of stars from the start object to the end object: the first flyCount stars fly and
 * the rest fade out in place. startAnimation gives each star in starList its own curve, notifies
 * the listener and starts iStartAnimation. That coroutine hides the start object and then launches
 * the stars in list order, eachStarActiveTime apart. Flying stars end in isAnimationReach and
 * fading ones in isAnimationHide. Both raise finishedCount, and the completion that brings it to
 * the list size starts isFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlyAnimation_StarBall : FlyAnimation
{

    /// <summary>
    /// A star's index decides whether it flies or fades.
    /// </summary>
    public List<GameObject> starList;

    public float speed;
    /// <summary>
    /// Delay in seconds between launching one star and the next.
    /// </summary>
    public float eachStarActiveTime;

    private GameObject _startObj;
    private GameObject _endObj;


    /// <summary>
    /// Number of stars that fly; it also names the closing state, so 3 plays "starball_3_appear".
    /// </summary>
    private int _flyCount;

    private int finishedCount;

    public void startAnimation(GameObject start, GameObject end, int flyCount)
    {
        _startObj = start;
        _endObj = end;
        _flyCount = flyCount;

        // 把起訖點加入
        RectTransform image_transform = this.GetComponent<RectTransform>();
        image_transform.position = start.transform.position;

        // Every star's curve is built before any star moves, each from that star's own current
        // position to the end.
        for (int i = 0; i < starList.Count; i++)
        {
            GameObject starObject = starList[i];
            Vector3 startPoint = starList[i].transform.position;
            Vector3 controlPoint01 = starList[i].transform.position;
            Vector3 controlPoint02 = end.transform.position;
            Vector3 endPoint = end.transform.position;

            string pointQueue = string.Empty;

            pointQueue = pointQueue + convertPointToString(startPoint) + "|";
            pointQueue = pointQueue + convertPointToString(controlPoint01) + "|";
            pointQueue = pointQueue + convertPointToString(controlPoint02) + "|";
            pointQueue = pointQueue + convertPointToString(endPoint);

            // A start after the first reuses the curve added then, as the move reads that one.
            BezierCurve _curve = starObject.GetComponent<BezierCurve>();
            if (_curve == null)
            {
                _curve = starObject.AddComponent<BezierCurve>();
            }
            _curve.setCurve(pointQueue);
        }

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
            // Reach is reported for each flying star, so 5 stars with flyCount 3 give three reach
            // calls, while the fading stars report nothing.
            _delegate.FlyAnimation_Reach(this);
        }

        // Finish waits for every star, whether it flies or fades: with 5 stars it starts on the
        // fifth completion. An empty list never starts it.
        if (finishedCount == starList.Count)
        {
            StartCoroutine(isFinished());
        }
    }

    private void isAnimationHide(GameObject moveObj)
    {
        finishedCount++;

        if (finishedCount == starList.Count)
        {
            StartCoroutine(isFinished());
        }
    }

    IEnumerator isFinished()
    {
        Animator animator = _startObj.GetComponent<Animator>();
        animator.CrossFade("starball_" + _flyCount + "_appear", 0);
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
        animator.CrossFade("starball_disappear", 0);
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        // 開始飛行
        for (int i = 0; i < starList.Count; i++)
        {
            yield return new WaitForSeconds(0);

            // Indexes below flyCount fly. A flyCount at or above the list size makes every star
            // fly, and zero makes them all fade.
            if (i < _flyCount)
            {
                StartCoroutine(doAnimatingMove(starList[i]));
            }
            else
            {
                StartCoroutine(doAnimatingHide(starList[i]));
            }

            // Stars overlap, because the next one launches after this delay without waiting for
            // the previous one to finish.
            yield return new WaitForSeconds(eachStarActiveTime);
        }
    }

    IEnumerator doAnimatingMove(GameObject moveObj)
    {
        Animator animator = moveObj.GetComponent<Animator>();

        // With no Animator the star stays where it is and counts as reached at once.
        if (animator != null)
        {
            animator.CrossFade("appear", 0);
            yield return new WaitForSeconds(0);
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

            animator.CrossFade("fly", 0);
            yield return new WaitForSeconds(0);

            float movePoint = 0.0f;

            Vector3 moveObjOriginScale = moveObj.transform.localScale;
            while (true)
            {
                // The same pacing as the single-star versions: speed/100 per frame, capped at 1.
                movePoint += speed / 100.0f;
                if (movePoint >= 1.0f)
                {
                    movePoint = 1.0f;
                }

                Vector3 newScale = moveObjOriginScale + (_endObj.transform.localScale - moveObjOriginScale) * movePoint;

                Vector3 newPosition = moveObj.GetComponent<BezierCurve>().GetPoint(movePoint);

                // Equal x values make the divisor below zero.
                float xMax = Mathf.Max(newPosition.x, _endObj.transform.position.x);
                float xMin = Mathf.Min(newPosition.x, _endObj.transform.position.x);

                // For a point at (0,100) and a target at (100,0), atan(100/-100) is -45, plus 270
                // gives 225.
                float newDegree = (Mathf.Atan((newPosition.y - _endObj.transform.position.y) / (xMin - xMax)) * 180.0f / 3.14159f) + 270.0f;

                if (movePoint >= 1.0f)
                {
                    newDegree = 0;
                }

                moveObj.transform.position = newPosition;
                moveObj.transform.localEulerAngles = new Vector3(0, 0, newDegree);
                moveObj.transform.localScale = newScale;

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

    IEnumerator doAnimatingHide(GameObject moveObj)
    {
        // Fades at the flight's pace: speed 5 gives 20 steps with alpha 0.95, 0.90, and so on down
        // to 0. The star needs a CanvasGroup.
        float movePoint = 0.0f;
        while (true)
        {
            movePoint += speed / 100.0f;
            if (movePoint >= 1.0f)
            {
                movePoint = 1.0f;
            }

            float newAplha = 1.0f - movePoint;

            moveObj.GetComponent<CanvasGroup>().alpha = newAplha;

            yield return new WaitForSeconds(0);

            if (movePoint >= 1.0f)
            {
                break;
            }
        }

        isAnimationHide(moveObj);
    }
}

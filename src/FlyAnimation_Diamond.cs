/*
 * Flies one star from the start object to the end object, then runs a story demo before the start
 * object shows its diamond again. startAnimation builds the star's curve, notifies the listener
 * and starts iStartAnimation, which hides the start diamond and launches doAnimatingMove. On
 * arrival isAnimationReach starts isFinished, which shows the StoryDemo, polls
 * isWaittingDemoAction until didStoryDemoFinished clears it, then plays diamond_appear and reports
 * the finish. Each stage waits for the length of its animator state, and that fixes the order.
 */
using UnityEngine;
using System.Collections;

public class FlyAnimation_Diamond : FlyAnimation, StoryDemo.StoryDemoDelegate
{

    public GameObject starObject;

    public float speed;

    private GameObject _startObj;
    private GameObject _endObj;

    private int finishedCount;

    public StoryDemo _storyDemo;
    public bool isWaittingDemoAction = true;

    /// <summary>
    /// Reached only through the StoryDemo interface; clearing the flag ends the half-second polling
    /// in isFinished.
    /// </summary>
    void StoryDemo.StoryDemoDelegate.didStoryDemoFinished()
    {
        _storyDemo.gameObject.SetActive(false);

        isWaittingDemoAction = false;
    }


    public void startAnimation(GameObject start, GameObject end)
    {
        _startObj = start;
        _endObj = end;

        // 把起訖點加入
        RectTransform image_transform = this.GetComponent<RectTransform>();
        // If starObject is a child of this object, reading its position after this move puts the
        // curve's start at the new spot.
        image_transform.position = start.transform.position;

        // The first two points are equal, and so are the last two, so a cubic curve through them
        // is a straight segment from the star to the end.
        Vector3 startPoint = starObject.transform.position;
        Vector3 controlPoint01 = starObject.transform.position;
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
        Animator animator = _startObj.GetComponentInChildren<Animator>();
        animator.CrossFade("storybook_disappear", 0);
        // The zero wait lets the cross-fade take effect, so the length read next belongs to the
        // new state and not the previous one.
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        // Set before startDemo so that a finish reported during checkAnimation is not overwritten;
        // in that case the loop below ends at once.
        isWaittingDemoAction = true;
        startDemo();
        while (this.isWaittingDemoAction)
        {
            yield return new WaitForSeconds(0.5f);
        }

        animator.CrossFade("diamond_appear", 0);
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
        Animator animator = _startObj.GetComponentInChildren<Animator>();
        animator.CrossFade("diamond_disappear", 0);
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        // 開始飛行
        StartCoroutine(doAnimatingMove(starObject));

    }

    IEnumerator doAnimatingMove(GameObject moveObj)
    {
        // With no Animator on the moving object, the flight is skipped and the reach step runs at
        // once.
        Animator animator = moveObj.GetComponent<Animator>();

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
                // The curve parameter rises by speed/100 per frame, so speed 2 takes 50 steps;
                // speed must be positive for the loop to end.
                movePoint += speed / 100.0f;
                if (movePoint >= 1.0f)
                {
                    movePoint = 1.0f;
                }

                Vector3 newScale = moveObjOriginScale + (_endObj.transform.localScale - moveObjOriginScale) * movePoint;

                Vector3 newPosition = moveObj.GetComponent<BezierCurve>().GetPoint(movePoint);

                float xMax = Mathf.Max(newPosition.x, _endObj.transform.position.x);
                float xMin = Mathf.Min(newPosition.x, _endObj.transform.position.x);

                // Mathf.Atan gives radians, which are turned into degrees and offset by 270. For a
                // point at (0,0) and a target at (100,100), atan(1) is 45, so the result is 315;
                // because the divisor is the negated x gap, a target to the left gives the same
                // tilt.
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


    /// <summary>
    /// Registers this object as the demo's listener before checkAnimation runs, so the finish it
    /// reports reaches didStoryDemoFinished.
    /// </summary>
    public void startDemo()
    {
        this._storyDemo.gameObject.SetActive(true);
        this._storyDemo._delegate = this;
        this._storyDemo.checkAnimation();
    }
}

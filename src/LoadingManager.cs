/*
 * Drives a loading screen around scene changes. loadLevel shows the canvas, plays "loading_start"
 * to its end, then loads the named scene asynchronously. The loaded scene later calls
 * setLoadLevelEnd, which plays "loading_end", hides the canvas, notifies the delegate once and
 * stops the plane animator. _isLoadingLevel blocks a second loadLevel until setLoadLevelEnd clears
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LoadingManager : MonoBehaviour
{
    private LoadingManagerDelegate _delegate;

    public bool _enable;

    public Canvas _canvas;

    public Animator _animator;
    public Animator _planeAnimator;

    public bool _isLoadingLevel = false;
    public bool _isLoadingEnding = false;
    private string _loadingLevelName;

    private void setDelegate(LoadingManagerDelegate _delegate)
    {
        this._delegate = _delegate;
    }

    public static LoadingManager sharedManager
    {
        get
        {
            // The object is looked up by name on every access, with nothing cached.
            return GameObject.Find("LoadingManager").GetComponent<LoadingManager>();
        }
    }


    void Start()
    {

    }

     

    #region 切換Level
    public void loadLevel(string level)
    {
        if (_isLoadingLevel)
        {
            return;
        }

        _isLoadingLevel = true;
        
        _loadingLevelName = level;
        
        // If the level can't be loaded, nothing is started and the flag is cleared again.
        if (Application.CanStreamedLevelBeLoaded(level))
        {
            StartCoroutine(showLoadingAndLoadLevel(level));
        }
        else
        {
            _isLoadingLevel = false;
        }
    }

    IEnumerator showLoadingAndLoadLevel(string levelName)
    {
        //Layer "UI" 開啟
        _canvas.enabled = true;

        //撥放比較黑的Loading動畫
        _animator.CrossFade("loading_start", 0);
        // A zero wait defers to the next frame, after the crossfade has started, so the length
        // read next belongs to the new state.
        yield return new WaitForSeconds(0);
        // Dividing by speed gives real time: a 2 s clip at speed 2 waits 1 s.
        yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length/_animator.speed);
        
        //背景Loading開始讀取

        yield return SceneManager.LoadSceneAsync(_loadingLevelName);
    }

    public void setLoadLevelEnd(LoadingManagerDelegate loadingManagerDelegate)
    {
        _delegate = loadingManagerDelegate;

        _isLoadingLevel = false;
        StartCoroutine(closeLoadingAndLoadLevel());
    }
    #endregion /切換Level

    #region Loading畫面
    IEnumerator closeLoadingAndLoadLevel()
    {
        // The exit animation and canvas hiding run only while the animator is still in
        // loading_start; otherwise only the delegate and the plane animator are handled.
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("loading_start"))
        {
            //撥放比較亮Loading出場動畫
            _animator.CrossFade("loading_end", 0);
            yield return new WaitForSeconds(0);
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);

            //Layer "UI" 關閉
            _canvas.enabled = false;
        }

        if (_delegate != null)
        {
            _delegate.didEndingAnimationFinished();
            // Cleared so that each delegate is notified only once.
            _delegate = null;
        }

        _planeAnimator.CrossFade("stop", 0);
        yield return new WaitForSeconds(0);
    }
    #endregion /Loading畫面
}

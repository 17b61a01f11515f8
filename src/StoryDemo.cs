/*
 * Plays a one-time introduction for the story book screen in stages: the main image fades in, then
 * the book icon fades in while sliding down, then the finger fades in, and finally the whole panel
 * fades out and notifies the delegate. Each stage is a coroutine that starts the next one when it
 * finishes, so the stages always run in this order. Separately, Update spins the flare and pulses
 * the border on every frame while the object is active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StoryDemo : MonoBehaviour
{

    public interface StoryDemoDelegate
    {
        void didStoryDemoFinished();
    }

    /// <summary>
    /// Receives didStoryDemoFinished, either at once when the demo was already seen or at the end
    /// of hideAll, so it must be assigned before checkAnimation runs.
    /// </summary>
    public StoryDemoDelegate _delegate;

    public Image _imgMain;
    public CanvasGroup _imgBook;
    public GameObject _finger;
    public GameObject _flare;
    public CanvasGroup _border;

    /// <summary>
    /// Sets the direction of the border pulse: true raises the alpha and false lowers it, and
    /// Update flips it when the alpha leaves the 0..1 range.
    /// </summary>
    public bool isShowing = false;



    // Use this for initialization
    void Start()
    {
      
        this._flare.GetComponent<Image>().color = Color.white;
    }

    // Update is called once per frame
    void Update()
    {

        // Turns the flare by 1 degree per frame, so its speed follows the frame rate.
        Vector3 eulerAngles = _flare.transform.eulerAngles;
        eulerAngles.z = eulerAngles.z + 1;
        _flare.transform.eulerAngles = eulerAngles;

        float borderAlpha = _border.alpha;
        if (isShowing)
        {
            // At 0.02 per frame, a full sweep from 0 to 1 takes 50 frames.
            borderAlpha += 0.02f;
        }
        else
        {
            borderAlpha -= 0.02f;
        }

        // Alpha is clamped to 0.01 or 0.99 at the ends to flip direction, but the last line then
        // overwrites it with the unclamped value. CanvasGroup clamps it to 0..1 anyway.
        if (borderAlpha < 0)
        {
            _border.alpha = 0.01f;
            isShowing = true;
        }
        else if (borderAlpha > 1)
        {
            _border.alpha = 0.99f;
            isShowing = false;
        }
        _border.alpha = borderAlpha;
    }

    public void checkAnimation()
    {
        // Shows the demo once per profile. The flag is set and saved right after the animation
        // starts rather than after it ends, so leaving partway through still counts as seen.
        if (!Profile.selectedProfile.profileConfig.storyBookDemo)
        {
            this.startAnimation();

            Profile.selectedProfile.profileConfig.storyBookDemo = true;
            Profile.save();
        }
        else
        {
            this._delegate.didStoryDemoFinished();
        }
    }

    public void startAnimation()
    {
        this.GetComponent<CanvasGroup>().alpha = 1;
        this._imgMain.color = new Color(1, 1, 1, 0);

        this._imgBook.alpha = 0;
        this._imgBook.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-462, 420);

        this._finger.GetComponent<CanvasGroup>().alpha = 0;

        // The object is activated before StartCoroutine because Unity will not start a coroutine
        // on an inactive GameObject. The resets above put every stage at its starting value first.
        this.gameObject.SetActive(true);

        this.StartCoroutine(showBackground());
    }

    IEnumerator showBackground()
    {
        Color targetColor = Color.white;
        while (_imgMain.color.a < 1)
        {
            // Each frame covers 5% of the remaining distance, so alpha goes 0, 0.05, 0.0975 and so
            // on. That never reaches 1 exactly, so the snap at 0.98 is what ends the loop.
            Color newColor = Color.Lerp(_imgMain.color, targetColor, 0.05f);
            if (newColor.a >= 0.98f)
            {
                newColor.a = 1f;
            }
            _imgMain.color = newColor;
            yield return 0;
        }
        yield return 0;
        this.StartCoroutine(showBookIcon());
    }

    IEnumerator showBookIcon()
    {
        RectTransform rect = _imgBook.GetComponent<RectTransform>();
        Vector2 targetPosition = new Vector2(-462, 380f);
        // The book starts 40 units above its resting y of 380, so its first step lands at 418. The
        // y value snaps to the target below 382 and the alpha snaps at 0.98, and the loop waits
        // for both.
        while (_imgBook.alpha < 1 || rect.anchoredPosition.y > 380)
        {
            float newAlpha = Mathf.Lerp(_imgBook.alpha, 1, 0.05f);
            if (newAlpha >= 0.98f)
            {
                newAlpha = 1f;
            }
            _imgBook.alpha = newAlpha;

            Vector2 newPosition = Vector2.Lerp(rect.anchoredPosition, targetPosition, 0.05f);
            if (newPosition.y < 382)
            {
                newPosition = targetPosition;
            }
            rect.anchoredPosition = newPosition;
            yield return 0;
        }
        yield return new WaitForSeconds(0.5f);

        this.StartCoroutine(showFinger());
    }

    IEnumerator showFinger()
    {
        CanvasGroup cg = _finger.GetComponent<CanvasGroup>();
        float targetAlpha = 1;
        while (cg.alpha < targetAlpha)
        {
            float newAlpha = Mathf.Lerp(cg.alpha, targetAlpha, 0.05f);
            if (newAlpha >= 0.98f)
            {
                newAlpha = targetAlpha;
            }
            cg.alpha = newAlpha;
            yield return 0;
        }

        yield return new WaitForSeconds(2);

        this.StartCoroutine(hideAll());
    }

    IEnumerator hideAll()
    {
        CanvasGroup cg = this.GetComponent<CanvasGroup>();
        float targetAlpha = 0;
        while (cg.alpha > targetAlpha)
        {
            float newAlpha = Mathf.Lerp(cg.alpha, targetAlpha, 0.05f);
            if (newAlpha <= 0.02f)
            {
                newAlpha = 0f;
            }
            cg.alpha = newAlpha;
            yield return 0;
        }
        yield return 0;

        // The delegate is told before deactivation, because deactivating the object also stops any
        // coroutines running on it.
        _delegate.didStoryDemoFinished();
        this.gameObject.SetActive(false);
    }
}

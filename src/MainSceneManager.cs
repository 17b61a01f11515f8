/*
 * Runs the title screen: it wires five buttons to handlers and fades out a splash image. Only the
 * start button acts, by loading the LevelListing scene; the others only log. The fade runs in
 * FixedUpdate and is gated by splashTime and splashDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MainSceneManager : MonoBehaviour
{
    public Camera _mainCamera;

    public Image _bgImage;

    public Button _btnMoreGame;
    public Button _btnHome;
    public Button _btnRegister;
    public Button _btnStart;
    public Button _btnNameBox;

    public Image _splashImage;

    public float splashTime;
    public bool splashDisable;
    public float splashSpeed = 0.1f;

	// Use this for initialization
	void Start ()
    {
        // Overrides any value set in the inspector for the splash delay.
        splashTime = 3.0f;
        _btnMoreGame.onClick.AddListener(() =>
        {
            onMoreGameButtonClicked();
        });
        _btnHome.onClick.AddListener(() =>
        {
            onHomeButtonClicked();
        });
        _btnRegister.onClick.AddListener(() =>
        {
            onRegisterButtonClicked();
        });
        _btnStart.onClick.AddListener(() =>
        {
            onStartButtonClicked();
        });
        _btnNameBox.onClick.AddListener(() =>
        {
            onNameBoxButtonClicked();
        });
    }

    // Update is called once per frame
    void Update () 
    {
    }

    void FixedUpdate()
    {
        if (_splashImage.gameObject.activeSelf)
        {
            if (splashDisable)
            {
                // Zeroing the delay makes the fade start on this step.
                splashTime = 0.0f;
                splashSpeed = 1.0f;
            }
            // Compares against time since the app started, not since this scene loaded, so on a
            // later load after three seconds the fade begins at once.
            if (Time.realtimeSinceStartup > splashTime)
            {
                Color tmp = _splashImage.color;
                tmp.a = _splashImage.color.a - 0.1f;
                _splashImage.color = tmp;

                // Starting from full opacity, the 0.1 steps reach this threshold after about eight
                // fixed updates.
                if (_splashImage.color.a <= 0.2)
                {
                    _splashImage.gameObject.SetActive(false);
                }
            }
        }
    }

    void onMoreGameButtonClicked()
    {
        Debug.Log("onMoreGameButtonClicked");
    }

    void onHomeButtonClicked()
    {
        Debug.Log("onHomeButtonClicked");
    }

    void onRegisterButtonClicked()
    {
        Debug.Log("onRegisterButtonClicked");

    }

    void onStartButtonClicked()
    {
        SceneManager.LoadScene("LevelListing");
        Debug.Log("onStartButtonClicked");
    }
    void onNameBoxButtonClicked()
    {
        Debug.Log("onNameBoxButtonClicked");
    }
}

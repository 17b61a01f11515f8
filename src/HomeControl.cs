/*
 * Runs the home screen. Start localizes the button captions, removes the splash and starts
 * background music. It then either runs the pending update result once or calls startUp. startUp
 * either asks about an old purchase, whose answer in didSelectButton reruns startUp or opens the
 * purchase view, or it plays the intro animation and wires the buttons. The profile and parents'
 * corner scenes are loaded additively and report back through delegate callbacks. Selecting a
 * profile, here or when the CS page closes, stores its index in AppConfig.userConfig, saves it,
 * sets Profile.selectedProfile and switches the app language to that profile's text language.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeControl : CheckUpdateMonoBehaviour, PersonalControllerDelegate, MemberRegisterDelegate, ProfileControlDelegate, AlertControllerDelegate
{

    /// <summary>
    /// Tag for the alert shown when starting or testing without a selected profile; the alert has
    /// no delegate, so no answer comes back here.
    /// </summary>
    public static readonly string ALERT_NEED_PROFILE = "AlertNeedSelectProfile";

    public Button _btnParentsCorner;
    public Button _btnMoreGame;
    public Button _btnManageProfile;
    public Button _btnStartGame;
    public Button _btnMuteMusic;

    public GameObject _gameObjectCSPage;

    public GameObject _btnRegister;

    public FingerIdleAnimation _gmFingerAnimation;

    public Animator _gAnimator;

    void Start()
    {
        Device.logHistory("Home");
        ETMethod.setButtonText(_btnMoreGame, TextLocalized.getText("STRING_Home_More_Game"));
        ETMethod.setButtonText(_btnStartGame, TextLocalized.getText("STRING_Home_Start"));
        ETMethod.setButtonText(_btnMuteMusic, TextLocalized.getText("STRING_HOME_MuteBackgroundMusic"));

        AppManager.sharedManager.destorySplash();
        AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0);
        // The register button is hidden once registration is recorded; the same check runs again
        // after alerts and after registration finishes.
        if (AppConfig.userConfig.hasRegistered)
        {
            _btnRegister.SetActive(false);
        }


        // The flag is static and starts true, so only the first Start in the process runs
        // doUpdateResult; later loads of this scene go straight to startUp.
        if (mRunOneUpdateResult)
        {
            mRunOneUpdateResult = false;
            doUpdateResult();
        }
        else
        {
            startUp();
        }
    }

    public root_banner_info_controller _gmCompleteBlock_About;
    private void waitAnimation()
    {
        StartCoroutine(iWaitAnimation());
    }
    /// <summary>
    /// Reveals the banner view near the end of the intro animation started in startUp.
    /// </summary>
    IEnumerator iWaitAnimation()
    {
        // Waiting one frame lets the animator enter the state set by CrossFade before its length
        // is read; for a 3 s clip the next wait is 2.5 s.
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(_gAnimator.GetCurrentAnimatorStateInfo(0).length - 0.5f);
        _gmCompleteBlock_About.showViewWithNonClose();
    }

    void ApplyDamage(float damage)
    {
        print(damage);
    }
    void Example()
    {
        // BroadcastMessage calls every method named ApplyDamage on this object's components and
        // its children, which includes ApplyDamage above, so 5 is printed.
        BroadcastMessage("ApplyDamage", 5f);
    }

    public static readonly string ALERT_Force_Update = "AlertForceUpdate";
    /// <summary>
    /// Used both as the alert tag and as the PlayerPrefs key that stores the user's answer.
    /// </summary>
    public static readonly string ALERT_Has_Old_Purchase = "ALERTHasOldPurchase";

    /// <summary>
    /// Static, so its value survives scene reloads for the life of the process.
    /// </summary>
    public static bool mRunOneUpdateResult = true;

    private void startUp()
    {
        string neverRepeatOldPurchase = PlayerPrefs.GetString(ALERT_Has_Old_Purchase);
        // The old-purchase question appears only while no answer is stored under the key;
        // didSelectButton stores "NO" or "YES", so it is asked at most once per saved preferences.
        if (neverRepeatOldPurchase.Length == 0 && Purchase.hasOldPurchaseData())
        {
            // Texts stored in PlayerPrefs under the same keys take precedence; the localized
            // strings are only fallbacks.
            string oldPurchaseTitle = PlayerPrefs.GetString("Animation_Old_Purchase_Title", TextLocalized.getText("Animation_Old_Purchase_Title"));
            string oldPurchaseMessage = PlayerPrefs.GetString("Animation_Old_Purchase_Message", TextLocalized.getText("Animation_Old_Purchase_Message"));
            string oldPurchaseCnacel = PlayerPrefs.GetString("Animation_Old_Purchase_Cancel", TextLocalized.getText("Animation_Old_Purchase_Cancel"));
            string oldPurchaseConfirm = PlayerPrefs.GetString("Animation_Old_Purchase_Confirm", TextLocalized.getText("Animation_Old_Purchase_Confirm"));
            // Passing this as delegate routes the answer to didSelectButton; in this branch the
            // home buttons stay unwired until Cancel reruns startUp.
            AlertController.showAlert(
                this,
                HomeControl.ALERT_Has_Old_Purchase,
                oldPurchaseTitle,
            oldPurchaseMessage,
                false, false,
                oldPurchaseCnacel,
                oldPurchaseConfirm);
        }
        else
        {
            // Makes the animated graphic visible and jumps straight into the start state, since
            // the cross-fade duration is 0.
            _gAnimator.GetComponent<CanvasGroup>().alpha = 1;
            _gAnimator.CrossFade("home_graphic_start", 0);
            waitAnimation();

            // With no selected profile the manage-profile button keeps its current caption.
            if (Profile.selectedProfile != null)
                ETMethod.setButtonText(_btnManageProfile, Profile.selectedProfile.profileName);

            _btnParentsCorner.onClick.AddListener(
                delegate { buttonParentsConrnerClicked(); }
            );

            _btnMoreGame.onClick.AddListener(
                delegate
                {
                    _gmCompleteBlock_About.showView(true);
                }
            );


            // false keeps the user on the home screen after choosing a profile instead of
            // continuing to the game menu.
            _btnManageProfile.onClick.AddListener(
                delegate { buttonManageProfileClicked(false); }
            );
            _btnStartGame.onClick.AddListener(
                delegate { buttonStartGameClicked(); }
            );
            _btnMuteMusic.onClick.AddListener(
                delegate { buttonMuteMusicClicked(); }
            );
            setMuteMusicIcon();
        }
    }

    /// <summary>
    /// Chooses the mute or sound sprite from the stored setting; called after wiring and after each
    /// toggle so the icon matches the setting.
    /// </summary>
    private void setMuteMusicIcon()
    {
        Sprite sprite;
        if (AppConfig.userConfig.backgroundMusic == UserConfig.BackgroundMusic_Mute_YES)
        {
            sprite = ETMethod.loadImageFromResource("Animation/home/sprite/btn_soundMute");
        }
        else
        {
            sprite = ETMethod.loadImageFromResource("Animation/home/sprite/btn_sound");
        }
        ETMethod.setButtonImage(_btnMuteMusic, sprite);
    }

    /// <summary>
    /// Without a profile, alerts and stops. Otherwise it marks the third-from-last level of books 0
    /// and 1 complete under missions "1" and "2" with 360; each book needs at least three levels or
    /// the index is out of range.
    /// </summary>
    private void buttonTestClicked()
    {
        if (Profile.selectedProfile == null)
        {
            AlertController.showAlert(
                null,
                HomeControl.ALERT_NEED_PROFILE,
                TextLocalized.getText("STRING_HOME_Alert_Need_Profile_Title"),
                TextLocalized.getText("STRING_HOME_Alert_Need_Profile_Hint"),
                false,
                false,
                TextLocalized.getText("STRING_HOME_Alert_Need_Profile_Cancel"),
                string.Empty);
            return;
        }

        BookInfo book;

        book = GameManager.currentManager.getBook(0);
        book.loadAdvancedInfo();
        var levels = book.advancedInfo.levels;
        var level = levels[levels.Count - 3];
        Profile.selectedProfile.completeMissionLevel("1", level.text, 360);


        book = GameManager.currentManager.getBook(1);
        book.loadAdvancedInfo();
        levels = book.advancedInfo.levels;
        level = levels[levels.Count - 3];
        Profile.selectedProfile.completeMissionLevel("2", level.text, 360);

    }

    private void buttonParentsConrnerClicked()
    {
        StartCoroutine(showPersonalController());
    }

    /// <summary>
    /// The additive load keeps the home scene alive. The new scene's objects exist only from the
    /// next frame, so Find runs after one yield.
    /// </summary>
    IEnumerator showPersonalController()
    {

        //Show personal controller
        SceneManager.LoadScene("PersonalControl", LoadSceneMode.Additive);
        yield return 0;

        GameObject gm = GameObject.Find("PersonalController");
        PersonalController pc = gm.GetComponent<PersonalController>();
        pc.setDelegate(this);
    }

    /// <summary>
    /// Access opens the CS page; a decline only logs.
    /// </summary>
    public void didPersonalControlAccess()
    {
        showCSPage(true);
    }

    public void didPersonalControlDecline()
    {
        Debug.Log("didPersonalControlDecline");
    }

    private void buttonMoreGameClicked()
    {

    }

    /// <summary>
    /// Flips the stored mute setting, starts or stops music to match, persists it, then refreshes
    /// the icon.
    /// </summary>
    private void buttonMuteMusicClicked()
    {
        if (AppConfig.userConfig.backgroundMusic == UserConfig.BackgroundMusic_Mute_YES)
        {
            AppConfig.userConfig.backgroundMusic = UserConfig.BackgroundMusic_Mute_NO;
            AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0);
        }
        else
        {
            AppConfig.userConfig.backgroundMusic = UserConfig.BackgroundMusic_Mute_YES;
            AudioManager.BackgroundMusic.stopDefaultBackgroundMusic();
        }

        AppConfig.saveData();

        setMuteMusicIcon();
    }

    private void buttonStartGameClicked()
    {
        //仅有一个临时文件，直接跳转到Profile页面
        if (Profile.profiles.Count == 1 && Profile.profiles[0].isTempProfile)
        {
            buttonManageProfileClicked(true);
            return;
        }

        AppManager.sharedManager.isFirstRunTextLang = false;
        GameManager.currentManager.reload();
        // Without a selection the alert is shown and the profile screen opens as well, this time
        // without continuing to the menu.
        if (Profile.selectedProfile == null)
        {
            AlertController.showAlert(
                null,
                HomeControl.ALERT_NEED_PROFILE,
                TextLocalized.getText("STRING_HOME_Alert_Need_Profile_Title"),
                TextLocalized.getText("STRING_HOME_Alert_Need_Profile_Hint"),
                false,
                false,
                TextLocalized.getText("STRING_HOME_Alert_Need_Profile_Cancel"),
                string.Empty);
            buttonManageProfileClicked(false);
            return;
        }

        // A profile whose history is still pending downloads it before the game menu opens.
        if (Profile.selectedProfile.isWaitDownloadHistory)
        {
            StartCoroutine(downloadExistProfileHistory());
        }
        else
        {
            SceneManager.LoadScene("GameMenu");
        }
    }

    /// <summary>
    /// Shows a buttonless loading alert and waits 1 s. It then starts the history load and polls
    /// every frame until the pending flag clears. After one more frame it hides the alert by its
    /// returned handle and opens GameMenu. If the flag never clears, the loading alert stays up.
    /// </summary>
    IEnumerator downloadExistProfileHistory()
    {
        //waiting
        string alertString = AlertController.showAlert(
                                 null,
                                 "LoadingHistory",
                                 TextLocalized.getText("String_LoadingHistoryOnHomePage_Hint"),
                                 TextLocalized.getText("String_LoadingHistoryOnHomePage"),
                                 true, true,
                                 string.Empty, string.Empty);

        yield return new WaitForSeconds(1);

        Profile.selectedProfile.loadPreviousProfileHistory();

        while (Profile.selectedProfile.isWaitDownloadHistory)
        {
            yield return 0;
        }
        yield return 0;

        AlertController.getAlert(alertString).hideUI();

        SceneManager.LoadScene("GameMenu");
    }

    private void buttonManageProfileClicked(bool isSaveAndGoMenu)
    {
        // The flag is static on ProfileSettings and is read back in didSelectedProfile when the
        // profile screen reports a choice.
        ProfileSettings.SaveAndGoMenu = isSaveAndGoMenu;

        AppManager.sharedManager.isFirstRunTextLang = false;
        StartCoroutine(loadProfileController());
        // The finger idle animation stays off while the profile screen is open and is re-enabled
        // in didSelectedProfile.
        _gmFingerAnimation.enableAnimation = false;
    }

    IEnumerator loadProfileController()
    {
        SceneManager.LoadScene("ProfileControl", LoadSceneMode.Additive);
        yield return 0;
        GameObject go = GameObject.Find("ProfileController");
        go.GetComponent<ProfileController>().setDelegate(this);
    }

    /// <summary>
    /// index must be a valid position in Profile.profiles; it is saved before the profile is
    /// applied.
    /// </summary>
    public void didSelectedProfile(int index)
    {
        _gmFingerAnimation.enableAnimation = true;
        AppConfig.userConfig.profileIndex = index;
        AppConfig.saveData();

        Profile.selectedProfile = Profile.profiles[index];
        ETMethod.setButtonText(_btnManageProfile, Profile.selectedProfile.profileName);

        AppLanguageManager.updateLang(Profile.selectedProfile.profileConfig.textLang);

        // Cleared before the call, so a profile screen that the call opens again keeps the flag.
        if (ProfileSettings.SaveAndGoMenu)
        {
            ProfileSettings.SaveAndGoMenu = false;
            buttonStartGameClicked();
        }
    }

    public void visitWebSite()
    {
        // Opens the URL through the platform's default handler.
        Application.OpenURL("Http://www.evnolin.example/");
    }

    public void visitWebSite_Privacy()
    {
        Application.OpenURL("http://www.evnolin.example/LearnChineseWords/Privacy.html");
    }

    public void sendSupportEmail()
    {
        string email = "support@evnolin.example";
        // The subject is URL-escaped so its non-ASCII text survives in the mailto link.
        string subject = WWW.EscapeURL("認字識詞使用者意見及支援");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=");
    }

    /// <summary>
    /// Closing the page with no profile selected but at least one existing selects profile 0,
    /// following the same steps as didSelectedProfile apart from the SaveAndGoMenu handling.
    /// </summary>
    public void showCSPage(bool isShow)
    {
        _gameObjectCSPage.SetActive(isShow);
        if (!isShow && Profile.selectedProfile == null && Profile.profiles.Count > 0)
        {
            int index = 0;
            AppConfig.userConfig.profileIndex = index;
            AppConfig.saveData();

            Profile.selectedProfile = Profile.profiles[index];
            ETMethod.setButtonText(_btnManageProfile, Profile.selectedProfile.profileName);

            AppLanguageManager.updateLang(Profile.selectedProfile.profileConfig.textLang);
        }
    }

    #region Member Register
    public void showRegister()
    {
        // The register flow reports back through didRegisterFinished.
        MemberRegister register = new MemberRegister(this);
        register.showRegister();
    }
    #endregion

    /// <summary>
    /// Base-class callbacks: a finished check shows its result, and a finished download continues
    /// into startUp.
    /// </summary>
    public override void didCheckUpdateFinished()
    {
        doUpdateResult();
    }

    public override void didDownloadUpdateFinished()
    {
        Debug.Log("didDownloadUpdateFinished");
        startUp();
    }


    /// <summary>
    /// Hides the base method; HomeControl lists AlertControllerDelegate again so that alerts reach
    /// it. The base handling runs first.
    /// </summary>
    public new void didSelectButton(AlertController alert, int index)
    {
        base.didSelectButton(alert, index);

        if (alert.tag == ALERT_Has_Old_Purchase)
        {
            // Storing either answer stops the question from returning. Cancel reruns startUp,
            // which now takes the animation branch; confirm opens the purchase view instead.
            if (index == AlertController.Cancel)
            {
                PlayerPrefs.SetString(ALERT_Has_Old_Purchase, "NO");
                PlayerPrefs.Save();
                startUp();
            }
            else
            {
                PlayerPrefs.SetString(ALERT_Has_Old_Purchase, "YES");
                PlayerPrefs.Save();
                PurchaseXML.showPurhaseView();
            }
        }


        // Repeated here because an alert may have completed registration.
        if (AppConfig.userConfig.hasRegistered)
        {
            _btnRegister.SetActive(false);
        }
    }

    public void didRegisterFinished(bool hasLogin)
    {
        Debug.Log("didRegisterFinished");
        if (AppConfig.userConfig.hasRegistered)
        {
            _btnRegister.SetActive(false);
        }
    }
}

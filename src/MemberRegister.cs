/*
 * Opens the registration screen and, after it closes, may offer to pull earlier profiles from the
 * server, then waits on their downloads behind one alert. The constructor keeps the given
 * MonoBehaviour to run coroutines and casts it to MemberRegisterDelegate for results. mAlert holds
 * the identifier returned by Profile.loadPreviousProfile. The connection callbacks, the retry
 * coroutine and waittingProfileHistory all use it to find the waiting alert, and it is emptied
 * once that alert is finished. The delegate is told true on close when registered, and can be told
 * false again if the profile offer is declined.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MemberRegister : AlertControllerDelegate, ConnectionDelegate, RegisterControllerDelegate
{

    #region AlertControllerDelegate
    public static readonly string ALERT_LOAD_PREVIOUS_PROFILE = "LoadPreviousProfile";
    public static readonly string ALERT_LOAD_PREVIOUS_PROFILEHistory = "LoadPreviousProfileHistory";

    #endregion
    private MonoBehaviour mMonoBehaviour;
    public MemberRegister (MonoBehaviour app)
    {

        mMonoBehaviour = app;
        // The explicit cast throws InvalidCastException when app does not implement
        // MemberRegisterDelegate, so construction fails instead of leaving the delegate null.
        mDelegate = (MemberRegisterDelegate)app;
    }


    private MemberRegisterDelegate mDelegate;

    public void showRegister()
    {
        // The coroutine runs on the host MonoBehaviour, so it stops if that object is disabled or
        // destroyed.
        mMonoBehaviour.StartCoroutine(ControllerLoader.loadRegisterationController(this));
    }

    private string mAlert;
    /// <summary>
    /// Seconds retryPreviousProfile waits before sending a failed profile request again.
    /// </summary>
    private static float waitForRetrySecond = 5f;

    /// <summary>
    /// Polls once a second until no profile in Profile.profiles has isWaitDownloadHistory set. It
    /// then turns the pending alert into a closable completion message. It does nothing when mAlert
    /// is empty, and the loop has no time limit: it ends only when every flag is clear.
    /// </summary>
    private IEnumerator waittingProfileHistory()
    {
        if (mAlert != null && mAlert.Length > 0)
        {
            while (true)
            {
                // The wait comes before the first check, so even with no pending downloads the
                // alert changes at least one second later.
                yield return new WaitForSeconds(1);
                bool hadAnyHistory = false;
                foreach (Profile p in Profile.profiles)
                {
                    if (p.isWaitDownloadHistory)
                    {
                        hadAnyHistory = true;
                    }
                }
                if (hadAnyHistory == false)
                {
                    break;
                }
            }

            // Only an alert still tagged for history download is updated, and emptying mAlert
            // afterwards marks the wait as finished.
            AlertController ac = AlertController.getAlert(mAlert);
            if(ac!=null)
            {
                if (ac.tag == ALERT_LOAD_PREVIOUS_PROFILEHistory)
                {
                    ac.setHint (TextLocalized.getText("STRING_Profile_Complete_Hint"));
                    ac.setOneButton(TextLocalized.getText("STRING_Profile_Complete"));
                    ac.hiddenButton(false);
                    ac.setIsConnection(false);
                    // With this class as delegate, the completion button reports to
                    // didSelectButton, whose tag check does not match the history tag, so pressing
                    // it triggers nothing further here.
                    ac.setDelegate(this);
                    mAlert = string.Empty;
                }
            }
        }
    }

    #region RegisterControllerDelegate
    /// <summary>
    /// isShowNewProfile is not read; the outcome depends only on the saved registration flags.
    /// </summary>
    public void didRegisterControllerClosed(bool isShowNewProfile)
    {
        if (AppConfig.userConfig.hasRegistered)
        {
            if (AppConfig.userConfig.hasPreviousProfile)
            {
                // The flag is cleared and saved before the offer is shown, so each set flag yields
                // at most one offer. The delegate is then told true at once, without waiting for
                // the answer.
                AppConfig.userConfig.hasPreviousProfile = false;
                AppConfig.saveData();
                AlertController.showAlert(this, ALERT_LOAD_PREVIOUS_PROFILE, TextLocalized.getText("STRING_Must_Register_Hint"),
                    TextLocalized.getText("STRING_Must_Register_Has_Previous_Profile"), false, false,
                    TextLocalized.getText("STRING_Must_Register_Cancel"), TextLocalized.getText("STRING_Must_Register_Async"));
            }
            mDelegate.didRegisterFinished(true);
        }
        else
        {
            mDelegate.didRegisterFinished(false);
        }
    }
    #endregion
    #region AlertControllerDelegate

    /// <summary>
    /// Only the previous-profile offer is handled. Confirm starts the server request and keeps the
    /// returned alert identifier in mAlert for the connection callbacks. Any other index tells the
    /// delegate false, after it was already told true on close.
    /// </summary>
    public void didSelectButton(AlertController alert, int index)
    {
        if (alert.tag == ALERT_LOAD_PREVIOUS_PROFILE)
        {
            if (index == AlertController.Confirm)
            {
                mAlert = Profile.loadPreviousProfile(this, string.Empty);
            }
            else
            {
                mDelegate.didRegisterFinished(false);
            }
        }
    }
    #endregion
    #region ConnectionDelegate


    /// <summary>
    /// The reply must hold a "result" dictionary with a numeric "code", or parsing throws. The
    /// history path is taken only with code 0, hasData "1", a non-null profileData list and
    /// Profile.addPreviousProfile returning true. Every other outcome falls to the block below,
    /// which finishes the alert.
    /// </summary>
    public void didConnectionSuccess(int requestCode, Dictionary<string, object> result, Dictionary<string, string> header)
    {

        Dictionary<string, object> dict = result["result"] as Dictionary<string, object>;

        int code = int.Parse(dict["code"].ToString());

        if (requestCode == Profile.REQUEST_GET_PROFILE)
        {
            if (code == 0)
            {
                bool hasData = dict["hasData"].ToString().Equals("1");
                if (hasData)
                {
                    List<object> UserProfileAry = (List<object>)dict["profileData"];

                    if (UserProfileAry != null)
                    {
                        bool hasProfile = Profile.addPreviousProfile(UserProfileAry);
                        if (hasProfile)
                        {
                            // The flag is changed only in memory here; this method does not save
                            // it.
                            AppConfig.userConfig.hasPreviousProfile = false;

                            // ac is used without a null check, so the alert for mAlert must still
                            // exist at this point.
                            AlertController ac = AlertController.getAlert(mAlert);
                            ac.setHint(TextLocalized.getText("STRING_Profile_Downloading_ProfileHistory"));
                            // The new tag makes the block below skip this alert and lets
                            // waittingProfileHistory finish it later.
                            ac.tag = ALERT_LOAD_PREVIOUS_PROFILEHistory;
                            Profile.loadPreviousProfilesHistory();
                            mMonoBehaviour.StartCoroutine(waittingProfileHistory());
                        }
                    }

                }

            }

            // Without earlier profiles to load, or on an error code, the waiting alert ends here.
            AlertController pending = AlertController.getAlert(mAlert);
            // Example: code 0 with hasData "0" keeps the old tag, so the hint becomes
            // STRING_Profile_Complete_Hint, while code 1 gives STRING_Register_ConnectFail. Unlike
            // waittingProfileHistory, this path sets no delegate.
            if (pending != null && pending.tag != ALERT_LOAD_PREVIOUS_PROFILEHistory)
            {
                pending.setHint(TextLocalized.getText(code == 0 ? "STRING_Profile_Complete_Hint" : "STRING_Register_ConnectFail"));
                pending.setOneButton(TextLocalized.getText("STRING_Profile_Complete"));
                pending.hiddenButton(false);
                pending.setIsConnection(false);
                mAlert = string.Empty;
            }
        }


    }

    public void didConnectionFail(int requestCode, Dictionary<string, string> header)
    {
        // Only profile requests are retried, and each failure schedules another attempt without a
        // cap.
        if (requestCode == Profile.REQUEST_GET_PROFILE)
        {
            // A failed profile request is retried with the same alert, after a wait.
            mMonoBehaviour.StartCoroutine(retryPreviousProfile(waitForRetrySecond));
        }
    }

    private IEnumerator retryPreviousProfile(float second)
    {
        yield return new WaitForSeconds(second);
        // The returned identifier replaces mAlert, so later callbacks follow the alert this call
        // reports.
        mAlert = Profile.loadPreviousProfile(this, mAlert);
    }

    public void didConnectionUpdate(float progress)
    {
    }

    #endregion
}

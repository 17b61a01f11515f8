/*
 * Shows a keypad challenge. Start picks three random numbers and shows them as localized words in
 * a hint. onButtonPadClicked fills three slots; a full match calls didPersonalControlAccess, while
 * a mismatch calls didPersonalControlDecline, and both destroy _self after a short delay. A wrong
 * full entry is first passed to checkCheatV2. There a static counter advances through three fixed
 * entries, after which later entries are gathered into nine-digit commands for doCheat. doCheat
 * changes stars, diamonds, levels, quiz counts or a long-press flag, or wipes all data.
 */
using UnityEngine;
using AssemblyCSharp;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class PersonalController : MonoBehaviour
{

    public GameObject _self;
	public Text txtTitle;
	public Text txtHintLabel;

    public GameObject _panelProgressBack;
    public List<Text> _txtList;

    public Button btnPad0;
    public Button btnPad1;
    public Button btnPad2;
    public Button btnPad3;
    public Button btnPad4;
    public Button btnPad5;
    public Button btnPad6;
    public Button btnPad7;
    public Button btnPad8;
    public Button btnPad9;

    private List<int> _randomTargetNumber;
    private List<int> _resultTargetNumber;
	public void setDelegate(PersonalControllerDelegate _delegate)
    {
        this._delegate = _delegate;
    }
    private PersonalControllerDelegate _delegate;



	// Use this for initialization
	void Start ()
	{
		this.txtTitle.text = TextLocalized.getText ("STRING_PersonalControl");
		
            _randomTargetNumber = new List<int>();
            _resultTargetNumber = new List<int>();
            for (int ii = 0; ii < 3; ii++)
            {
                if (ii == 0)
                {
                    // Range with ints excludes its upper bound, so the first number is 2–10 and
                    // the others 1–10.
                    _randomTargetNumber.Add(UnityEngine.Random.Range(2, 11));
                }
                else
                {
                    _randomTargetNumber.Add(UnityEngine.Random.Range(1, 11));
                }
            }

			// Each number picks a localized word by key; for example, 7 reads "STRING_Personal_7".
			string num0 = TextLocalized.getText ("STRING_Personal_" + _randomTargetNumber [0]);
			string num1 = TextLocalized.getText ("STRING_Personal_" + _randomTargetNumber [1]);
			string num2 = TextLocalized.getText ("STRING_Personal_" + _randomTargetNumber [2]);
			this.txtHintLabel.text = string.Format( TextLocalized.getText ("STRING_Format_Personal_Hint"), num0,num1,num2);
        

    }

    public void onButtonPadClicked(int clickPadNumber)
    {
        // Each press fills the next text slot, so _txtList needs at least three entries. Presses
        // after the third, while the entry is checked, are ignored.
        if (_resultTargetNumber.Count >= 3)
            return;
        int txtPosition = _resultTargetNumber.Count;
        _txtList[txtPosition].text = clickPadNumber.ToString();
        _resultTargetNumber.Add(clickPadNumber);
        if (_resultTargetNumber.Count >= 3)
        {
            for (int ii = 0; ii < 3; ii++)
            {
                if (_resultTargetNumber[ii] != _randomTargetNumber[ii])
                {
                    onPressedExit();
                    return;
                }
            }

            onPressedFinished();
        }
    }

    /// <summary>
    /// With fewer than three entries, the cheat check is skipped and the decline happens without
    /// delay.
    /// </summary>
    public void onPressedExit()
    {
        StartCoroutine(iOnPressedExit());
    }

    private IEnumerator iOnPressedExit()
    {
        // Only a full wrong entry waits 0.3 s and runs the cheat check before declining.
        if (_resultTargetNumber.Count >= 3)
        {
            yield return new WaitForSeconds(0.3f);
            checkCheatV2();
        }

        if (_delegate != null) {
            _delegate.didPersonalControlDecline();
        }
        Destroy(_self);
    }

    public void onPressedFinished()
    {
        StartCoroutine(iOnPressedFinished());
    }

    private IEnumerator iOnPressedFinished()
    {
        yield return new WaitForSeconds(0.3f);
        // _delegate is used without the null check the decline path has.
        _delegate.didPersonalControlAccess();
        Destroy(_self);
    }


	/// <summary>
	/// Static, so progress through the entry sequence lasts across closing and reopening the panel
	/// within the session.
	/// </summary>
	static int cheating = 0;
	private string cheatPassword = "852";
	private string cheatData = string.Empty;

	/// <summary>
	/// Three-digit prefixes that doCheat compares with the first three digits of a command.
	/// </summary>
	private string openLevel = "096";
	private string addStar = "556";
	private string addDiamond = "951";
	private string resetGame = "012";
    private string modQuiz = "717";
    private string longPressed = "498";

	/// <summary>
	/// Static, so digits from several entries build up across panel instances until nine are
	/// gathered.
	/// </summary>
	private static string cheatDataCache = string.Empty;
    public static bool isLongPressedCheatEnable = true;

    private void checkCheatV2()
    {
        if (_resultTargetNumber.Count >= 3)
        {
            // Entry 10,1,7 at stage 0 only clears the two daily flags; since it is not 1,1,1, the
            // stage stays 0.
            if (cheating == 0 && _resultTargetNumber[0] == 10 && _resultTargetNumber[1] == 1 && _resultTargetNumber[2] == 7)
            {
                PurchaseController.DailyLoadPurchaseFlag = string.Empty;
                CheckUpdateMonoBehaviour.DailyCheckUpdateFlag = string.Empty;
            }

            // Stages advance only on exact entries in order: 1,1,1, then 1,9,10, then 8,5,2. A
            // non-matching entry leaves the stage unchanged. The first two can never match the
            // target, whose first number is at least 2, so they always arrive here.
            if (cheating==0 && _resultTargetNumber[0] == 1 && _resultTargetNumber[1] == 1 && _resultTargetNumber[2] == 1)
            {
                cheating++;
            }
            else if (cheating==1 && _resultTargetNumber[0] == 1 && _resultTargetNumber[1] == 9 && _resultTargetNumber[2] == 10)
            {
                cheating++;
            }
            else if (cheating == 2 && _resultTargetNumber[0] == 8 && _resultTargetNumber[1] == 5 && _resultTargetNumber[2] == 2)
            {
                cheating++;
            }
            else if (cheating >= 3)
            {
                
                // From stage 3 on, 10 becomes digit 0, so each entry adds exactly three
                // characters.
                if (_resultTargetNumber[0] == 10)
                {
                    _resultTargetNumber[0] = 0;
                }
                if (_resultTargetNumber[1] == 10)
                {
                    _resultTargetNumber[1] = 0;
                }
                if (_resultTargetNumber[2] == 10)
                {
                    _resultTargetNumber[2] = 0;
                }
                
                cheatDataCache += _resultTargetNumber[0].ToString() 
                    + _resultTargetNumber[1].ToString()
                    + _resultTargetNumber[2].ToString();
                

                // Entries add three digits at a time, so the cache reaches exactly nine before it
                // runs and is emptied.
                if (cheatDataCache.Length >= 9)
                {
                    doCheat(cheatDataCache);
                    cheatDataCache = string.Empty;
                }
            }
        }
    }


    /// <summary>
    /// Takes one digit per call and raises the shared counter on every call; the first three calls
    /// return false. After that, each digit must match the next digit of cheatPassword, or the
    /// panel is destroyed. Once the password is used up, digits gather in cheatData until nine,
    /// then doCheat runs and the panel is destroyed.
    /// </summary>
    private bool checkCheat(int clickPadNumber)
    {

        if (clickPadNumber == 10)
        {
            clickPadNumber = 0;
        }

        if (cheating++ >= 3)
        {

            if (cheatPassword.Length > 0)
            {
                if (cheatPassword.Substring(0, 1).Equals(clickPadNumber.ToString()))
                {
                    cheatPassword = cheatPassword.Substring(1, cheatPassword.Length - 1);
                }
                else
                {
                    Destroy(_self);
                }
            }
            else
            {
                cheatData += clickPadNumber.ToString();

                if (cheatData.Length >= 9)
                {
                    doCheat(cheatData);

                    Destroy(_self);
                }
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    private void doCheat(string cheatData)
    {

        // Only the first three digits pick the action; an unmatched prefix does nothing. Commands
        // shorter than three characters throw.
        string cheatPrefix = cheatData.Substring(0, 3);

        if (cheatPrefix == openLevel)
        {
            cheatOpenLevel(cheatData);
        } else if (cheatPrefix == addStar) {
            cheatAddStar(cheatData);
        } else if (cheatPrefix == addDiamond) {
            cheatAddDiamond(cheatData);
        } else if (cheatPrefix == resetGame) {
            cheatResetGame(cheatData);
        } else if (cheatPrefix == modQuiz)
        {
            cheatModQuiz(cheatData);
        } else if (cheatPrefix == longPressed)
        {
            cheatLongPressed(cheatData);
        }
    }

    /// <summary>
    /// Example "096000102": digits 4–5 are "00" and pass, story "01" becomes book ID "1", and phase
    /// "02" gives 2. The phase is clamped to the last level index, and that level is marked
    /// complete with 1 for the selected profile.
    /// </summary>
    private void cheatOpenLevel(string cheatData)
    {

        string cheat04_05 = cheatData.Substring(3, 2);
        string storyStr = cheatData.Substring(5, 2);
		string storyBookID = int.Parse(storyStr).ToString();

		string phaseStr = cheatData.Substring(7, 2);
		int phase = int.Parse (phaseStr);

        if (cheat04_05 != "00")
        {
            return;
        }
		
		BookInfo estoryBook = GameManager.currentManager.getBook (storyBookID);
        if (estoryBook == null)
        {
            return;
        }
        estoryBook.loadAdvancedInfo();

        int maxLevel = estoryBook.advancedInfo.levels.Count - 1;
        if (phase > maxLevel)
        {
            phase = maxLevel;
        }

		BookLevelInfo level = estoryBook.advancedInfo.levels [phase];  
        Profile.selectedProfile.completeMissionLevel(storyBookID, level.text, 1);
    }

    // 加星星
    private void cheatAddStar(string cheatData)
    {


        string cheat04_05 = cheatData.Substring(3, 2);

        // Four digits allow 0–9999 per command. Code "06" adds, "23" subtracts with a floor of 0,
        // and any other code saves unchanged.
        int star = int.Parse(cheatData.Substring(5, 4));

        if (cheat04_05.Equals("06"))   
        {//加星星
            Profile.selectedProfile.star += star;
        }
        else if (cheat04_05.Equals("23"))
        {//減星星
            Profile.selectedProfile.star -= star;
            if (Profile.selectedProfile.star < 0)
            {
                Profile.selectedProfile.star = 0;
            }
        }

        Profile.save();
    }


    // 加星石
    private void cheatAddDiamond(string cheatData)
    {

        string cheat04_05 = cheatData.Substring(3, 2);

        // Same layout as the star command: "19" adds, "87" subtracts with a floor of 0.
        int diamond = int.Parse(cheatData.Substring(5, 4));

        if (cheat04_05.Equals("19"))
        {//加星石
            Profile.selectedProfile.diamand += diamond;
        }
        else if (cheat04_05.Equals("87"))
        {//減星石
            Profile.selectedProfile.diamand -= diamond;
            if (Profile.selectedProfile.diamand < 0)
            {
                Profile.selectedProfile.diamand = 0;
            }
        }
        Profile.save();
    }

    // 重置遊戲
    private void cheatResetGame(string cheatData)
    {
        string cheat04_09 = cheatData.Substring(3, 6);
        // Only the exact digits "121221" act: all files and PlayerPrefs are deleted, the
        // AppManager object is destroyed and the app quits; Application.Quit is ignored in the
        // editor.
        if (cheat04_09.Equals("121221"))
        {
            FileManager.deleteAllFile();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Destroy(GameObject.Find("AppManager"));
            Application.Quit();
        }
    }

    // 背熟測驗
    private void cheatModQuiz(string cheatData)
    {
        string cheat04_05 = cheatData.Substring(3, 2);
        if (cheat04_05.Equals("25"))
        {
            // Two two-digit counts, each 0–99, replace the static counts on
            // GamePlay_TestController.
            int quizCount = int.Parse( cheatData.Substring(5, 2) );
            int testCount = int.Parse( cheatData.Substring(7, 2) );

            GamePlay_TestController.quizCount = quizCount;
            GamePlay_TestController.testCount = testCount;
        }
    }

    // 長按詞彙彈窗
    private void cheatLongPressed(string cheatData)
    {
        string cheat04_09 = cheatData.Substring(3, 6);
        // "293847" enables the flag and "293848" disables it; other digits leave it, and it starts
        // true.
        if (cheat04_09.Equals("293847"))
        {
            isLongPressedCheatEnable = true;
        }
        else if(cheat04_09.Equals("293848"))
        {
            isLongPressedCheatEnable = false;
        }
    }


}

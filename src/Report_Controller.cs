/*
 * Builds the report screen with one row per book that is not ComingSoon. It then colours each
 * character the selected profile has learned and fills in the profile summary. createReportInfo
 * must run first, because loadUserProfileInfo colours rows through the _subContents map it fills.
 * Navigation index 0 or below returns to the GameMenu scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Report_Controller : MonoBehaviour, NavigationBarDelegate {

    public Canvas _canvas;
    public NavigationBar _navigationBar;
    public GameObject _panelLeft;
    public GameObject _panelRight;
    public ScrollRect _scrContent;
    public Report_User_Main_Content _userMainContent;
    public Report_User_Sub_Content _userSubContent;
    public Dictionary<string, Report_User_Sub_Content> _subContents;
    private List<string> _LearnedUniqueWord = new List<string>();
    private List<string> _LearnedUniqueOtherWord = new List<string>();

    private Dictionary<string, Dictionary<int, Image>> textImageDictionary;

    private float bookSpacing = 100;

    private string dateFormat = "dd-MM-yyyy";

    void Start() {
        Device.logHistory("Report");

        _navigationBar._delegate = this;
        _navigationBar.enableTitle(true);
        _navigationBar.setTitle(TextLocalized.getText("Report_Title"));

        _subContents = new Dictionary<string, Report_User_Sub_Content>();

        createReportInfo();
        loadUserProfileInfo();
    }

    /// <summary>
    /// Rows are stacked downward from y = -70, each next one lower by its height plus bookSpacing.
    /// With two rows of height 300 they sit at -70 and -470, the final y is -870, and the scroll
    /// content becomes 870 high.
    /// </summary>
    void createReportInfo() {

        float currentYPosition = -70;

        for (int i = 0; i < GameManager.currentManager.getBookCount(); i++) {

            BookInfo bookInfo = GameManager.currentManager.getBook(i);

            if (bookInfo.status == BookInfo.BookStatus.ComingSoon) {
                continue;
            }

            // Clones and activates the template row, so the template itself can stay inactive.
            GameObject subContentObject = Instantiate(_userSubContent.gameObject);
            subContentObject.SetActive(true);

            subContentObject.transform.SetParent(_scrContent.content);
            subContentObject.transform.localScale = Vector3.one;

            RectTransform rectTrans = subContentObject.GetComponent<RectTransform>();
            rectTrans.anchoredPosition = new Vector2(0, currentYPosition);

            Report_User_Sub_Content subContent = subContentObject.GetComponent<Report_User_Sub_Content>();
            subContent.setImageBackground(bookInfo.getReportSprite(Profile.selectedProfile.profileConfig.textLang));



            // Preparing books only get the preparing overlay. For the rest, an unpurchased book
            // with a free trial gets the trial dim; otherwise the dim follows purchase.
            if (bookInfo.status == BookInfo.BookStatus.Preparing) {
                subContent.setIsPreparing(bookInfo.status == BookInfo.BookStatus.Preparing);
            } else {
                subContent.setIsPreparing(bookInfo.status == BookInfo.BookStatus.Preparing);

                if (bookInfo.hasFreeTrial && !bookInfo.isPurchased) {
                    subContent.setDimAsTrial(true);
                } else {
                    subContent.setDim(!bookInfo.isPurchased);
                }
            }


            // Only single-character texts fill row slots, numbered in order. A book may have no
            // more such texts than its row has slots and none repeated, since setText indexes an
            // array and adds to a dictionary.
            int contentIdx = 0;
            foreach (string t in bookInfo.basicInfo.text) {
                if (t.Length > 1) {
                    continue;
                }
                subContent.setText(contentIdx++, t);
            }

            // bookID is later matched against history mission ids and book ids; two books with one
            // id would make Add throw.
            _subContents.Add(bookInfo.bookID, subContent);

            currentYPosition -= rectTrans.sizeDelta.y + bookSpacing;
        }


        RectTransform content = _scrContent.content;
        content.sizeDelta = new Vector2(_scrContent.content.sizeDelta.x, Mathf.Abs(currentYPosition));
    }

    public void loadUserProfileInfo() {

        // Entries whose mission is not shown here, multi-character texts, and characters already
        // counted are skipped.
        if (Profile.selectedProfile.profileHistoryArray != null) {

            foreach (ProfileHistory profileHistory in Profile.selectedProfile.profileHistoryArray) {

                if (_subContents.ContainsKey(profileHistory.missionID)) {

                    if (_LearnedUniqueOtherWord.Contains(profileHistory.missionText)) {
                        continue;
                    }

                    if (_LearnedUniqueWord.Contains(profileHistory.missionText)) {
                        continue;
                    }


                    if (profileHistory.missionText.Length > 1) {
                        continue;
                    }


                    // The character is coloured in the row of every book shown that contains it,
                    // and counted once.
                    foreach (BookInfo bookInfo in GameManager.currentManager.getBookList()) {
                        if (bookInfo.basicInfo.text.Contains(profileHistory.missionText) && _subContents.ContainsKey(bookInfo.bookID)) {

                            _subContents[bookInfo.bookID].addColor(profileHistory.missionText);
                        }
                    }
                    _LearnedUniqueWord.Add(profileHistory.missionText);

                    _LearnedUniqueOtherWord.Add(profileHistory.missionText);
                }
            }
        }

        _userMainContent.setName(TextLocalized.getText(Profile.selectedProfile.profileName));
        // Slot 0 shows the creation date, slot 1 the play time from intToDateTime, and slot 2 the
        // number of distinct learned characters followed by a localized quantifier.
        _userMainContent.setContent(0, TextLocalized.getText("Report_ProfileCreateDate"), Profile.selectedProfile.createDate.ToString(dateFormat));
        _userMainContent.setContent(1, TextLocalized.getText("Report_TotalPlayedTime"), intToDateTime(Profile.selectedProfile.playTime));
        _userMainContent.setContent(2, TextLocalized.getText("Report_TotalPlayedText"), _LearnedUniqueWord.Count + TextLocalized.getText("Report_PlayedText_Quantifier"));


    }

    /// <summary>
    /// Turns a count of seconds into a localized string. An hour or more shows hours and minutes
    /// and drops the seconds: 3725 gives (1, 2). Less shows minutes and seconds: 125 gives (2, 5).
    /// </summary>
    public string intToDateTime(int dateTimeInteger) {

        int hours = dateTimeInteger / 3600; //get the hour

        int secondsLeft = dateTimeInteger % 3600; //subtract the# of seconds taken by the hour
        int minutes = secondsLeft / 60; //get the minutes
        int seconds = secondsLeft % 60; //subtract the # of seconds taken up by the minutes, and you're left with the seconds

        if (hours > 0) {
            return string.Format(TextLocalized.getText("Report_Format_Hour_And_Minute"), hours, minutes);
        } else {
            return string.Format(TextLocalized.getText("Report_Format_Minute_And_Second"), minutes, seconds);
        }

    }

    /// <summary>
    /// Any index of 0 or below, including -1, goes to the GameMenu scene; other indexes do nothing.
    /// </summary>
    public void didNavigationIndexClicked(int index) {
        if (index <= 0) {
            SceneManager.LoadScene("GameMenu");
        }
    }

}

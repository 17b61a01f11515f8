/*
 * Lists every book as a grid of MissionExample tiles and routes a tap to the mission map, an
 * alert, or a file download first. reloadTable builds the grid from GameManager, and each tile
 * reports back through didMissionExampleSelected. When a purchased book lacks downloaded data, the
 * shared AppFileDownloader gets this object as its delegate. Its no-new-files and end callbacks
 * both reload words and load MissionMap. Answering the continue-next-mission alert picks a book
 * from the unlock chain before the same download-or-load step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp;
using UnityEngine.SceneManagement;

public class MissionSelection : CheckUpdateMonoBehaviour, AppFileDownloaderDelegate, AlertControllerDelegate, LoadingManagerDelegate, NavigationBarDelegate, MissionExampleDelegate
{

    /// <summary>
    /// Tag compared in didSelectButton; only alerts raised with it get the continue handling.
    /// </summary>
    string TAG_ContinueNextMission = "ContinueNextMission";
    // ========================================
    // Outlet
    // ========================================
    public NavigationBar _navigationBar;
    public GameObject _canvas;
    public ScrollRect _scrollRect;
    public GameObject _defaultCell;
    public List<GameObject> _cells;
    public GameObject _scrollablePanel;
    public GameObject _gmFinger;

    /// <summary>
    /// Overwritten in Start with AppManager's downloader, so any Inspector value is replaced.
    /// </summary>
    public AppFileDownloader downloader;

    #region AppFileDownloaderDelegate

    /// <summary>
    /// Explicit interface implementation, reachable only through an AppFileDownloaderDelegate
    /// reference. With new files the download starts and the scene change waits for
    /// didAppFileDownloaderEnd; without, the same finishing steps run at once.
    /// </summary>
    void AppFileDownloaderDelegate.didAppFileDownloaderHasNewFiles(AppFileDownloader downloader, bool hasFile)
    {
        if (hasFile)
        {
            downloader.startDownload();
        }
        else
        {
            if (downloader != null)
            {
                downloader.gameObject.SetActive(false);
            }
            GameManager.currentManager.reloadWords ();
            // Each path in this class that loads MissionMap sets MissionMap.finishedLevel to -1
            // first.
            MissionMap.finishedLevel = -1;
            LoadingManager.sharedManager.loadLevel("MissionMap");
        }
    }


    #endregion

    public override void didCheckUpdateFinished()
    {

    }

    public override void didDownloadUpdateFinished()
    {

    }

    public void didEndingAnimationFinished()
    {
        
	}



    // Use this for initialization
    void Start()
    {
        Device.logHistory("Book_List");
        AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0);
        _navigationBar._delegate = this;
        _navigationBar.enableTitle(true);
        _navigationBar.setTitle(TextLocalized.getText("String_MissionSelection_Title"));
        _navigationBar.enableScore(true);
        _navigationBar.reloadScore();

        reloadTable();
        LoadingManager.sharedManager.setLoadLevelEnd(this);

        // The downloader is assigned only here, so tile taps that need a download depend on Start
        // having run.
        this.downloader = AppManager.sharedManager._dataDownloader;
    }

    //Table 담당 인스턴스 클리어
    private void tableViewClear()
    {
        foreach (GameObject c in _cells)
        {
            Destroy(c);
        }
        _cells.Clear();
    }

    /// <summary>
    /// Returns the count as a float; reloadTable compares its int index against it on every pass.
    /// </summary>
    private float tableRowCount()
    {
        return GameManager.currentManager.getBookCount();
    }

    /// <summary>
    /// With numPerRow 4 and minHorizontalOffset 6, the width left after four cells is split into
    /// six gaps. One gap goes between each pair of cells, and the other three are halved to pad
    /// each side. Example: canvas 2048 and cell 400 leave 448, a gap of about 74.7 and a left
    /// margin of 1.5 × 74.7 = 112.
    /// </summary>
    private void reloadTable()
    {
        tableViewClear();

        int numPerRow = 4;
        int minHorizontalOffset = 6;

        RectTransform canvasRectT = _canvas.GetComponent<RectTransform>();
        RectTransform defaultCellRectT = _defaultCell.GetComponent<RectTransform>();

        // This is the total free width, not only the right side; a canvas narrower than four cells
        // makes it and every gap negative.
        float rightMargin = canvasRectT.sizeDelta.x - (defaultCellRectT.sizeDelta.x * numPerRow);
        float midMargin = rightMargin / minHorizontalOffset;
        float elementLeftMargin = (minHorizontalOffset - (numPerRow - 1)) / 2f * midMargin;

        float startOffsetX = elementLeftMargin;

        float startOffsetY = -150;
        float mOffsetX = midMargin;
        float mOffsetY = 100;

        float tOffsetX = startOffsetX;
        float tOffsetY = startOffsetY;

        for (int i = 0; i < tableRowCount(); i++)
        {
            GameObject c = Instantiate(_defaultCell);

            c.transform.SetParent(_scrollablePanel.transform);
            c.transform.localScale = new Vector3(1,1,1);

            c.name = i + "";

            RectTransform cRect = c.GetComponent<RectTransform>();
            cRect.anchoredPosition = new Vector2(tOffsetX, tOffsetY);
            // Each cell moves the cursor right by its width plus one gap; after every fourth cell
            // the cursor returns left and drops a row.
            tOffsetX += cRect.sizeDelta.x + mOffsetX;
            if ((i + 1) % numPerRow == 0)
            {
                tOffsetX = startOffsetX;
                // The drop uses the cell width, not its height, so rows are spaced as if cells
                // were square, plus 100.
                tOffsetY -= cRect.sizeDelta.x + mOffsetY;
            }
            else if (i == tableRowCount() - 1)
            {
                // A final partial row also drops, so after the loop -tOffsetY is the full content
                // depth. Example: six books fill row one with cells 1–4, drop after the fourth,
                // put 5–6 in row two and drop again after the sixth.
                tOffsetY -= cRect.sizeDelta.x + mOffsetY;
            }

            BookInfo info = GameManager.currentManager.getBook(i);
            MissionExample m = c.GetComponent<MissionExample>();
            m.setDelegate(this);
            m.setContent(info);

			// Only unpurchased books that have a previous mission show the lock; a previousMission
			// of "-1" is never locked.
			m.setMissionIsPurchaseLocked ( !info.isPurchased && !info.basicInfo.previousMission.Equals("-1") );
			
		
            // ComingSoon and Preparing both dim the tile and hide completion; the bool passed
            // picks the overlay.
            if (info.status == BookInfo.BookStatus.ComingSoon || info.status == BookInfo.BookStatus.Preparing)
            {
                if (info.status == BookInfo.BookStatus.ComingSoon)
                {
                    m.setMissionIsComingSoon(true, TextLocalized.getText("STRING_MissionSelection_ComingSoon"));
                }
                else if (info.status == BookInfo.BookStatus.Preparing)
                {
                    m.setMissionIsComingSoon(false, TextLocalized.getText("STRING_MissionSelection_Preparing"));
                }
                m.setIsComplete(false);
            }
            else {
                m.setIsComplete(info.isComplete);
				// The finger marker is moved for each available book, so it ends beside the last
				// such book in the list, offset (355, -400) from that tile.
				_gmFinger.GetComponent<RectTransform> ().anchoredPosition = m.GetComponent<RectTransform> ().anchoredPosition + new Vector2(355,-400);
            }
            _cells.Add(c);
        }

		// As last sibling, the marker is drawn after its siblings, on top in UI order.
		this._gmFinger.GetComponent<RectTransform>().SetAsLastSibling();

        Vector2 natSize = ETMethod.getNatSize(_scrollRect.gameObject.GetComponent<RectTransform>());
        // Scrolling is enabled only when the rows reach deeper than the view height from
        // ETMethod.getNatSize.
        _scrollRect.enabled = natSize.y < -tOffsetY;
    }

    #region MissionExampleDelegate

    public void didMissionExampleSelected(BookInfo m)
    {
        // While the campaign-finished preference is "TRUE" and WWWConnection reports a connection,
        // taps are ignored altogether.
        if (PlayerPrefs.GetString(CampaignHelper.GetCampaignFinishedFlag).Equals("TRUE") && WWWConnection.isConnected()==true)
        {
            return;
        }

        // Stored before the status check, so even a ComingSoon tap changes the selected book.
        GameManager.currentManager.selectedBook = m;

        if (m.status == BookInfo.BookStatus.ComingSoon)
        {

        }
        else if (m.status == BookInfo.BookStatus.Preparing)
        {
            string content = string.Empty;

            content = string.Format(TextLocalized.getText("Alert_StoryBook_Preparing_Content_Format"), m.bookName);

            // The alert gets no delegate, so its OK button leads to nothing in this class.
            AlertController.showAlert(null, "SelectMissionAlert", TextLocalized.getText("Alert_StoryBook_Preparing_Title"),
                content, false, false, "OK", string.Empty);
        }
        else if (m.status == BookInfo.BookStatus.NoFileData)
        {
            this.showNeedUpdateAlert();
        }
        else
        {
            // The download check below reads isDownloadedAdvancedInfo and getMissingText after
            // this load.
            if (m.isLoadedAdvancedInfo == false)
            {
                m.loadAdvancedInfo();
            }

            MissionMap.finishedLevel = -1;
            // A download runs when a purchased book lacks advanced data or reports missing text;
            // other books load the map directly. The OBB file is added only while AppManager
            // reports it as not downloaded.
            if (m.isPurchased && (!m.isDownloadedAdvancedInfo || m.getMissingText().Length > 0))
            {
                downloader._delegate = this;
                downloader.gameObject.SetActive(true);
                if (AppManager.sharedManager.obbFileDownloaded == false)
                {
                    downloader.isOBBFileInclude = true;
                }
                downloader.setDownloadBookID(m.bookID);
            }
            else
            {
                LoadingManager.sharedManager.loadLevel("MissionMap");
            }
        }

    }

    /// <summary>
    /// Index 0 or below returns to GameMenu; higher indices do nothing.
    /// </summary>
    public void didNavigationIndexClicked(int index)
    {
        if (index <= 0)
        {
            SceneManager.LoadScene("GameMenu");
        }
    }

    /// <summary>
    /// Because this class lists AlertControllerDelegate itself, interface calls reach this hiding
    /// method, which runs the base handling first.
    /// </summary>
    public new void didSelectButton(AlertController alert, int index)
    {
        base.didSelectButton(alert, index);

        if (alert.tag.Equals(TAG_ContinueNextMission))
        {
            // Confirm keeps the selected book. Example of the backward walk: C's previous is B,
            // B's is A, A's is "-1". With C selected, B incomplete and A complete, it moves to B
            // and stops, so B is chosen.
            BookInfo unlockBook = GameManager.currentManager.selectedBook;

            // On any answer but Confirm, this walks back through earlier books. It stops at the
            // first book in the chain, at one whose previous book is complete or not found.
            if (index != AlertController.Confirm)
            {
                while (true)
                {
                    if (unlockBook.basicInfo.previousMission.Equals("-1") == true)
                    {
                        break;
                    }
                    else
                    {
                        BookInfo previousBook = unlockBook.basicInfo.getPreviousMission;
                        if (previousBook != null) {
                            if (previousBook.isComplete == true)
                            {
                                break;
                            }
                            else
                            {
                                unlockBook = previousBook;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            GameManager.currentManager.selectedBook = unlockBook;

            // This is the same download-or-load choice as a tile tap, but finishedLevel is reset
            // only on the direct-load branch; the download path resets it in the end callback.
            if (unlockBook.isPurchased && (!unlockBook.isDownloadedAdvancedInfo || unlockBook.getMissingText().Length > 0))
            {
                downloader._delegate = this;
                downloader.gameObject.SetActive(true);
                if (AppManager.sharedManager.obbFileDownloaded == false)
                {
                    downloader.isOBBFileInclude = true;
                }
                downloader.setDownloadBookID(unlockBook.bookID);
            }
            else
            {
                MissionMap.finishedLevel = -1;
                LoadingManager.sharedManager.loadLevel("MissionMap");
            }
        }
    }
    #endregion


    public void didAppFileDownloaderProgress(AppFileDownloader downloader, float progress, int fileCount, int fileTotalCount)
    {
  
    }

    /// <summary>
    /// Runs when the download finishes: the downloader is hidden, the words are reloaded and the
    /// map loads.
    /// </summary>
    public void didAppFileDownloaderEnd(AppFileDownloader downloader)
    {
        if (downloader != null)
        {
            downloader.gameObject.SetActive(false);
        }
        GameManager.currentManager.reloadWords ();
        MissionMap.finishedLevel = -1;
        LoadingManager.sharedManager.loadLevel("MissionMap");
    }
}

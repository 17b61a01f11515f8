using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterBooks ()
	{
		Host.RegisterScene ("Vocabulary", BuildVocabulary);
		Host.RegisterScene ("StoryBook", BuildStoryBook);
		Host.RegisterScene ("Report", BuildReport);
	}

	// ---- Vocabulary: one page a book, made from the VocabularyCell prefab
	static void BuildVocabulary ()
	{
		Canvas canvas = Canvas ("Vocabulary");
		canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1536);
		VocabularyController vocabulary = canvas.gameObject.AddComponent<VocabularyController> ();
		vocabulary._canvas = canvas.gameObject;
		ScrollRect scroll = Make<ScrollRect> ("ContentPanel", canvas.transform);
		vocabulary._contentPanel = scroll.gameObject;
		vocabulary._scrollabelPanel = UI ("ScrollabelPanel", scroll.transform);
		scroll.content = vocabulary._scrollabelPanel.GetComponent<RectTransform> ();
		vocabulary._defaultExampleCell = Host.Asset (VocabularyCellPrefab);
		Host.Wire (vocabulary);
	}

	/// <summary>A book's page: five word buttons and three star-ball quiz slots on the main panel, the dim panels over it.</summary>
	static GameObject VocabularyCellPrefab ()
	{
		VocabularyCell cell = Make<VocabularyCell> ("VocabularyCell");
		cell.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1230, 1300);
		cell._gmMainContentPanel = UI ("MainContentPanel", cell.transform);
		Transform main = cell._gmMainContentPanel.transform;
		cell._imgContent = Make<Image> ("ImgContent", main);
		cell._btnTextList = new List<Button> ();
		for (int i = 0; i < 5; i++) cell._btnTextList.Add (Button ("BtnText" + i, main));
		cell._gmStarBallPanel = UI ("StarBallPanel", main);
		cell._btnQuizList = new List<Button> ();
		cell._imgQuizLockList = new List<Image> ();
		for (int i = 0; i < 3; i++) {
			Button quiz = Button ("BtnQuiz" + i, cell._gmStarBallPanel.transform);
			cell._btnQuizList.Add (quiz);
			cell._imgQuizLockList.Add (Make<Image> ("ImgQuizLock", quiz.transform));
		}
		cell._btnDiamond = Button ("BtnDiamond", main);
		cell._btnBook = Button ("BtnBook", main);
		cell._gmFullDimPanel = UI ("FullDimPanel", cell.transform);
		cell._btnPurchaseLock = Button ("BtnPurchaseLock", cell._gmFullDimPanel.transform);
		cell._btnPreparingLock = Button ("BtnPreparingLock", cell._gmFullDimPanel.transform);
		cell._gmFreeTrialDimPanel = UI ("FreeTrialDimPanel", cell.transform);
		cell._btnFreeTrialLock = Button ("BtnFreeTrialLock", cell._gmFreeTrialDimPanel.transform);
		cell._gmOtherFullDimPanel = UI ("OtherFullDimPanel", cell.transform);
		cell._btnComingSoon = Button ("BtnComingSoon", cell._gmOtherFullDimPanel.transform);
		return cell.gameObject;
	}

	// ---- StoryBook: one page a story entry, made from the StoryBookCell prefab
	static void BuildStoryBook ()
	{
		Canvas canvas = Canvas ("StoryBook");
		canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1536);
		StoryBook story = canvas.gameObject.AddComponent<StoryBook> ();
		story._canvas = canvas;
		story._scrContent = Make<ScrollRect> ("ScrContent", canvas.transform);
		story._scrContent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1316);
		story._scrContent.content = UI ("Content", story._scrContent.transform).GetComponent<RectTransform> ();
		story._cellContent = Host.Asset (StoryBookCellPrefab);
		Host.Wire (story);
		story._btnNext.gameObject.SetActive (false);
		story._btnBack.gameObject.SetActive (false);
		story._btnFinish.gameObject.SetActive (false);
	}

	/// <summary>A page: the picture above, the sentence's character cells below, the two speak buttons.</summary>
	static GameObject StoryBookCellPrefab ()
	{
		StringDragDropHelper helper = Wired<StringDragDropHelper> ("HelperCell");
		helper.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 200);
		StoryBookCell cell = Make<StoryBookCell> ("StoryBookCell");
		cell._helperCell = helper.gameObject;
		cell._topPanel = UI ("TopPanel", cell.transform);
		cell._topImage = Make<Image> ("TopImage", cell._topPanel.transform);
		cell._bottomPanel = UI ("BottomPanel", cell.transform);
		cell._btnSpeakCantonese = Button ("BtnSpeakCantonese", cell.transform);
		cell._btnSpeakPutonghua = Button ("BtnSpeakPutonghua", cell.transform);
		cell.idleTrigger = Make<ETAnimation_IdleTrigger> ("IdleTrigger", cell.transform);
		cell.idleTrigger.animators = new Animator[] {
			cell._btnSpeakCantonese.gameObject.AddComponent<Animator> (),
			cell._btnSpeakPutonghua.gameObject.AddComponent<Animator> ()
		};
		return cell.gameObject;
	}

	// ---- Report: the profile's summary and one row a book, made from the row prefab
	static void BuildReport ()
	{
		Canvas canvas = Canvas ("Report");
		Report_Controller report = canvas.gameObject.AddComponent<Report_Controller> ();
		report._canvas = canvas;
		report._scrContent = Make<ScrollRect> ("ScrContent", canvas.transform);
		report._scrContent.content = UI ("Content", report._scrContent.transform).GetComponent<RectTransform> ();
		Report_User_Main_Content user = Make<Report_User_Main_Content> ("UserMainContent", canvas.transform);
		user._txtName = Make<Text> ("TxtName", user.transform);
		user._txtTitle = new Text [3];
		user._txtContent = new Text [3];
		for (int i = 0; i < 3; i++) {
			user._txtTitle [i] = Make<Text> ("TxtTitle" + i, user.transform);
			user._txtContent [i] = Make<Text> ("TxtContent" + i, user.transform);
		}
		report._userMainContent = user;
		report._userSubContent = Host.Asset (ReportRowPrefab);
		Host.Wire (report);
	}

	/// <summary>A book's row: its report image, a slot a character, the dim views (hidden until the code shows them).</summary>
	static Report_User_Sub_Content ReportRowPrefab ()
	{
		Report_User_Sub_Content row = Make<Report_User_Sub_Content> ("UserSubContent");
		row.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1800, 300);
		row._txtText = new Image [5];
		for (int i = 0; i < row._txtText.Length; i++) row._txtText [i] = Make<Image> ("Text" + i, row.transform);
		Host.Wire (row);
		foreach (GameObject dim in new[] { row._gmDimView, row._gmDimViewLastTen, row._gmFullDim, row._gmPreparing }) dim.SetActive (false);
		return row;
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterTest ()
	{
		Host.RegisterScene ("GamePlay_Test", BuildTest);
	}

	// ---- GamePlay_Test: the fill-the-gap pages, a page each question, with the hearts and the alerts
	static void BuildTest ()
	{
		Canvas canvas = Canvas ("GamePlay_Test");
		GamePlay_TestController test = canvas.gameObject.AddComponent<GamePlay_TestController> ();
		test._canvas = canvas.gameObject;
		test._canvas.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 1536);
		test._contentPanel = UI ("ContentPanel", canvas.transform);
		test._contentPanel.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		test._scrollabelPanel = UI ("ScrollabelPanel", test._contentPanel.transform);
		test._navigationBar = Wired<NavigationBar> ("NavigationBar", canvas.transform);
		Make<Animator> ("root_life", test._navigationBar.transform);
		test._defaultExampleCell = Host.Asset (TestCell);

		test._gm_Alert = UI ("Alert", canvas.transform);
		test._gm_Alert_Right = AlertPanel ("AlertRight", test._gm_Alert);
		test._btn_Alert_Right = Button ("BtnNext", test._gm_Alert_Right.transform);
		test._gm_Alert_Finish = AlertPanel ("AlertFinish", test._gm_Alert);
		test._btn_Alert_Finish = Button ("BtnFinish", test._gm_Alert_Finish.transform);
		test._gm_Alert_Fail = AlertPanel ("AlertFail", test._gm_Alert);
		test._btn_Alert_Fail_Try = Button ("BtnTryAgain", test._gm_Alert_Fail.transform);
		test._btn_Alert_Fail_Cancel = Button ("BtnExit", test._gm_Alert_Fail.transform);
		test._gm_Alert.SetActive (false);
	}
	static GameObject AlertPanel (string name, GameObject parent)
	{
		GameObject panel = UI (name, parent.transform);
		panel.AddComponent<CanvasGroup> ().alpha = 0;
		return panel;
	}

	/// <summary>The page prefab: the word row (targets) and the tiles to choose from share one origin, as drops compare local positions.</summary>
	static GameObject TestCell ()
	{
		TestContentCell cell = Make<TestContentCell> ("TestContentCell");
		cell._imgBackground = Make<Image> ("Background", cell.transform);
		cell._gamePanel = UI ("GamePanel", cell.transform);
		cell._targetPanel = UI ("TargetPanel", cell._gamePanel.transform);
		cell._helperPanel = UI ("HelperPanel", cell._gamePanel.transform);
		cell._choosePanel = UI ("ChoosePanel", cell._gamePanel.transform);
		cell._targetLocationPanel = UI ("TargetLocationPanel", cell.transform);
		cell._chooseLocationPanel = UI ("ChooseLocationPanel", cell.transform);
		cell._chooseLocationPanel.GetComponent<RectTransform> ().sizeDelta = new Vector2 (2048, 500);
		cell._gmActionPanel = UI ("ActionPanel", cell.transform);
		cell._gmActionPanel.AddComponent<CanvasGroup> ().alpha = 0;
		cell._btnSpeakCantonese = Button ("BtnSpeakCantonese", cell._gmActionPanel.transform);
		cell._btnSpeakPutonghua = Button ("BtnSpeakPutonghua", cell._gmActionPanel.transform);
		cell.idleTrigger = Make<ETAnimation_IdleTrigger> ("IdleTrigger", cell.transform);
		cell.idleTrigger.animators = new[] { cell._btnSpeakCantonese.gameObject.AddComponent<Animator> (), cell._btnSpeakPutonghua.gameObject.AddComponent<Animator> () };
		cell.testDemo = Make<TestDemo> ("TestDemo", cell.transform);
		cell.testDemo.gameObject.SetActive (false);

		StringDragDropTarget target = Make<StringDragDropTarget> ("TargetCell");
		target._imgBorder = Make<Image> ("Border", target.transform);
		target._adjustPanel = Make<Image> ("AdjustPanel", target.transform).gameObject;
		target.GetComponent<RectTransform> ().sizeDelta = new Vector2 (200, 200);
		cell._defaultTargetCell = target.gameObject;
		// no Animator on the tile: the code then glides it back without the "moving_text" state
		StringDragDropHelper helper = Make<StringDragDropHelper> ("HelperCell");
		helper._adjustPanel = UI ("AdjustPanel", helper.transform);
		helper._imageText = Make<Image> ("ImageText", helper._adjustPanel.transform);
		cell._defaultHelperCell = helper.gameObject;
		cell._defaultBorderCell = Make<Image> ("BorderCell").gameObject;
		return cell.gameObject;
	}
}

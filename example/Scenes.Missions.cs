using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterMissions ()
	{
		Host.RegisterScene ("GameMenu", BuildGameMenu);
		Host.RegisterScene ("MissionSelection", BuildMissionSelection);
		Host.RegisterScene ("MissionMap", BuildMissionMap);
	}

	// ---- the game menu: four buttons and the bar (the menu adds its listeners itself)
	static void BuildGameMenu ()
	{
		Canvas canvas = Canvas ("GameMenu");
		GameMenu menu = canvas.gameObject.AddComponent<GameMenu> ();
		Host.Wire (menu);
	}

	// ---- the book grid: a cell prefab with its overlays, laid out on the scrollable panel
	static void BuildMissionSelection ()
	{
		Canvas canvas = Canvas ("MissionSelection");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (2048, 1536);
		MissionSelection selection = canvas.gameObject.AddComponent<MissionSelection> ();
		selection._canvas = canvas.gameObject;
		selection._cells = new List<GameObject> ();
		selection._scrollRect = Make<ScrollRect> ("ScrollRect", canvas.transform);
		((RectTransform)selection._scrollRect.transform).sizeDelta = new Vector2 (2048, 1336);
		selection._scrollablePanel = UI ("ScrollablePanel", selection._scrollRect.transform);
		selection._scrollRect.content = (RectTransform)selection._scrollablePanel.transform;
		selection._gmFinger = UI ("Finger", selection._scrollablePanel.transform);
		selection._defaultCell = Host.Asset (() => {
			MissionExample cell = Wired<MissionExample> ("MissionExample");
			((RectTransform)cell.transform).sizeDelta = new Vector2 (400, 400);
			cell._imgComplete.AddComponent<Button> ();
			cell._imgComplete.SetActive (false);
			cell._imgLockImage.gameObject.SetActive (false);
			cell._imgComingSoon.gameObject.SetActive (false);
			cell._imgPreparing.gameObject.SetActive (false);
			return cell.gameObject;
		});
		Host.Wire (selection);
		// the downloader is the app's own, taken in Start
		UnityEngine.Object.DestroyImmediate (selection.downloader.gameObject);
		selection.downloader = null;
	}

	// ---- the level map: background, path, player, level cell prefabs, reward flights and the two blocks
	static void BuildMissionMap ()
	{
		Canvas canvas = Canvas ("MissionMap");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (1024, 768);
		MissionMap map = canvas.gameObject.AddComponent<MissionMap> ();
		map._canvas = canvas.gameObject;
		map._scrollRect = Make<ScrollRect> ("ScrollRect", canvas.transform);
		((RectTransform)map._scrollRect.transform).sizeDelta = new Vector2 (1024, 768);
		map._scrollRect.gameObject.AddComponent<CanvasGroup> ();
		map._gmScrollable = UI ("Scrollable", map._scrollRect.transform);
		map._gmScrollable.AddComponent<CanvasGroup> ();
		map._scrollRect.content = (RectTransform)map._gmScrollable.transform;
		map._gmContent = UI ("Content", map._gmScrollable.transform);
		map._viewBackground = UI ("Background", map._gmContent.transform);
		map._gmLevelPanel = UI ("LevelPanel", map._gmContent.transform);
		map._gPlayerAnimator = Make<Animator> ("Player", map._gmContent.transform);
		map._gPlayer = map._gPlayerAnimator.gameObject;
		map._curve = Make<BezierCurve> ("Curve", map._gmContent.transform);
		map._curve.Reset ();
		map.fingerAnimation = Make<FingerIdleAnimation> ("Finger", map._gmContent.transform);
		Make<Image> ("FingerImage", map.fingerAnimation.transform);

		map._completeCell = LevelCell ("CompleteCell", true, true);
		map._nextPlayCell = LevelCell ("NextPlayCell", true, false);
		map._purchaseLockedCell = LevelCell ("PurchaseLockedCell", false, true, "ImgLock");
		map._diamondCell = LevelCell ("DiamondCell", false, true);
		map._dragBallCell = LevelCell ("DragBallCell", false, true);
		map._dragBallLockedCell = LevelCell ("DragBallLockedCell", false, true, "ImgLock");

		map._gmFlyingPanel = UI ("FlyingPanel", canvas.transform);
		map._flyStar = Make<FlyAnimation_Star> ("FlyStar", map._gmFlyingPanel.transform);
		map._flyStar.starObject = Make<Animator> ("Star", map._flyStar.transform).gameObject;
		map._flyStar.speed = 10;
		map._flyDiamond = Make<FlyAnimation_Diamond> ("FlyDiamond", map._gmFlyingPanel.transform);
		map._flyDiamond.starObject = Make<Animator> ("Diamond", map._flyDiamond.transform).gameObject;
		map._flyDiamond.speed = 10;
		StoryDemo demo = Make<StoryDemo> ("StoryDemo", canvas.transform);
		demo.gameObject.AddComponent<CanvasGroup> ();
		Host.Wire (demo);
		demo._flare.AddComponent<Image> ();
		demo._finger.AddComponent<CanvasGroup> ();
		demo.gameObject.SetActive (false);
		map._flyDiamond._storyDemo = demo;
		map._flyStarball = Make<FlyAnimation_StarBall> ("FlyStarBall", map._gmFlyingPanel.transform);
		map._flyStarball.starList = new List<GameObject> ();
		for (int i = 0; i < 3; i++) {
			Animator star = Make<Animator> ("Star" + i, map._flyStarball.transform);
			star.gameObject.AddComponent<CanvasGroup> ();
			map._flyStarball.starList.Add (star.gameObject);
		}
		map._flyStarball.speed = 10;
		map._flyStarball.eachStarActiveTime = 0.1f;

		map._gmBlockPanel = UI ("BlockPanel", canvas.transform);
		map._gmCompleteMission = UI ("CompleteMission", map._gmBlockPanel.transform);
		map._gmCompleteMission.AddComponent<CanvasGroup> ();
		map._btnCompleteAndNextMission = Button ("BtnNextMission", map._gmCompleteMission.transform);
		map._btnCompleteMission = Button ("BtnClose", map._gmCompleteMission.transform);
		map._gmPurchaseMission = UI ("PurchaseMission", map._gmBlockPanel.transform);
		map._gmPurchaseMission.AddComponent<CanvasGroup> ();
		map._btnPurchaseAndNextMission = Button ("BtnPurchase", map._gmPurchaseMission.transform);
		map._btnPurchaseBack = Button ("BtnBack", map._gmPurchaseMission.transform);
		Host.Wire (map);
		// left empty in the scene: the map takes the app's downloader when it needs one
		UnityEngine.Object.DestroyImmediate (map.downloader.gameObject);
		map.downloader = null;
	}

	/// <summary>A level cell prefab: its button, animator and raycast group; a learning cell shows the level's character.</summary>
	static GameObject LevelCell (string name, bool showsWord, bool clickable, string overlay = null)
	{
		return Host.Asset (() => {
			Button button = Button (name, null);
			button.gameObject.AddComponent<Animator> ();
			button.gameObject.AddComponent<CanvasGroup> ().blocksRaycasts = clickable;
			MissionLevelSelector selector = button.gameObject.AddComponent<MissionLevelSelector> ();
			selector._button = button;
			if (showsWord) selector._subImage = Make<Image> ("Word", button.transform);
			if (overlay != null) Make<Image> (overlay, button.transform);
			return button.gameObject;
		});
	}
}

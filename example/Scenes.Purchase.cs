using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterPurchase ()
	{
		Host.RegisterScene ("Purchase", BuildPurchase);
		Host.RegisterScene ("CampaignSamsung", BuildCampaignSamsung);
	}

	// ---- Purchase: the store list, its package view and the complete panels
	static void BuildPurchase ()
	{
		Canvas canvas = Canvas ("Purchase");
		((RectTransform)canvas.transform).sizeDelta = new Vector2 (1024, 768);
		PurchaseController store = Make<PurchaseController> ("PurchaseController", canvas.transform);
		store._canvas = canvas;
		store.downloader = AppManager.sharedManager._dataDownloader;
		store._scrollRect = Make<ScrollRect> ("ScrollView", canvas.transform);
		store._scrollablePanel = UI ("Content", store._scrollRect.transform);
		store._scrollRect.content = (RectTransform)store._scrollablePanel.transform;
		store._defaultCell = Host.Asset (() => {
			PurchaseCell cell = Wired<PurchaseCell> ("PurchaseCell");
			((RectTransform)cell.transform).sizeDelta = new Vector2 (900, 100);
			return cell.gameObject;
		});

		Purchase_Package_View package = Make<Purchase_Package_View> ("PurchasePackageView", canvas.transform);
		package._scrollView = Make<ScrollRect> ("ScrollView", package.transform);
		package._scrollView.content = (RectTransform)UI ("Content", package._scrollView.transform).transform;
		package._defaultCell = Host.Asset (() => {
			Purchase_Package_Content_View card = Wired<Purchase_Package_Content_View> ("PackageCell");
			((RectTransform)card.transform).sizeDelta = new Vector2 (600, 800);
			return card.gameObject;
		});
		package._defaultSplitCell = Host.Asset (() => UI ("PackageSplit"));
		Host.Wire (package);
		package.gameObject.SetActive (false);
		store.purchasePackageView = package;

		store._gmCompleteBlock = UI ("CompleteBlock", canvas.transform);
		store._gmPurchaseComplete = UI ("PurchaseComplete", store._gmCompleteBlock.transform);
		store._btnPurchaseCompleteComfirm = Button ("BtnGoMap", store._gmPurchaseComplete.transform);
		store._btnPurchaseCompleteCancel = Button ("BtnStay", store._gmPurchaseComplete.transform);
		store._gmRestoreComplete = UI ("RestoreComplete", store._gmCompleteBlock.transform);
		store._btnRestoreCompleteCancel = Button ("BtnGoMap", store._gmRestoreComplete.transform);
		Host.Wire (store);
		store._gmCompleteBlock_About.gameObject.SetActive (false);
	}

	// ---- CampaignSamsung (additive): the free books notice
	static void BuildCampaignSamsung ()
	{
		Canvas canvas = Canvas ("CampaignSamsung");
		Wired<CampaignSamsungController> ("CampaignSamsungController", canvas.transform);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void RegisterProfiles ()
	{
		Host.RegisterScene ("ProfileControl", BuildProfileControl);
	}

	// ---- the profile list with its create/edit form (additive, from Home's Manage profile)
	static void BuildProfileControl ()
	{
		Canvas canvas = Canvas ("ProfileController");
		ProfileController list = canvas.gameObject.AddComponent<ProfileController> ();
		list._myUI = canvas.gameObject;
		list._defaultCell = Host.Asset (() => {
			ProfileCell cell = Make<ProfileCell> ("ProfileCell");
			cell._btnProfileName = Button ("BtnProfileName", cell.transform);
			cell._imgProfileBG = cell._btnProfileName.GetComponent<Image> ();
			return cell.gameObject;
		});
		list._profileSettingControl = BuildProfileSettings (canvas.transform);
		Host.Wire (list);
	}

	/// <summary>The form: its own object is the panel it shows and hides; each selection group lists its buttons in
	/// the order of ProfileConfig's values.</summary>
	static ProfileSettings BuildProfileSettings (Transform parent)
	{
		ProfileSettings form = Make<ProfileSettings> ("ProfileSettings", parent);
		form._myUI = form.gameObject;
		Host.Wire (form);
		form._tfName.textComponent = Make<Text> ("Text", form._tfName.transform);
		Transform lang = form._groupTextLang.transform;
		form._groupTextLang.buttonGroup = new List<Button> { Button ("BtnHongKong", lang), Button ("BtnTaiwan", lang), Button ("BtnChina", lang) };
		form._groupSpeakLang.buttonGroup = new List<Button> { form._btnHK, form._btnCN };
		form._groupDualLang.buttonGroup = new List<Button> { form._btnDualOpen, form._btnDualClose };
		form._groupAutoDraw.buttonGroup = new List<Button> { form._btnAutoDrawOpen, form._btnAutoDrawClose };
		form._groupTranning.buttonGroup = new List<Button> { form._btnTranningOpen, form._btnTranningClose };
		form._groupPath.buttonGroup = new List<Button> { form._btn8Path, form._btn9Path, form._btnNoPath };
		form._groupDrawSpeed.buttonGroup = new List<Button> { form._btnDrawSpeedSlow, form._btnDrawSpeedNormal, form._btnDrawSpeedFast };
		form._groupWriteSide.buttonGroup = new List<Button> { form._btnWriteSideRight, form._btnWriteSideLeft };
		return form;
	}
}

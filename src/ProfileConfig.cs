/*
 * Holds a profile's nine display and drawing settings as integer codes in StorageData slots 0 to
 * 8, one tag per setting. The public constants give each setting's allowed codes. toServerString
 * writes the settings as a "|"-separated string in tag order, and fromString reads that string
 * back. setValue maps each position in the string to its property.
 */
using UnityEngine;
using System;

[Serializable]
public class ProfileConfig : StorageData
{
	public static readonly int TextLanguage_HongKong = 0;
	public static readonly int TextLanguage_Taiwan = 1;
	public static readonly int TextLanguage_China = 2;
	public static readonly int SpeakLanguage_Cantonese = 0;
	public static readonly int SpeakLanguage_Putonghua = 1;
	public static readonly int DaulLanguage_Open = 0;
	public static readonly int DaulLanguage_Close = 1;
	public static readonly int AutoDraw_Open = 0;
	public static readonly int AutoDraw_Close = 1;
	public static readonly int Tranning_Open = 0;
	public static readonly int Tranning_Close = 1;
	public static readonly int Border_8Path = 0;
	public static readonly int Border_9Path = 1;
	public static readonly int Border_None = 2;
	public static readonly int DrawSpeed_Slow = 0;
	public static readonly int DrawSpeed_Normal = 1;
	public static readonly int DrawSpeed_Fast = 2;
	public static readonly int StoryBookDemo_False = 0;
	public static readonly int StoryBookDemo_True = 1;
	public static readonly int Write_Side_Right = 0;
	public static readonly int Write_Side_Left = 1;
	
	private static readonly int TAG_TextLang = 0;
	private static readonly int TAG_SpeakLang = 1;
	private static readonly int TAG_DualLang = 2;
	private static readonly int TAG_AutoDraw = 3;
	private static readonly int TAG_Tranning = 4;
	private static readonly int TAG_Border = 5;
	private static readonly int TAG_DrawSpeed = 6;
	private static readonly int TAG_StoryBookDemo = 7;
	private static readonly int TAG_WriteSide = 8;
	/// <summary>
	/// Number of fields fromString reads; it matches the count of tags and of setValue cases.
	/// </summary>
	private static readonly int totalConfig = 9;
	
	public ProfileConfig ()
	{
		this.textLang = ProfileConfig.TextLanguage_HongKong;
		this.speakLang = ProfileConfig.SpeakLanguage_Cantonese;
		this.dualLang = ProfileConfig.DaulLanguage_Open;
		this.autoDraw = ProfileConfig.AutoDraw_Open;
		this.tranning = ProfileConfig.Tranning_Open;
		this.border = ProfileConfig.Border_8Path;
		this.drawSpeed = ProfileConfig.DrawSpeed_Normal;
		this.writeSide = ProfileConfig.Write_Side_Right;
		this.storyBookDemo = false;
	}
	
	/// <summary>
	/// Copies every setting except storyBookDemo, which is set to false.
	/// </summary>
	public ProfileConfig (ProfileConfig config) {
		this.textLang = config.textLang;
		this.speakLang = config.speakLang;
		this.dualLang = config.dualLang;
		this.autoDraw = config.autoDraw;
		this.tranning = config.tranning;
		this.border = config.border;
		this.drawSpeed = config.drawSpeed;
		this.writeSide = config.writeSide;
		this.storyBookDemo = false;
	}

	public int textLang {
		get {
			return this.getData<int>(ProfileConfig.TAG_TextLang);
		}
		set {
			this.setData(ProfileConfig.TAG_TextLang, value);
		}
	}

	public int speakLang {
		get {
			return this.getData<int>(ProfileConfig.TAG_SpeakLang);
		}
		set {
			this.setData(ProfileConfig.TAG_SpeakLang, value);
		}
	}
	
	public int dualLang {
		get {
			return this.getData<int>(ProfileConfig.TAG_DualLang);
		}
		set {
			this.setData(ProfileConfig.TAG_DualLang, value);
		}
	}
	
	public int autoDraw {
		get {
			return this.getData<int>(ProfileConfig.TAG_AutoDraw);
		}
		set {
			this.setData(ProfileConfig.TAG_AutoDraw, value);
		}
	}
	
	public int tranning {
		get {
			return this.getData<int>(ProfileConfig.TAG_Tranning);
		}
		set {
			this.setData(ProfileConfig.TAG_Tranning, value);
		}
	}
	
	public int border {
		get {
			return this.getData<int>(ProfileConfig.TAG_Border);
		}
		set {
			this.setData(ProfileConfig.TAG_Border, value);
		}
	}
	
	public int drawSpeed {
		get {
			return this.getData<int>(ProfileConfig.TAG_DrawSpeed);
		}
		set {
			this.setData(ProfileConfig.TAG_DrawSpeed, value);
		}
	}
	
	/// <summary>
	/// Stored as code 1 or 0 but exposed as a bool; any stored code other than 1 reads as false.
	/// </summary>
	public bool storyBookDemo {
		get {
			return this.getData<int>(ProfileConfig.TAG_StoryBookDemo) == 
				StoryBookDemo_True ? true : false;
		}
		set {
			this.setData(ProfileConfig.TAG_StoryBookDemo, 
			             value == true ? 
			             ProfileConfig.StoryBookDemo_True : ProfileConfig.StoryBookDemo_False);
		}
	}
	
	public int writeSide {
		get {
			return this.getData<int>(ProfileConfig.TAG_WriteSide);
		}
		set {
			this.setData(ProfileConfig.TAG_WriteSide, value);
		}
	}
	
	/// <summary>
	/// Gives e.g. "0|1|0|0|0|2|1|False|0"; storyBookDemo is written as bool text, True or False,
	/// rather than as a number.
	/// </summary>
	public string toServerString() {
		return this.textLang.ToString() 
			+ "|" 
				+ this.speakLang.ToString() 
				+ "|" 
				+ this.dualLang.ToString() 
				+ "|" 
				+ this.autoDraw.ToString() 
				+ "|" 
				+ this.tranning.ToString() 
				+ "|" 
				+ this.border.ToString()
				+ "|" 
				+ this.drawSpeed.ToString()
				+ "|" 
				+ this.storyBookDemo.ToString()
				+ "|" 
				+ this.writeSide.ToString();
	}
	
	/// <summary>
	/// Reads up to nine fields in order. A field that is not an integer becomes 1 if it is exactly
	/// "True" and 0 otherwise, so toServerString's bool text parses back. Missing fields are set to
	/// 0, not to the constructor default: with "1|1", drawSpeed ends at 0, DrawSpeed_Slow, not
	/// Normal. Extra fields are ignored.
	/// </summary>
	public static ProfileConfig fromString(string config) {
		string[] configArray = config.Split('|');
		ProfileConfig profileConfig = new ProfileConfig();
		for(int i=0;i<ProfileConfig.totalConfig;++i) {
			int value = 0;
			if(i<configArray.Length) {
				 bool result =  int.TryParse(configArray[i],out value);
				if(result == false) {
					value = configArray[i] == bool.TrueString ? StoryBookDemo_True : 0;
				}
			}
			ProfileConfig.setValue(profileConfig,i,value);
		}
		return profileConfig;
	}
	
	public static void setValue(ProfileConfig profileConfig, int index, int value) {
		switch (index) {
		case 0:
			profileConfig.textLang = value;
			break;
		case 1:
			profileConfig.speakLang = value;
			break;
		case 2:
			profileConfig.dualLang = value;
			break;
		case 3:
			profileConfig.autoDraw = value;
			break;
		case 4:
			profileConfig.tranning = value;
			break;
		case 5:
			profileConfig.border = value;
			break;
		case 6:
			profileConfig.drawSpeed = value;
			break;
		case 7:
			// Only code 1 turns the demo on.
			profileConfig.storyBookDemo = value == StoryBookDemo_True;
			break;
		case 8:
			profileConfig.writeSide = value;
			break;
		// Not reached from fromString, whose index stays below totalConfig.
		default:
			Console.WriteLine("Default case");
			break;
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

public class AppLanguageTextControl : MonoBehaviour {
	
	public Text _text;
	public string textLocalizedString = string.Empty;
	
	/// <summary>
	/// Starts as Hong Kong until UpdateLang gives the real language.
	/// </summary>
	private int _lang = ProfileConfig.TextLanguage_HongKong;
	
    private void Start()
    {
    	if( Profile.selectedProfile != null )
    	{
    		// Without a profile the text and font stay as authored until updateLang runs.
    		UpdateLang(Profile.selectedProfile.profileConfig.textLang);
		}
		AppLanguageManager.addTextControl(this);
    }
    
	private void OnDestroy()
	{
		AppLanguageManager.removeTextContol(this);
	}
	
	public void UpdateLang( int lang )
	{
		if( _text == null )
		{
			_text = GetComponent<Text>();
		}
		
		_lang = lang;
		
		if( textLocalizedString.Length > 0 )
		{
			_text.text = TextLocalized.getText(textLocalizedString);
		}
		
		// China gets the simplified font; every other language uses the traditional font.
		if( _lang == ProfileConfig.TextLanguage_China )
		{
			_text.font = AppConfig.currentAppConfig.appFont_sc;
		}
		else
		{
			_text.font = AppConfig.currentAppConfig.appFont_tc;
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

public class AppLanguageImageControl : MonoBehaviour 
{
	
	public Image _image;
	public string imageFileName;
	
	public AppLanguageImageControl() : base()
	{
		
	}
	
    private void Start()
    {
		AppLanguageManager.addImageControl(this);
		// Registered first so a later updateLang still reaches this control when no profile exists
		// yet.
		if( Profile.selectedProfile == null )
		{
			return;
		}
		UpdateLang(Profile.selectedProfile.profileConfig.textLang);
    }
	
	private void OnDestroy()
	{
		AppLanguageManager.removeImageControl(this);
	}
	
	/// <summary>
	/// Taiwan falls back to the base sprite if "_tw" is missing; "_cn" has no fallback, so a
	/// missing asset leaves the image null.
	/// </summary>
	public void UpdateLang( int lang )
	{
		string suffix = "";
		if( lang == ProfileConfig.TextLanguage_China )
		{
			suffix = "_cn";
		}
		else if( lang == ProfileConfig.TextLanguage_HongKong )
		{
		}
		else if( lang == ProfileConfig.TextLanguage_Taiwan )
		{
			suffix = "_tw";
			
			_image.sprite = Resources.Load<Sprite>(imageFileName + suffix);
			Debug.Log("_image.sprite:" + (_image.sprite == null));
			if( _image.sprite != null )
				return;
			suffix = "";
		}
		
		_image.sprite = Resources.Load<Sprite>(imageFileName + suffix);
	}
    
}

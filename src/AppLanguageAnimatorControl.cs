using UnityEngine;
using UnityEngine.UI;

public class AppLanguageAnimatorControl : MonoBehaviour 
{
	
	public Animator _animator;
	public string animatorFileName;
	
	public AppLanguageAnimatorControl() : base()
	{
		
	}
	
	private void Start() 
	{
		// Like the image and text controls, a later updateLang reaches it when no profile exists yet.
		if( Profile.selectedProfile != null )
			UpdateLang(Profile.selectedProfile.profileConfig.textLang);
		AppLanguageManager.addAnimatorControl(this);
	}
	
	private void OnDestroy()
	{
		AppLanguageManager.removeAnimatorControl(this);
	}
	
	/// <summary>
	/// Taiwan tries the "_tw" asset and falls back to the base name if it is missing; China loads
	/// "_cn" with no fallback; Hong Kong and others use the base name.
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
			
			_animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(animatorFileName + suffix);
			Debug.Log("_image.sprite:" + (_animator.runtimeAnimatorController == null));
			if( _animator.runtimeAnimatorController != null )
				return;
			suffix = "";
		}
		
		_animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(animatorFileName + suffix);
	}
    
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static registries of live controls so updateLang can restyle every registered control at once.
/// </summary>
public class AppLanguageManager : MonoBehaviour
{
	public static List<AppLanguageTextControl> textControls;
	public static List<AppLanguageImageControl> imageControls;
	public static List<AppLanguageAnimatorControl> animatorsControls;
    
    public static void addTextControl( AppLanguageTextControl control )
    {
    	if( textControls == null )
    	{
    		textControls = new List<AppLanguageTextControl>();
    	}
    	// Add does not check for duplicates, so a control added twice is updated twice.
    	textControls.Add(control);
    }
    
    public static void removeTextContol( AppLanguageTextControl control )
    {
    	if( textControls == null )
    	{
    		return;
    	}
    	textControls.Remove(control);
    }
    
    public static void addImageControl( AppLanguageImageControl control )
    {
    	if( imageControls == null )
    	{
    		imageControls = new List<AppLanguageImageControl>();
    	}
    	imageControls.Add(control);
    }
    
    public static void removeImageControl( AppLanguageImageControl control )
    {
    	if( imageControls == null )
    	{
    		return;
    	}
    	imageControls.Remove(control);
    }
    
    public static void addAnimatorControl( AppLanguageAnimatorControl control )
    {
    	if( animatorsControls == null )
    	{
    		animatorsControls = new List<AppLanguageAnimatorControl>();
    	}
    	animatorsControls.Add(control);
    }
    
    public static void removeAnimatorControl( AppLanguageAnimatorControl control )
    {
    	if( animatorsControls == null )
    	{
    		return;
    	}
    	animatorsControls.Remove(control);
    }
    
    /// <summary>
    /// Sets the text table first so text controls read the new language when they update.
    /// </summary>
    public static void updateLang( int lang )
    {
    	TextLocalized.setLang( lang );
    	if( textControls != null )
    	{
    		foreach (AppLanguageTextControl text in textControls )
    		{
    			text.UpdateLang( lang );
    		}
    	}
    	if( imageControls != null )
    	{
    		foreach (AppLanguageImageControl image in imageControls )
    		{
    			image.UpdateLang( lang );
    		}
    	}
    	if( animatorsControls != null )
    	{
    		foreach (AppLanguageAnimatorControl animator in animatorsControls )
    		{
    			animator.UpdateLang( lang );
    		}
    	}
    }
}

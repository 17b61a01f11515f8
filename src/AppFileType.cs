using UnityEngine;

/// <summary>
/// Integer tags for archive kinds; toPath maps each to its unpack folder.
/// </summary>
public class AppFileType
{
	public static readonly int Book 	= 1;
	public static readonly int Word 	= 0;
	public static readonly int Perview 	= 2;
	public static readonly int Other 	= 3;
	public static readonly int Root 	= 4;
	
	public static string toPath( int type )
	{
  		if( type == Word )
  		{
  			return FileManager.DefaultWordsDirectory;
  		}
  		else if( type == Book )
  		{
  			return FileManager.DefaultBooksDirectory;
  		}
  		else if( type == Perview )
  		{
  			return FileManager.DefaultPreviewDirectory;
  		}
  		else if( type == Other )
  		{
  			return FileManager.DefaultOtherDirectory;
  		}
  		else if( type == Root )
  		{
			return FileManager.AddAppStoragePath("Resource/");
  		}
  		else
		{
			// Unknown tags unpack to an "Unknown/" folder instead of throwing.
			return FileManager.AddAppStoragePath("Unknown/");
		}
	}
}

/*
 * Switches a button between its normal and selected sprites and recolors its texts and child
 * images: black when selected, white otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ETButtonSelection : MonoBehaviour 
{
	Button btnTarget;
	public Sprite image_Normal;
	public Sprite image_Selected;

	public void setSelected( bool isSelected )
	{
		Sprite newImage = isSelected?image_Selected:image_Normal;
		ETMethod.setButtonImage( gameObject.GetComponent<Button>(), newImage );
		
		Color newColor = isSelected?Color.black:Color.white;
		foreach( Text text in gameObject.GetComponentsInChildren<Text>() )
		{
			text.color = newColor;
		}
		
		foreach( Image image in gameObject.GetComponentsInChildren<Image>())
		{
			// The button's own Image carries the sprite set above, so it is left untinted.
			if(image.gameObject == gameObject) continue;
			
			image.color = newColor;
		}
	}
}

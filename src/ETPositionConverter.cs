/*
 * Computes the anchoredPosition a RectTransform needs to keep its place after its anchors and
 * pivot change; rect itself is not modified. The enum overload maps each named PositionType to a
 * point in 0–1 space, with None keeping the current value, and then calls the vector overload. The
 * vector overload shifts the position for the pivot change within the rect's own sizeDelta. It
 * then shifts it for the anchor change within the parent's real size.
 */
using UnityEngine;

public class ETPositionConverter
{
    //*********************
    //@main function
    //*********************
	public static Vector2 convertPosition(RectTransform rect, PositionType anchorsType, PositionType pivotType)
    {
		Vector2 newPivot;
		switch(pivotType){
			case PositionType.TopLeft:
				newPivot = new Vector2(0f, 1f);
				break;
			case PositionType.Top:
				newPivot = new Vector2(0.5f, 1f);
				break;
			case PositionType.TopRight:
				newPivot = new Vector2(1f, 1f);
				break;
			case PositionType.CenterLeft:
				newPivot = new Vector2(0f, 0.5f);
				break;
			case PositionType.Center:
				newPivot = new Vector2(0.5f, 0.5f);
				break;
			case PositionType.CenterRight:
				newPivot = new Vector2(1f, 0.5f);
				break;
			case PositionType.BottomLeft:
				newPivot = new Vector2(0f, 0f);
				break;
			case PositionType.Bottom:
				newPivot = new Vector2(0.5f, 0f);
				break;
			case PositionType.BottomRight:
				newPivot = new Vector2(1f, 0f);
				break;
			// None, or any unlisted value, keeps the rect's current pivot.
			default:
				newPivot = rect.pivot;
				break;
		}
		Vector2 newAnchorMin;
		Vector2 newAnchorMax;
		switch (anchorsType) {
			case PositionType.TopLeft:
				newAnchorMin = new Vector2(0f, 1f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.Top:
				newAnchorMin = new Vector2(0.5f, 1f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.TopRight:
				newAnchorMin = new Vector2(1f, 1f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.CenterLeft:
				newAnchorMin = new Vector2(0f, 0.5f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.Center:
				newAnchorMin = new Vector2(0.5f, 0.5f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.CenterRight:
				newAnchorMin = new Vector2(1f, 0.5f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.BottomLeft:
				newAnchorMin = new Vector2(0f, 0f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.Bottom:
				newAnchorMin = new Vector2(0.5f, 0f);
				newAnchorMax = newAnchorMin;
				break;
			case PositionType.BottomRight:
				newAnchorMin = new Vector2(1f, 0f);
				newAnchorMax = newAnchorMin;
				break;
			// None keeps both current anchors, so a stretched rect stays stretched.
			default:
				newAnchorMin = rect.anchorMin;
				newAnchorMax = rect.anchorMax;
				break;
		}
		return convertPosition(rect, newAnchorMin, newAnchorMax, newPivot);
    }

	public static Vector2 convertPosition(RectTransform rect, Vector2 newAnchorMin, Vector2 newAnchorMax, Vector2 newPivot)
	{
		//過程是先扣起原本的位置，再根據更改前< Pivot , Anchors MIN , MAX > 計算更改後的位置
		Vector2 anchorMin = rect.anchorMin;
		Vector2 pivotPos = rect.pivot;					
		Vector2 anchorPos = rect.anchoredPosition;
		//----------------
		// 計算看不見點原本的數值
		anchorPos.x = anchorPos.x + (newPivot.x - pivotPos.x) * rect.sizeDelta.x;
		anchorPos.y = anchorPos.y + (newPivot.y - pivotPos.y) * rect.sizeDelta.y;
		//---------------
		if(rect.transform.parent != null){
			RectTransform rectParent = rect.transform.parent.gameObject.GetComponent<RectTransform>();
			if(rectParent != null){
				// Moving the anchor toward a parent edge moves the origin by the change times the
				// parent size, so it is subtracted. Only anchorMin is used, and the parent's
				// size is its real size, also when it stretches in its own parent.
				Vector2 parentSize = ETMethod.getNatSize(rectParent);
				// For example, moving anchor x from 0 to 0.5 in a 600-wide parent changes x by
				// -300.
				anchorPos.x = anchorPos.x + (newAnchorMin.x - anchorMin.x) * -parentSize.x ;
				anchorPos.y = anchorPos.y + (newAnchorMin.y - anchorMin.y) * -parentSize.y ;
			}
		}
		//pivot 影響 回本個位置。 Anchor影響本個在這個位置。
		return anchorPos;
	}

    //*********************
    //@enums
    //*********************
    //Anchor 
    public enum PositionType
    {
        TopLeft,
        Top,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        Bottom,
        BottomRight,
        /// <summary>
        /// None is the fallback in both switches and leaves that part unchanged.
        /// </summary>
        None,
    }
}

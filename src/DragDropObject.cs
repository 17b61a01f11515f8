/*
 * Makes a UI object follow the pointer while dragged and tells an optional delegate when a drag
 * starts and ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragDropObject : MonoBehaviour, IDragHandler, IEndDragHandler {
	public DragDropObjectDelegate _delegate;
	bool isDragging = false;
	public void OnDrag (PointerEventData eventData) {
		// The flag makes the start callback fire only on the first OnDrag of each drag; OnEndDrag
		// resets it.
		if (!isDragging) {
			isDragging = true;
			if (_delegate != null) {
				_delegate.didDragDropObjectMovingStart (this.gameObject);
			}
		}

		gameObject.transform.position = eventData.position;
	}
		
	public void OnEndDrag (PointerEventData eventData) {
		isDragging = false;
		if (_delegate != null) {
			_delegate.didDragDropObjectMovingComplete (this.gameObject);
		}
	}
}

/*
 * Declares callbacks for a StringDragDropHelper during a drag, after it and after a move action,
 * plus a query on whether dragging is allowed.
 */
using UnityEngine;

public interface StringDragDropHelperDelegate {
	void didOnDragDrop(StringDragDropHelper helper);
	void didFinishDragDrop(StringDragDropHelper helper);
	void didFinishMoveToAction(StringDragDropHelper helper);
	bool getAllowDragDrop();
}

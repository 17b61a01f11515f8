/*
 * Declares callbacks for an example completed at an int index and for a clicked
 * StringDragDropTarget.
 */
using UnityEngine;

public interface StringDragDropTargetDelegate {
	void didStringExampleComplete(int index);
	void didTargetClicked(StringDragDropTarget target);
}

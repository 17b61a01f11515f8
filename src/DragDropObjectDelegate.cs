/*
 * Declares two callbacks around moving a GameObject: one when moving starts, one when it
 * completes.
 */
using UnityEngine;

public interface DragDropObjectDelegate {
	void didDragDropObjectMovingStart(GameObject gameobject);
	void didDragDropObjectMovingComplete(GameObject gameobject);
}

/*
 * Declares one parameterless callback that signals an animation has completed.
 */
using UnityEngine;

public interface DrawContentCellDelegate {
	void didAnimationComplete();
}

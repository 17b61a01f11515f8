/*
 * Declares one parameterless callback fired when an ending animation has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public interface LoadingManagerDelegate 
{
	void didEndingAnimationFinished();
}

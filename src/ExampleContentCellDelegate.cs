/*
 * Declares callbacks that pass an ExampleContentCell.status change and the tag of a finished
 * sound.
 */
using UnityEngine;

public interface ExampleContentCellDelegate {
	void didExampleContentCellStatusChange(ExampleContentCell.status status);
	void didExampleContentCellPlaySoundFinished(string tag);
}

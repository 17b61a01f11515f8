/*
 * Declares one callback that passes the tag of a sound that finished playing.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public interface StoryBookCellDelegate {
	void didPlaySoundFinished(string tag);
}

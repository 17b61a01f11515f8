/*
 * Declares one callback that passes the string tag of audio whose playback finished.
 */
using UnityEngine;

public interface AudioManagerDelegate 
{
    void didAudioPlayFinished(string tag);
}

/*
 * Plays clips by string tag, each on its own AudioSource added to this GameObject. soundDict maps
 * each tag to its source, and soundIDict maps it to the coroutine that watches it. A non-looping
 * sound's coroutine waits out the clip, drops both entries, tells the delegate and destroys the
 * source, while looping sounds stay until stop. The nested BackgroundMusic keeps one looping track
 * under a fixed tag, and SoundEffect turns effect names into resource paths, default volumes and
 * tags before calling play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public Dictionary<string, AudioSource> soundDict;

	public Dictionary<string, IEnumerator> soundIDict;

	/// <summary>
	/// Both dictionaries exist only after Start, so play, stop and isPlaying need it to have run.
	/// </summary>
	private void Start()
	{
		this.soundDict = new Dictionary<string, AudioSource>();
		this.soundIDict = new Dictionary<string, IEnumerator>();
	}

	/// <summary>
	/// Finds the object named AudioManager on each call.
	/// </summary>
	public static AudioManager currentManager()
	{
		return GameObject.Find("AudioManager").GetComponent<AudioManager>();
	}

	public void play(string tag, AudioManagerDelegate _delegate, AudioClip clip, bool loop)
	{
		this.play(tag, _delegate, clip, loop, 1f);
	}

	public void play(string tag, AudioManagerDelegate _delegate, AudioClip clip, bool loop, float volume)
	{
		// A tag already in use makes the call do nothing, so the earlier sound keeps playing and
		// no delegate callback comes for the second.
		if (this.soundDict.ContainsKey(tag))
		{
			return;
		}
		AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
		audioSource.clip = clip;
		audioSource.loop = loop;
		audioSource.volume = volume;
		this.soundDict.Add(tag, audioSource);
		// The same enumerator instance is stored so stop can halt this coroutine.
		IEnumerator enumerator = this.PlaySound(tag, audioSource, _delegate);
		this.soundIDict.Add(tag, enumerator);
		base.StartCoroutine(enumerator);
	}

	private IEnumerator PlaySound(string tag, AudioSource audioSource, AudioManagerDelegate _delegate)
	{
		audioSource.Play();
		yield return 0f;
		if (!audioSource.loop)
		{
			yield return 0f;
			if (audioSource.clip != null)
			{
				// A null clip skips the wait and cleans up at once.
				yield return new WaitForSeconds(audioSource.clip.length);
			}
			// Only a tag that is still registered is removed, reported and destroyed.
			if (this.soundDict.ContainsKey(tag))
			{
				this.soundDict.Remove(tag);
				try
				{
					if (_delegate != null)
					{
						_delegate.didAudioPlayFinished(tag);
					}
				}
				catch (Exception e)
				{
					// The delegate's fault is logged and the source is still cleaned up.
					Debug.Log(e);
				}
				UnityEngine.Object.Destroy(audioSource);
			}
			if (this.soundIDict.ContainsKey(tag))
			{
				this.soundIDict.Remove(tag);
			}
		}
	}

	/// <summary>
	/// Each dictionary is handled on its own; an unknown tag does nothing.
	/// </summary>
	public void stop(string tag)
	{
		if (this.soundDict.ContainsKey(tag))
		{
			AudioSource audioSource = this.soundDict[tag];
			audioSource.Stop();
			this.soundDict.Remove(tag);
			UnityEngine.Object.Destroy(audioSource);
		}
		if (this.soundIDict.ContainsKey(tag))
		{
			IEnumerator routine = this.soundIDict[tag];
			base.StopCoroutine(routine);
			this.soundIDict.Remove(tag);
		}
	}

	/// <summary>
	/// Returns false for unknown tags, including finished non-looping sounds once their coroutine
	/// has removed them.
	/// </summary>
	public bool isPlaying(string tag)
	{
		if (this.soundDict.ContainsKey(tag))
		{
			AudioSource audioSource = this.soundDict[tag];
			return audioSource.isPlaying;
		}
		return false;
	}

	public class BackgroundMusic
	{
		private static string playingBackgroundAudioTag = "BackgroundMusic";

		/// <summary>
		/// -1 means no track; an index matching the requested one makes PlayDefaultBackgroundMusic
		/// return early.
		/// </summary>
		private static int playingBackgroundAudioIndex = -1;

		public static void PlayDefaultBackgroundMusic(int musicIndex)
		{
			AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(musicIndex, 1f);
		}

		public static void PlayDefaultBackgroundMusic(int musicIndex, float volume)
		{
			// The given volume is scaled, so the default of 1 plays at 0.35.
			volume *= 0.35f;
			if (AppConfig.userConfig.backgroundMusic == UserConfig.BackgroundMusic_Mute_YES)
			{
				return;
			}
			// The index is reset only by stopDefaultBackgroundMusic while the tag is playing, so
			// asking for the current track again does nothing.
			if (musicIndex == AudioManager.BackgroundMusic.playingBackgroundAudioIndex)
			{
				return;
			}
			AudioManager.BackgroundMusic.stopDefaultBackgroundMusic();
			string musicName = string.Empty;
			if (musicIndex == 0)
			{
				musicName = "Happiness";
			}
			else
			{
				if (musicIndex == 1)
				{
					musicName = "BeHappy";
				}
				else
				{
					if (musicIndex == 99)
					{
						musicName = "Test";
					}
				}
			}
			// An index other than 0, 1 or 99 leaves the name empty: nothing starts, though the
			// previous track has already been stopped.
			if (musicName.Length > 0)
			{
				AudioManager.BackgroundMusic.playingBackgroundAudioIndex = musicIndex;
				string path = string.Format("Audio/Background/{0}", musicName);
				AudioClip clip = Resources.Load<AudioClip>(path);
				AudioManager.currentManager().play(AudioManager.BackgroundMusic.playingBackgroundAudioTag, null, clip, true, volume);
			}
		}

		public static bool isDefualtBackgroundMusicPlaying()
		{
			return AudioManager.currentManager().isPlaying(AudioManager.BackgroundMusic.playingBackgroundAudioTag);
		}

		public static void stopDefaultBackgroundMusic()
		{
			if (AudioManager.BackgroundMusic.isDefualtBackgroundMusicPlaying())
			{
				AudioManager.BackgroundMusic.playingBackgroundAudioIndex = -1;
				AudioManager.currentManager().stop(AudioManager.BackgroundMusic.playingBackgroundAudioTag);
			}
		}
	}

	public class SoundEffect
	{
		public enum Type
		{
			Null,
			OnClick,
			Applause,
			FootStep,
			Kids,
			MoveSuccess,
			MoveFailWithExample,
			MoveFailWithTest,
			DrawStep,
			StarReach
		}

		/// <summary>
		/// Matches exact, case-sensitive names; any other text gives Type.Null.
		/// </summary>
		public static AudioManager.SoundEffect.Type convertTypeName(string type)
		{
			if (type.Equals("OnClick"))
			{
				return AudioManager.SoundEffect.Type.OnClick;
			}
			if (type.Equals("Applause"))
			{
				return AudioManager.SoundEffect.Type.Applause;
			}
			if (type.Equals("FootStep"))
			{
				return AudioManager.SoundEffect.Type.FootStep;
			}
			if (type.Equals("Kids"))
			{
				return AudioManager.SoundEffect.Type.Kids;
			}
			if (type.Equals("MoveSuccess"))
			{
				return AudioManager.SoundEffect.Type.MoveSuccess;
			}
			if (type.Equals("MoveFailWithExample"))
			{
				return AudioManager.SoundEffect.Type.MoveFailWithExample;
			}
			if (type.Equals("MoveFailWithTest"))
			{
				return AudioManager.SoundEffect.Type.MoveFailWithTest;
			}
			if (type.Equals("DrawStep"))
			{
				return AudioManager.SoundEffect.Type.DrawStep;
			}
			if (!type.Equals("StarReach"))
			{
				return AudioManager.SoundEffect.Type.Null;
			}
			return AudioManager.SoundEffect.Type.StarReach;
		}

		/// <summary>
		/// Maps each type to its file under Audio/Effect, and some names differ from the type, such
		/// as DrawStep to DrawFinish; Type.Null gives an empty name.
		/// </summary>
		public static string convertMp3Name(AudioManager.SoundEffect.Type type)
		{
			switch (type)
			{
			case AudioManager.SoundEffect.Type.OnClick:
				return "ButtonClick";
			case AudioManager.SoundEffect.Type.Applause:
				return "Applause";
			case AudioManager.SoundEffect.Type.FootStep:
				return "FootStep";
			case AudioManager.SoundEffect.Type.Kids:
				return "kids";
			case AudioManager.SoundEffect.Type.MoveSuccess:
				return "MoveSuccess";
			case AudioManager.SoundEffect.Type.MoveFailWithExample:
				return "MoveFailWithExample";
			case AudioManager.SoundEffect.Type.MoveFailWithTest:
				return "MoveFailWithTest";
			case AudioManager.SoundEffect.Type.DrawStep:
				return "DrawFinish";
			case AudioManager.SoundEffect.Type.StarReach:
				return "Reach";
			default:
				return string.Empty;
			}
		}

		public static string playSoundEffect(AudioManager.SoundEffect.Type type)
		{
			return AudioManager.SoundEffect.playSoundEffect(type, false);
		}

		public static string playSoundEffect(AudioManager.SoundEffect.Type type, bool loop)
		{
			return AudioManager.SoundEffect.playSoundEffect(type, loop, string.Empty);
		}

		public static string playSoundEffect(AudioManager.SoundEffect.Type type, bool loop, string tag)
		{
			return AudioManager.SoundEffect.playSoundEffect(type, loop, tag, null);
		}

		public static string playSoundEffect(AudioManager.SoundEffect.Type type, bool loop, string tag, AudioManagerDelegate _delegate)
		{
			// Defaults to 0.5; clicks and footsteps play louder, draw and star sounds softer.
			float volume = 0.5f;
			switch (type)
			{
			case AudioManager.SoundEffect.Type.OnClick:
			case AudioManager.SoundEffect.Type.FootStep:
				volume = 0.7f;
				break;
			case AudioManager.SoundEffect.Type.DrawStep:
				volume = 0.45f;
				break;
			case AudioManager.SoundEffect.Type.StarReach:
				volume = 0.4f;
				break;
			}
			return AudioManager.SoundEffect.playSoundEffect(type, loop, tag, _delegate, volume);
		}

		public static string playSoundEffect(AudioManager.SoundEffect.Type type, bool loop, string tag, AudioManagerDelegate _delegate, float volume)
		{
			// Untagged loops get a random tag from 0 to 98, so several can run and the returned
			// tag is needed to stop them. Untagged one-shots use the type name, so a second one of
			// the same type, started while the first plays, is dropped by play.
			if (tag.Length == 0 && loop)
			{
				tag += UnityEngine.Random.Range(0, 99);
			}
			else
			{
				if (tag.Length == 0)
				{
					tag = type.ToString();
				}
			}
			string path = string.Format("Audio/Effect/{0}", AudioManager.SoundEffect.convertMp3Name(type));
			AudioClip clip = Resources.Load<AudioClip>(path);
			AudioManager.currentManager().play(tag, _delegate, clip, loop, volume);
			return tag;
		}

		/// <summary>
		/// Only sees effects played under their default type-name tag.
		/// </summary>
		public static bool isPlayingSoundEffect(AudioManager.SoundEffect.Type type)
		{
			string tag = type.ToString();
			return AudioManager.currentManager().isPlaying(tag);
		}

		public static void stopSoundEffect(AudioManager.SoundEffect.Type type)
		{
			string tag = type.ToString();
			AudioManager.currentManager().stop(tag);
		}
	}
}

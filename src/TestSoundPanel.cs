/*
 * Wires a test panel of buttons to the AudioManager. Two buttons start default background tracks,
 * and two stop "VOV" and then play a Resources clip under that key. Plus and minus buttons step
 * each channel's volume by 0.1 within 0 to 1, update its label and write the value into the
 * matching soundDict entry. The local volumes are also passed to every play call.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestSoundPanel : MonoBehaviour {

	public Button _btnBG1;
	public Button _btnBG2;

	public Button _btnVO1;
	public Button _btnVO2;

	public Button _btnAddBG;
	public Button _btnDisBG;
	public Text _txtBGVolunm;

	public Button _btnAddVO;
	public Button _btnDisVO;
	public Text _txtVOVolunm;
	/// <summary>
	/// Local volumes in the 0 to 1 range, shown in the labels; both start at full.
	/// </summary>
	private float bgVolume = 1f;
	private float voVolume = 1f;

	void Start () {
		_txtBGVolunm.text = string.Format("Volume: {0}", bgVolume);
		// Indexes 0 and 1 choose which default background track plays, at the current bgVolume.
		_btnBG1.onClick.AddListener(()=>{AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(0, bgVolume);});
		_btnBG2.onClick.AddListener(()=>{AudioManager.BackgroundMusic.PlayDefaultBackgroundMusic(1, bgVolume);});
		// Clamps at 1 after adding. The soundDict lookup expects a "BackgroundMusic" entry to
		// exist already.
		_btnAddBG.onClick.AddListener(()=>{bgVolume += 0.1f; if(bgVolume>1f){bgVolume = 1f;} _txtBGVolunm.text = string.Format("Volume: {0}", bgVolume);
				AudioManager.currentManager().soundDict["BackgroundMusic"].volume = bgVolume;});
		_btnDisBG.onClick.AddListener(()=>{bgVolume -= 0.1f; if(bgVolume<0f){bgVolume = 0f;} _txtBGVolunm.text = string.Format("Volume: {0}", bgVolume);
				AudioManager.currentManager().soundDict["BackgroundMusic"].volume = bgVolume;});
		
		_txtVOVolunm.text = string.Format("Volume: {0}", voVolume);
		// Stops the "VOV" entry before loading from Resources/Audio/Background. Resources.Load
		// returns null when no AudioClip exists at that path.
		_btnVO1.onClick.AddListener(()=>{AudioManager.currentManager().stop("VOV"); string clipName = "test1"; string file_path = string.Format("Audio/Background/{0}", clipName); AudioClip clip = Resources.Load<AudioClip>(file_path);
			AudioManager.currentManager().play("VOV", null, clip, true, voVolume);});
		_btnVO2.onClick.AddListener(()=>{AudioManager.currentManager().stop("VOV"); string clipName = "test2"; string file_path = string.Format("Audio/Background/{0}", clipName); AudioClip clip = Resources.Load<AudioClip>(file_path);
			AudioManager.currentManager().play("VOV", null, clip, true, voVolume);});
		// Changes reach a playing clip through soundDict["VOV"], which must already hold an entry.
		_btnAddVO.onClick.AddListener(()=>{voVolume += 0.1f; if(voVolume>1f){voVolume = 1f;} _txtVOVolunm.text = string.Format("Volume: {0}", voVolume);
				AudioManager.currentManager().soundDict["VOV"].volume = voVolume;});
		_btnDisVO.onClick.AddListener(()=>{voVolume -= 0.1f; if(voVolume<0f){voVolume = 0f;} _txtVOVolunm.text = string.Format("Volume: {0}", voVolume);
				AudioManager.currentManager().soundDict["VOV"].volume = voVolume;});
		
	}
	
	void Update () {
		
	}
}

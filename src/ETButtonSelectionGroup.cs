/*
 * Turns a list of buttons into a single-choice group. Each click marks its button selected, clears
 * the others through their ETButtonSelection components, and reports the index to the delegate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ETButtonSelectionGroup : MonoBehaviour {

	private ETButtonSelectionGroupDelegate _delegate;

	public List<Button> buttonGroup;

	private int selectedIndex;

	public void setDelegate(ETButtonSelectionGroupDelegate _delegate){
		this._delegate = _delegate;
	}
	
	// Use this for initialization
	void Start () {
		foreach (Button b in buttonGroup) {
			// IndexOf gives the first match, so a button listed twice reports its first index.
			int index = buttonGroup.IndexOf (b);
			b.onClick.AddListener (() => {
				didButtonClicked (index);
			});
		}
	}

	private void didButtonClicked(int index){
		selectedIndex = index;
		Button selected = buttonGroup [index];
		foreach (Button b in buttonGroup) {
			ETButtonSelection b_selection = b.gameObject.GetComponent<ETButtonSelection>();
			if(b_selection != null){
				b_selection.setSelected(b == selected);
			}
		}
		// setDelegate must be called before any click or setIndexSelected, or this call throws.
		_delegate.didButtonSelectionGroupChange (index);
	}

	public void setIndexSelected(int index){
		if(index >= 0 && index < buttonGroup.Count){
			didButtonClicked(index);
		}
	}

	public int getIndexSelected(){
		return selectedIndex;
	}
}

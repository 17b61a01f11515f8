using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Holds the navigation bar reference for controllers; its methods do nothing.
/// </summary>
public class ControllerBase : MonoBehaviour {

	public NavigationBar bar;

	void Start () {
		
	}
	// Update is called once per frame
	void Update () {

	}

	public void abcd() {

	}
}

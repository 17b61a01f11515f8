/*
 * Treats the back-button message as a navigation bar click on index -1.
 */
using UnityEngine;

public class NavigationPanel : MonoBehaviour {

    public NavigationBar _navBar;

    void didAndroidClickedBackButton(string text) {
        _navBar.onButtonIndexClicked(-1);
    }

}

/*
 * Holds an Animator found by object name and switches it to a named state with a zero-length
 * cross-fade; CrossFade does nothing until one is found.
 */
using UnityEngine;

public class AnimatorEvent : MonoBehaviour {

    private Animator _animator;

    void setAnimator(string gameObjectName) {
        GameObject gm = GameObject.Find(gameObjectName);

        if (gm != null) {
            _animator = gm.GetComponent<Animator>();
        }
    }

    void CrossFade(string actionName) {
        if (_animator != null) {
            _animator.CrossFade(actionName, 0);
        }
	}

}

/*
 * Declares one close callback that passes whether a new profile should be shown.
 */
using UnityEngine;
using UnityEngine.UI;

public interface RegisterControllerDelegate 
{
    void didRegisterControllerClosed(bool isShowNewProfile);
}

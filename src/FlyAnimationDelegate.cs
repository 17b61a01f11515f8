/*
 * Declares three callbacks that receive the FlyAnimation instance at its start, reach and finish
 * stages.
 */
using UnityEngine;
using UnityEngine.UI;

public interface FlyAnimationDelegate
{
    void FlyAnimation_Start(FlyAnimation animation);

    void FlyAnimation_Reach(FlyAnimation animation);

    void FlyAnimation_Finish(FlyAnimation animation);
}

/*
 * Holds Inspector settings. Only when isBuilder is set does it add a MyPanUI component at Start,
 * copy the lists and scale into it, load the "Pen01" sprite from Resources, start it manually and
 * show the pen. bookID is not passed on.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyPanUIValue : MonoBehaviour
{
    public string bookID;

    public List<GameObject> listenObject;

    public List<GameObject> masks;

    public float spriteScale;

    public bool isBuilder;
    // Use this for initialization
    void Start()
    {
        if (isBuilder == false)
        {
            return;
        }
        MyPanUI myPanUI = this.gameObject.AddComponent<MyPanUI>();
        myPanUI.listenObject = listenObject;
        myPanUI.masks = masks;
        myPanUI.spriteScale = spriteScale;
        myPanUI.panImage = Resources.Load<Sprite>("Pen01");
        myPanUI.Start_Manual();
        myPanUI.isStop = false;
        myPanUI.showPan(true);
    }
}

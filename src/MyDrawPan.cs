using UnityEngine;

/// <summary>
/// Holds only the dot sprite and has no behaviour of its own.
/// </summary>
public class MyDrawPan : MonoBehaviour
{
    public Sprite panDot;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}

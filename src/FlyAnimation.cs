/*
 * Base for the fly effects: holds the listener that subclasses notify, and writes a point plus an
 * optional offset as "x,y,z" text, each coordinate truncated toward zero (12.7 gives 12).
 */
using UnityEngine;

public abstract class FlyAnimation : MonoBehaviour
{

    public FlyAnimationDelegate _delegate;

    public string convertPointToString(Vector3 point)
    {
        return convertPointToString(point, Vector3.zero);
    }

    public string convertPointToString(Vector3 point, Vector3 adjustSize)
    {
        Vector3 currentPoint = point + adjustSize;
        int _x = (int)currentPoint.x;
        int _y = (int)currentPoint.y;
        int _z = (int)currentPoint.z;

        return string.Format("{0},{1},{2}", _x, _y, _z);
    }
}

/*
 * Holds four control points of one cubic Bézier curve, fills them from an "x,y|x,y|…" string with
 * z set to 0, and each frame writes them back into pointString with every value truncated to an
 * integer. GetPoint returns a point in local coordinates, while GetVelocity and GetDirection
 * return world-space vectors.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour {
	public Vector3[] points;
	public string pointString;
	
	public Vector3 GetPoint (float t) {
		return Bezier.GetPoint(points[0], points[1], points[2],points[3], t);
	}

	public Vector3 GetVelocity (float t) {
		// The derivative is taken in local space; transforming it as a point and then subtracting
		// the origin applies rotation and scale but not translation.
		return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2],points[3], t)) - transform.position;
	}

	public Vector3 GetDirection (float t) {
		return GetVelocity(t).normalized;
	}
	
	public void Reset () {
		points = new Vector3[] {
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f),
		};
	}


	/// <summary>
	/// Expects at most four comma-separated pairs; points not named in the string keep their Reset
	/// values.
	/// </summary>
	public void setCurve(string path){
		Reset ();
		int i = 0;
		string[] ps = path.Split ('|');
		foreach (string p in ps) {
			string[] coords = p.Split (',');
			points [i].x = float.Parse(coords[0]);
			points [i].y = float.Parse(coords[1]);
			points[i].z = 0.0f;
			i++;
		}
	}

	void Update() 
	{
		pointString = getPointString ();
	}

	public string getPointString(){
		string path = string.Empty;
		
		path += "" + (int)points [0].x + "," + (int)points [0].y + "," + (int)points [0].x + "";
		path += "|";
		path += "" + (int)points [1].x + "," + (int)points [1].y + "," + (int)points [1].x + "";
		path += "|";
		path += "" + (int)points [2].x + "," + (int)points [2].y + "," + (int)points [2].x + "";
		path += "|";
		path += "" + (int)points [3].x + "," + (int)points [3].y + "," + (int)points [3].x + "";
		return path;
	}
}

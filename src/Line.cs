/*
 * Holds two positions, p0 and p1, as public data only.
 */
using UnityEngine;

public class Line : MonoBehaviour {

	public Vector3 p0, p1;
}

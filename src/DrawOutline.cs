/*
 * Holds one stroke's outline as parallel lists of positions and rotations, plus the point indices
 * flagged as checkpoints. Points are appended in order and read back by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawOutline 
{
	private bool isClosed;
	private List<Vector2> positionList;
	private List<Vector3> rotationList;
	private List<int> checkPoint;
	public DrawOutline()
	{
		positionList = new List<Vector2>();
		rotationList = new List<Vector3>();
		checkPoint = new List<int>();
	}

	public void addPoint(int index, Vector2 position, Vector3 rotation, bool isCheckPoint)
	{
		// The first point is forced to be a checkpoint, so index 0 is in checkPoint whenever any
		// point exists.
		if( positionList.Count == 0 )
			isCheckPoint = true;
		
		if(isCheckPoint) checkPoint.Add( positionList.Count );
		positionList.Add( position );
		rotationList.Add( rotation );
	}

	public int getCount()
	{
		return positionList.Count;
	}

	public Vector2 getPosition( int index )
	{
		return positionList[index];
	}

	public Vector3 getRotation( int index )
	{
		return rotationList[index];
	}
	
	public bool isCheckPoint( int index )
	{
		return checkPoint.Contains( index );
	}
}

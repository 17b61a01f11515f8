/*
 * Keeps the dot objects of one drawn stroke and fades them out (undo) or back in (redo) over
 * several frames, telling the delegate when each fade ends. Clear destroys the dots and then the
 * stroke's own game object, so the instance is gone afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class DrawLine : MonoBehaviour 
{
	public DrawLineDelegate _delegate;

	private int _index;
	private List<GameObject> dotList;
	
	public DrawLine () 
	{
		dotList = new List<GameObject>();
	}

	public int index
	{
		get{ return _index;}
		set {_index = value;}
	}

	public int Count
	{
		get{ return dotList.Count; }
	}
	
	public void Add( GameObject dot )
	{
		dotList.Add( dot );
	}
	
	public void Clear()
	{
		for (int i=0; i<dotList.Count; i++) 
		{
			GameObject dot = dotList[i];
			Destroy(dot);
		}
		dotList.Clear();

		Destroy(this.gameObject);
	}

	// Undo & Redo Function
	public void undo(bool afterClear)
	{
		StartCoroutine( iUndo(afterClear) );
	}
	
	IEnumerator iUndo(bool afterClear)
	{
		// Undo pauses a frame about every 1% of the dots: with 250 dots step is 250/100+1 = 3, so
		// indices 249, 246, …, 0 yield, which spreads the fade over 84 frames.
		int step = (dotList.Count/100)+1;
		for (int i=dotList.Count-1; i>=0; i--) 
		{
			GameObject dot = dotList[i];
			Color c = dot.GetComponent<Image>().color;
			c.a = 0;
			dot.GetComponent<Image>().color = c;
			
			if( i % step == 0 ) 
				yield return 0;
		}
		
		if (afterClear) 
		{
			Clear();
		}
		_delegate.didUndoFinished(this);
	}
	
	public void redo()
	{
		StartCoroutine( iRedo() );
	}
	
	IEnumerator iRedo()
	{
		for (int i=0; i<dotList.Count; i++) 
		{
			GameObject dot = dotList[i];
			Color c = dot.GetComponent<Image>().color;
			c.a = 1;
			dot.GetComponent<Image>().color = c;
			
			// Each dot waits 10 ms, so redo time grows with the dot count instead of being batched
			// like undo.
			yield return new WaitForSeconds(0.01f);
		}

		_delegate.didRedoFinished(this);
	}

	public interface DrawLineDelegate
	{
		void didUndoFinished(DrawLine drawLine);
		void didRedoFinished(DrawLine drawLine);
	}
}

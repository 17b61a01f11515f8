/*
 * Runs a stroke-tracing exercise: the strokes of a word, read from its Outline.xml, are shown one
 * at a time as invisible trigger dots on outlinePanel, and the player's drag lays dots into a
 * DrawLine. The pen dot made in setScale gets this panel as its trigger handler, so its enter and
 * exit events record which outline dots it overlaps. Releasing over one of the last two dots
 * accepts the stroke and moves on; otherwise the stroke fades away and the hint level rises. Undo
 * and redo move whole DrawLines between lineList and redoList, with counters blocking new strokes
 * while fades run. setScale must run before the first pointer down, and drawing stays disabled
 * until drawNext.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Xml;
using System.Globalization;

public class DrawPanel : MonoBehaviour, DrawDot.TriggerHandler, DrawLine.DrawLineDelegate, IDragHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
	public interface DrawPanelDelegate
	{
		void didDrawPanelBegin();
		void didDrawPanelFinished();
	}
	public DrawPanelDelegate _delegate;

	public GameObject outlinePanel;
	public Animator hintAnimator;

	private Vector2 startPosition;
	private Vector2 endPosition;
	private List<DrawLine> lineList;
	private List<DrawLine> redoList;
	private DrawLine newLine;
	private GameObject newGamePanel;

	/// <summary>
	/// Zero means no stroke is in progress; OnPointerDown accepts only then and stores the event's
	/// pointer id, so drags and releases from other pointers are ignored.
	/// </summary>
	public int pointerID;
	private GameObject drawPanObject;
	private bool enableDraw;
	private bool pointerDown;
	private bool pointerDragging;
	private bool isAllowFinish;
	/// <summary>
	/// Stays -1 until the pen touches an outline dot before dragging, and is reset on each release.
	/// </summary>
	private int pointerFirstIndex = -1;
	/// <summary>
	/// Index of the stroke expected next in drawOutline; -1 before the first drawNext and after
	/// finishing, which makes showHintIndex do nothing.
	/// </summary>
	private int drawCounter = -1;
	/// <summary>
	/// Picks the hint level and grows with failed strokes and with idle time.
	/// </summary>
	private int wrongTimes;
	/// <summary>
	/// Holds the value set at the last failure or reset; OnPointerDown restores it, so hint steps
	/// added by idling since then are dropped.
	/// </summary>
	private int orgWrongTimes;
	private float nextHintTime;
	private bool isClosedEdit;
	/// <summary>
	/// Outline of each stroke, keyed 0, 1, 2… in drawing order.
	/// </summary>
	private Dictionary<int,DrawOutline> drawOutline;
	/// <summary>
	/// Trigger dots of the current stroke in outline order; a collider's position in this list is
	/// the index the trigger handlers use.
	/// </summary>
	private List<GameObject> drawNextList = new List<GameObject>();
	/// <summary>
	/// Indices of outline dots the pen overlaps now: one entry added per enter and one removed per
	/// exit.
	/// </summary>
	private List<int> inList = new List<int>();
	public Vector3 dotScale = Vector3.one;
	public float _config_scale = 1.0f;
	/// <summary>
	/// Set when the pen leaves every outline dot during a stroke; editInData then ignores triggers
	/// until release, so the stroke cannot be accepted.
	/// </summary>
	private bool isOutOfLine;

	// Undo
	private int undoCounter = 0;
	/// <summary>
	/// Stays true until every started fade has reported back through the delegate; new strokes are
	/// refused meanwhile.
	/// </summary>
	private bool isWaittingUndo = false;
	private int redoCounter = 0;
	private bool isWaittingRedo = false;

	public static float App_Setting_Scale_Size = 0.4f;

	public DrawPanel()
	{
		lineList = new List<DrawLine>();
		redoList = new List<DrawLine>();
		drawOutline = new Dictionary<int, DrawOutline>();
	}

	// Use this for initialization
	void Start () 
	{
	}

	void Update()
	{
		// From wrongTimes 3 on, the hint is already at its animated level (any index of 2 or
		// more), so timing stops.
		if (wrongTimes > 2) return;

		// While pressed or disabled the deadline is pushed 1 s ahead each frame, so hints advance
		// only after 1 s idle, then every 2 s: release at t=10 with wrongTimes 0 gives level 1 at
		// t=11, 2 at t=13, 3 at t=15.
		if(pointerDown || !enableDraw)
			nextHintTime = Time.time + 1.0f;
		if( nextHintTime - Time.time <= 0.0f )
		{
			nextHintTime = Time.time + 2.0f;
			wrongTimes += 1;
			showHint(false);
		}
	}

	public void setScale (Vector3 newDotScale) 
	{
		if( drawPanObject == null )
		{
			drawPanObject = DrawDot.createDot("MyPan", this.gameObject.transform, Vector2.zero, Vector2.zero, false);
			DrawDot.getDrawDot(drawPanObject)._delegate = this;
			drawPanObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		}

		// The caller's scale is multiplied by DrawScale from Config.xml and the static 0.4, so
		// loadDrawOutlinePosition should come first; scale 1 and DrawScale 1.5 give 0.6. The
		// collider divides sizeDelta by 1.5×0.4, so a 100-unit sizeDelta becomes about 166.7 local
		// units, which the 0.6 scale brings back to 100.
		dotScale = newDotScale * _config_scale * DrawPanel.App_Setting_Scale_Size;
		drawPanObject.transform.localScale = newDotScale * _config_scale * DrawPanel.App_Setting_Scale_Size;

		drawPanObject.transform.localScale = newDotScale * _config_scale * DrawPanel.App_Setting_Scale_Size;
		Vector2 newSize;
		newSize.x = drawPanObject.GetComponent<RectTransform>().sizeDelta.x / _config_scale / DrawPanel.App_Setting_Scale_Size;
		newSize.y = drawPanObject.GetComponent<RectTransform>().sizeDelta.y / _config_scale / DrawPanel.App_Setting_Scale_Size;
		drawPanObject.GetComponent<BoxCollider2D>().size = newSize;
	}

	public void clearDrawPanel ()
	{
		// Resets stroke state and removes every line and outline dot; the loaded drawOutline is
		// kept.
		wrongTimes = orgWrongTimes = 0;
		showHint(false);
		hintAnimator.CrossFade("stop", 0.0f);
		enableDraw = false;
		pointerDown = false;
		pointerFirstIndex = -1;
		isAllowFinish = false;
		drawCounter = -1;

		if (newLine != null) 
		{
			newLine.Clear();
			newLine = null;
		}
		
		if (newGamePanel != null) 
		{
			Destroy (newGamePanel);
			newGamePanel = null;
		}
		foreach (DrawLine line in lineList)
		{
			line.Clear();
		}
		lineList.Clear();
		
		foreach (DrawLine line in redoList)
		{
			line.Clear();
		}
		redoList.Clear();
		
		// クリアしたあと、描画エリアの線を消す
		foreach( Transform child in outlinePanel.GetComponentsInChildren<Transform>() )
		{
			if (child == outlinePanel.transform )
				continue;
			
			Destroy( child.gameObject );
		}
		
		drawNextList.Clear();
		clearInList();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Refused while any fade runs, while a stroke is already down, while pointerID is not 0,
		// or before drawNext enables drawing.
		if (isWaittingRedo || isWaittingUndo) return;
		if(pointerDown) return;

		if( pointerID != 0 || !enableDraw ) return;

		_delegate.didDrawPanelBegin();
		clearRedoList();

		// Create New DrawPan
		newGamePanel = new GameObject( "Line_" + lineList.Count );
		newGamePanel.transform.SetParent( this.transform );

		RectTransform newPan = newGamePanel.AddComponent<RectTransform>();
		// Anchors (0,0)–(1,1) with zero sizeDelta make the container fill this panel.
		newPan.anchorMax = newPan.transform.localScale = Vector3.one;
		newPan.sizeDelta = Vector2.zero;
		newPan.anchoredPosition = newPan.anchorMin = Vector2.zero;

		newLine = newGamePanel.AddComponent<DrawLine>();
		newLine.index = lineList.Count;
		newLine._delegate = this;

		startPosition = endPosition = eventData.position;
		pointerID = eventData.pointerId;
		isAllowFinish = false;
		pointerDown = true;

		// Overlaps from the previous try are dropped, so acceptance depends only on this stroke.
		clearInList();

		
		// Draw for Show
		Vector2 newPosition = newGamePanel.transform.InverseTransformPoint(startPosition);
		Vector2 endPoint = newGamePanel.transform.InverseTransformPoint(endPosition);
		drawPanObject.GetComponent<RectTransform>().anchoredPosition = (newPosition + endPoint) / 2.0f;
		drawPanObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
		// After two failures wrongTimes is 2, and showHint(true) shows level 1 (points without the
		// animation) while the finger is down.
		wrongTimes = orgWrongTimes;
		
		showHint(true);

		drawPoint(startPosition, endPosition);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(eventData.pointerId != pointerID || !enableDraw) return;
		if(!pointerDown) return;

		pointerDragging = true;
		
		// Drag events without movement add no dot; otherwise the segment from the last position to
		// the new one becomes one dot, and the new position starts the next segment.
		if(startPosition == eventData.position) return;
		endPosition = eventData.position;
		
		drawPoint(startPosition, endPosition);
		
		startPosition = eventData.position;
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		if(eventData.pointerId != pointerID || !enableDraw) return;
		if(!pointerDown) return;

		pointerDown = false;
		pointerDragging = false;
		isOutOfLine = false;
		pointerFirstIndex = -1;
		drawPanObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
		drawPanObject.transform.position = Vector2.zero;

		// The stroke is removed again below if rejected; Remove does nothing when it was never
		// added.
		if( newLine.Count > 0 ) lineList.Add(newLine);

		// True only if the stroke began on outline dot 0, never left every outline dot, and at its
		// last trigger change the pen overlapped one of the last two dots.
		if( isAllowFinish ) {
			drawNext();
			AudioManager.SoundEffect.playSoundEffect (AudioManager.SoundEffect.convertTypeName ("DrawStep"), false, "Step" + lineList.Count);
		} else 
		{
			lineList.Remove (newLine);
			// A rejected stroke fades out and destroys itself, and the raised undo counter blocks
			// new strokes until didUndoFinished.
			newLine.undo (true);
			undoCounter++;
			isWaittingUndo = true;
			// Both counters take the raised value, so the next hint level shows at once and
			// survives the next pointer down.
			orgWrongTimes = wrongTimes = wrongTimes+1;
			showHint(false);
			AudioManager.SoundEffect.playSoundEffect (AudioManager.SoundEffect.convertTypeName ("MoveFailWithTest"), false, "DrawWrong_"+wrongTimes);
		}

		// Zero lets OnPointerDown accept the next stroke.
		pointerID = 0;
		newLine = null;
		newGamePanel = null;
	}
	
	public void drawPoint(Vector2 sPosition, Vector2 ePosition)
	{
		// Create Dot
		string dotName = "Draw_" + lineList.Count + "_" + newLine.Count;
		Vector2 newPosition = newGamePanel.transform.InverseTransformPoint(startPosition);
		Vector2 endPoint = newGamePanel.transform.InverseTransformPoint(endPosition);
		
		// Draw for Show
		drawPanObject.GetComponent<RectTransform>().anchoredPosition = (newPosition + endPoint) / 2.0f;

		GameObject dotView = DrawDot.createDot(dotName, newGamePanel.transform, newPosition, endPoint, false, false, dotScale);
		newLine.Add( dotView );
	}

	// Undo & Redo
	public void undo(bool afterClear)
	{
		if (lineList.Count == 0) 
			return;
		
		isWaittingUndo = true;
		undoCounter++;
		
		DrawLine last = lineList[lineList.Count-1];
		// afterClear false keeps the dots alive, so the line can be moved back by redo.
		last.undo(false);
		lineList.Remove(last);
		redoList.Add(last);
	}
	
	public void redo()
	{
		if (redoList.Count == 0) 
			return;
		
		isWaittingRedo = true;
		redoCounter++;
		// Redo takes the most recently undone line, so undo and redo work as stacks.
		DrawLine last = redoList[redoList.Count-1];
		last.redo();
		redoList.Remove(last);
		lineList.Add(last);
	}
	
	public void clearRedoList()
	{
		if (redoList.Count == 0) 
			return;
		
		for (int i=0; i<redoList.Count; i++) 
		{
			DrawLine line = redoList[i];
			line.Clear();
		}
		redoList.Clear();
	}

	// 測試畫線區塊是否正確
	public void OnDotTriggerEnter (Collider2D collidedObject)
	{
		// Colliders outside the current outline give -1, which editInData ignores.
		int index = drawNextList.IndexOf(collidedObject.gameObject);

		// Before the first drag the lowest outline dot touched is recorded, so a stroke counts
		// only if it begins on dot 0; other colliders leave it as it is.
		if( pointerDown && !pointerDragging && index != -1 ) 
		{
			if( pointerFirstIndex == -1 ) pointerFirstIndex = index;
			pointerFirstIndex = index<pointerFirstIndex?index:pointerFirstIndex;
		}

		// Overlaps are recorded only for strokes that started on the first outline dot; other
		// strokes keep inList empty and cannot be accepted.
		if( pointerFirstIndex == 0 )
			editInData(index, true);
	}

	public void OnDotTriggerExit (Collider2D collidedObject)
	{
		int index = drawNextList.IndexOf(collidedObject.gameObject);
		if( pointerFirstIndex == 0 )
			editInData(index, false);
	}

	// 編輯劃線範圍資料
	public void addDrawOutlinePosition(int index, Vector2 sposition, Vector2 eposition, bool isCheckPoint)
	{
		if(isClosedEdit) return;
		
		// The entry for a key is created on first use, so points can be added for any stroke
		// number.
		if( !drawOutline.ContainsKey(index) )
			drawOutline.Add(index, new DrawOutline());
		
		if( drawOutline.ContainsKey( index ) ) 
		{
			DrawOutline dl = drawOutline[index];
			dl.addPoint(index, sposition, eposition, isCheckPoint);
		}
	}

	// 載入劃線範圍
	public void loadDrawOutlinePosition( string text )
	{
		// The strokes of a word loaded before are dropped, so keys start again at 0.
		drawOutline.Clear();
		// With no word or file, drawOutline stays empty and the next drawNext finishes at once.
		if( !GameManager.currentManager.isWordExist(text) ) return;
		
		string folderName = GameManager.currentManager.wordDict[text];
		string path = FileManager.DefaultWordsDirectory + folderName + "/Outline.xml";
		if( !FileManager.isFileExist(path) ) return;
		
		string content = FileManager.currentManager.loadTextFileFromPath( path );
		XmlDocument xml = new XmlDocument();
		// A null resolver stops the parser from fetching external DTDs or entities.
		xml.XmlResolver = null;
		xml.LoadXml( content );
		
		XmlNodeList nl = xml.SelectSingleNode("Text").ChildNodes;
		
		int index = 0;
		foreach (XmlElement item in nl)
		{
			DrawOutline dl = new DrawOutline();
			// Stroke keys go 0, 1, 2 in file order, which is the order drawNext uses.
			drawOutline.Add(index++, dl);
			
			int pointIndex = 0;
			foreach( XmlNode dot in item.ChildNodes )
			{
				string info = dot.InnerText;
				string[] paramater = info.Split(new char[]{','});
				// Each point's text is "x,y,angle" in integers: "120,-40,90" gives position
				// (120,-40) and a 90° Z rotation; a non-integer field makes int.Parse throw
				// FormatException.
				Vector2 position = new Vector2(int.Parse(paramater[0]), int.Parse(paramater[1]));
				Vector3 rotation = new Vector3(0, 0, int.Parse(paramater[2]));
				dl.addPoint(pointIndex++, position, rotation, false);
			}
		}
		
		loadWordConfig(text);
	}
	
	private void loadWordConfig( string text )
	{
		if( !GameManager.currentManager.isWordExist(text) ) return;
		
		string folderName = GameManager.currentManager.wordDict[text];
		string path = FileManager.DefaultWordsDirectory + folderName + "/Config.xml";
		if( !FileManager.isFileExist(path) ) return;
		
		string content = FileManager.currentManager.loadTextFileFromPath( path );
		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml( content );
		
		XmlNodeList nl = xml.SelectSingleNode("Config").ChildNodes;
		foreach (XmlElement itemElement in nl)
		{
			if( itemElement.Name.Equals("DrawScale") ) 
			{
				// Invariant culture makes "1.5" parse the same under any locale; elements other
				// than DrawScale are skipped.
				this._config_scale = float.Parse( itemElement.InnerText, CultureInfo.InvariantCulture );
			}
			else continue;
		}
	}

	// 開始繪製下一塊需玩家描繪的區塊
	public void drawNext()
	{
		// With training closed the method returns before advancing, so no outline is shown and no
		// finish callback is made.
		if( Profile.selectedProfile.profileConfig.tranning == ProfileConfig.Tranning_Close ) return;
		
		wrongTimes = orgWrongTimes = 0;
		nextHintTime = Time.time + 1.0f;
		showHint(false);

		drawCounter++;
		
		if( drawCounter < drawOutline.Count ) 
		{
			// initial Next Draw
			base.StopAllCoroutines();
			base.StartCoroutine( iDrawNext(drawCounter) );
			enableDraw = true;
		}else 		// Finish
		{
			AudioManager.SoundEffect.playSoundEffect( AudioManager.SoundEffect.convertTypeName("Applause") );
			
			// On finishing, the outline dots are removed and drawCounter goes back to -1 so hints
			// stop.
			clearDrawLine();
			
			enableDraw = false;
			drawCounter = -1;
			hintAnimator.CrossFade( "stop", 0.0f );

			_delegate.didDrawPanelFinished();
		}
	}

	public void showHint(bool isPointerDown)
	{
		int index = wrongTimes;
		// While pressed the hint is one level lower: wrongTimes 1 shows level 0, which hides the
		// points.
		if( isPointerDown && index > 0 ) index --;

		showHintIndex(index);
	}
	
	public void showHintIndex(int index)
	{
		if( drawCounter >= drawOutline.Count || drawCounter < 0 ) return;
		// Level 0 hides the two hint point images of the current stroke, level 1 shows them, and 2
		// or more also plays that stroke's hint animation; names use the 1-based stroke number.
		switch (index) {
		case 0:
			hintAnimator.CrossFade( "stop", 0.0f );
			GameObject.Find(string.Format("hint_point_{0}_a", drawCounter+1)).GetComponent<Image>().color = new Color(1, 1, 1, (0.0f));
			GameObject.Find(string.Format("hint_point_{0}_b", drawCounter+1)).GetComponent<Image>().color = new Color(1, 1, 1, (0.0f));
			break;
		case 1:
			hintAnimator.CrossFade( "stop", 0.0f );
			GameObject.Find(string.Format("hint_point_{0}_a", drawCounter+1)).GetComponent<Image>().color = new Color(Color.white.r, Color.white.g, Color.white.b, (1.0f));
			GameObject.Find(string.Format("hint_point_{0}_b", drawCounter+1)).GetComponent<Image>().color = new Color(Color.white.r, Color.white.g, Color.white.b, (1.0f));
			break;
		default:
			hintAnimator.CrossFade( "hint_"+(drawCounter+1), 0.0f );
			GameObject.Find(string.Format("hint_point_{0}_a", drawCounter+1)).GetComponent<Image>().color = new Color(1, 1, 1, (1.0f));
			GameObject.Find(string.Format("hint_point_{0}_b", drawCounter+1)).GetComponent<Image>().color = new Color(1, 1, 1, (1.0f));
			break;
		}
	}
	
	IEnumerator iDrawNext( int index )
	{
		// Dots are invisible (alpha 0, no sprite) but keep their colliders, which is what the pen
		// triggers against.
		clearDrawLine();

		DrawOutline dl = drawOutline[index];
		for (int i = 0; i < dl.getCount(); i++) 
		{
			Vector2 position = dl.getPosition(i);
			
			GameObject dot = DrawDot.createDot("Testing", outlinePanel.transform, position, position, false, true, dotScale);
			dot.GetComponent<Image>().color = new Color(1, 1, 1, 0);
			dot.GetComponent<Image>().sprite = null;

			// 如果終點，縮小觸發範圍
			if( i >= dl.getCount() - 1 ) dot.GetComponent<BoxCollider2D>().size *= 0.44f;
			dot.GetComponent<RectTransform>().localEulerAngles = dl.getRotation(i);

			drawNextList.Add(dot);
		}
		
		// All dots are made in the first frame; this yield only ends the coroutine.
		yield return 0;
	}
	
	public void clearDrawLine()
	{
		// クリアしたあと、描画エリアの線を消す
		foreach( Transform child in outlinePanel.GetComponentsInChildren<Transform>() )
		{
			if (child == outlinePanel.transform )
				continue;
			
			Destroy( child.gameObject );
		}
		
		// The list empties at once while Destroy takes effect at the end of the frame.
		drawNextList.Clear();
	}

	//記錄每次碰撞區塊的索引值
	public void editInData(int index, bool isInData)
	{
		if( index == -1 ) return;
		if(isOutOfLine) return;
		
		if( isInData )
		{
			inList.Add(index);
		}else{
			inList.Remove(index);
			// Leaving every outline dot while pressed rejects the stroke for the rest of this
			// press.
			if(inList.Count==0&&pointerDown)
			{
				isAllowFinish = false;
				isOutOfLine = true;
			}
		}

		// With 12 outline dots, overlapping dot 10 or 11 allows finishing.
		if( inList.Contains(drawNextList.Count-1) ||
		    inList.Contains(drawNextList.Count-2) )
			isAllowFinish = true;
		else
			isAllowFinish = false;
	}
	
	public void clearInList()
	{
		inList.Clear();
	}

	// Implement Undo & Redo delegate
	public void didUndoFinished (DrawLine drawLine)
	{
		// The flag clears only after every started fade has finished.
		undoCounter -= 1;
		if (undoCounter <= 0) 
		{
			isWaittingUndo = false;
		}
	}

	public void didRedoFinished (DrawLine drawLine)
	{
		redoCounter -= 1;
		if (redoCounter <= 0) 
		{
			isWaittingRedo = false;
		}
	}
}

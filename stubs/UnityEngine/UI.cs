// Stand-in of Unity's UI and event system: UnityEvent, EventSystem, pointer data and the UI components as plain values.
// Nothing is drawn and no input is read: a host presses a button with onClick.Invoke() or calls a handler directly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase Copy ();
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> listeners = new List<UnityAction> ();
		public void AddListener (UnityAction call) { listeners.Add (call); }
		public void RemoveListener (UnityAction call) { listeners.Remove (call); }
		public void RemoveAllListeners () { listeners.Clear (); }
		public void Invoke () { foreach (UnityAction a in listeners.ToArray ()) Host.Guard (() => a ()); }
		internal override UnityEventBase Copy ()
		{
			var e = (UnityEvent)Activator.CreateInstance (GetType ());
			e.listeners = listeners.ToList ();
			return e;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit (PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag (PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag (PointerEventData eventData); }

	public abstract class AbstractEventData { }
	public class BaseEventData : AbstractEventData
	{
		public BaseEventData (EventSystem eventSystem) { }
	}
	public class PointerEventData : BaseEventData
	{
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive () { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;
		public static EventSystem current { get { return _current ? _current : null; } set { _current = value; } }
		public GameObject currentSelectedGameObject { get; private set; }
		void Awake () { if (!current) current = this; }
		public void SetSelectedGameObject (GameObject selected) { currentSelectedGameObject = selected; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual void SetNativeSize () { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float preferredWidth { get { return sprite == null ? 0 : sprite.rect.width; } }
		public float preferredHeight { get { return sprite == null ? 0 : sprite.rect.height; } }
		public override void SetNativeSize ()
		{
			if (sprite != null && transform is RectTransform rt) rt.sizeDelta = sprite.rect.size;
		}
	}

	/// <summary>Preferred sizes are measured as a fixed width a character at the font size; nothing is drawn.</summary>
	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
		public float preferredWidth { get { return (text ?? "").Split ('\n').Max (l => l.Length) * fontSize; } }
		public float preferredHeight { get { return (text ?? "").Split ('\n').Length * fontSize * 1.2f; } }
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = new Color (0.8f, 0.8f, 0.8f), disabledColor = new Color (0.8f, 0.8f, 0.8f, 0.5f) }; } }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public virtual void Select () { if (EventSystem.current) EventSystem.current.SetSelectedGameObject (gameObject); }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent ();
		/// <summary>A tap: clicks when the button is active and interactable, as Unity does.</summary>
		public virtual void OnPointerClick (PointerEventData eventData) { if (IsActive () && interactable) onClick.Invoke (); }
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		/// <summary>
		/// Setting text here does not cut it to characterLimit, unlike Unity, which does.
		/// </summary>
		public string text { get; set; } = "";
		public int characterLimit { get; set; }
		public Text textComponent { get; set; }
		/// <summary>
		/// Empty in this stub, unlike Unity, where it focuses the field for typing.
		/// </summary>
		public void ActivateInputField () { }
		public virtual void OnPointerClick (PointerEventData eventData) { Select (); }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public void StopMovement () { }
	}

	public class Mask : UIBehaviour { }

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode { get; set; }
		public ScreenMatchMode screenMatchMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2 (800, 600);
		public float referencePixelsPerUnit { get; set; } = 100;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit { get; set; }
		public FitMode verticalFit { get; set; }
	}

	public class GraphicRaycaster : UIBehaviour
	{
		public enum BlockingObjects { None, TwoD, ThreeD, All }
		public BlockingObjects blockingObjects { get; set; }
		public bool ignoreReversedGraphics { get; set; } = true;
	}
}

namespace UnityEngine.Video
{
	// Stand-in of the namespace only: src/ imports it and uses nothing from it.
	internal static class VideoNamespace { }
}

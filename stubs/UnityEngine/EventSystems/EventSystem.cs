// Stand-in for Unity's UnityEngine.EventSystems: the event data, the handler interfaces, the trigger
// types and the EventSystem. Input itself is the engine's part: callers invoke the handlers.
namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
		UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
		Submit = 15, Cancel = 16
	}

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public int pixelDragThreshold { get; set; } = 10;
	}

	public class BaseEventData
	{
		/// <summary>
		/// The eventSystem argument is ignored in this stub; Unity's BaseEventData keeps it and
		/// reads the selection and current input module from it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler { void OnScroll(PointerEventData eventData); }
	public interface IUpdateSelectedHandler { void OnUpdateSelected(BaseEventData eventData); }
	public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
	public interface IMoveHandler { void OnMove(AxisEventData eventData); }
	public interface ISubmitHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler { void OnCancel(BaseEventData eventData); }
}

// Stand-in for UnityEngine.UI's Toggle, InputField, Dropdown and ScrollRect with their events.
// Input is the engine's part: callers invoke the handlers. Dropdown shows its list as a copy of its
// template (one item a option, through the virtual Create methods) with a blocker under the root
// canvas whose click hides the list through the Destroy methods; ScrollRect moves its content by
// the drag (no inertia or elasticity) and reports a moved or resized content after LateUpdate.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool on;
		public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();

		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(on);
			}
		}

		/// <summary>
		/// This stub toggles on any pointer button; Unity's Toggle ignores every button but the
		/// left one.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && interactable) isOn = !isOn;
		}
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = string.Empty;

		public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == (value ?? string.Empty)) return;
				m_Text = value ?? string.Empty;
				onValueChanged.Invoke(m_Text);
			}
		}
	}

	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		public class OptionData
		{
			public OptionData(string text) { this.text = text; }
			public string text { get; set; }
		}

		protected internal class DropdownItem : MonoBehaviour
		{
			public Text text;
			public Toggle toggle;
		}

		class Blocker : MonoBehaviour, IPointerClickHandler
		{
			internal Dropdown owner;
			public void OnPointerClick(PointerEventData eventData) { owner.Hide(); }
		}

		int selected;
		GameObject list, blocker;
		readonly List<DropdownItem> items = new List<DropdownItem>();

		public RectTransform template;
		public List<OptionData> options { get; set; } = new List<OptionData>();

		/// <summary>Clamped to the options.</summary>
		public int value
		{
			get { return selected; }
			// Only the clamped index is stored here; Unity's Dropdown also refreshes its caption
			// and raises its onValueChanged event when the value changes, and this stub has no
			// such event.
			set
			{
				if (options.Count > 0) selected = Mathf.Clamp(value, 0, options.Count - 1);
			}
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options) this.options.Add(new OptionData(option));
		}

		/// <summary>
		/// Unity's Show also gives the list its own sorting canvas and raycaster and places it
		/// under the dropdown; this stub only copies the template and parents the copy beside it.
		/// </summary>
		public void Show()
		{
			if (!IsActive() || !interactable || list != null || template == null) return;
			// The template's toggle becomes the item, as the engine sets the template up on first show.
			Toggle itemToggle = template.GetComponentInChildren<Toggle>(true);
			if (!itemToggle.GetComponent<DropdownItem>())
			{
				DropdownItem setup = itemToggle.gameObject.AddComponent<DropdownItem>();
				setup.toggle = itemToggle;
				setup.text = itemToggle.GetComponentInChildren<Text>(true);
			}
			list = CreateDropdownList(template.gameObject);
			list.name = "Dropdown List";
			list.transform.SetParent(template.parent, false);
			list.SetActive(true);
			DropdownItem itemTemplate = list.GetComponentInChildren<DropdownItem>(true);
			for (int i = 0; i < options.Count; i++)
			{
				DropdownItem item = CreateItem(itemTemplate);
				item.name = "Item " + i + ": " + options[i].text;
				item.transform.SetParent(itemTemplate.transform.parent, false);
				item.gameObject.SetActive(true);
				if (item.text) item.text.text = options[i].text;
				item.toggle.isOn = i == selected;
				Toggle toggle = item.toggle;
				toggle.onValueChanged.AddListener(on => OnSelectItem(toggle));
				items.Add(item);
			}
			itemTemplate.gameObject.SetActive(false);
			Canvas[] canvases = GetComponentsInParent<Canvas>();
			blocker = CreateBlocker(canvases.Length > 0 ? canvases[canvases.Length - 1] : null);
		}

		/// <summary>
		/// The list is destroyed at once in this stub; Unity fades it out and destroys it after a
		/// short delay.
		/// </summary>
		public void Hide()
		{
			if (list != null)
			{
				foreach (DropdownItem item in items) if (item) DestroyItem(item);
				items.Clear();
				GameObject shown = list;
				list = null;
				DestroyDropdownList(shown);
			}
			if (blocker != null) DestroyBlocker(blocker);
			blocker = null;
		}

		void OnSelectItem(Toggle toggle)
		{
			if (!toggle.isOn) toggle.isOn = true;
			int index = items.FindIndex(item => item.toggle == toggle);
			if (index < 0) return;
			value = index;
			Hide();
		}

		protected virtual GameObject CreateBlocker(Canvas rootCanvas)
		{
			GameObject go = new GameObject("Blocker", typeof(RectTransform));
			if (rootCanvas != null) go.transform.SetParent(rootCanvas.transform, false);
			go.AddComponent<Blocker>().owner = this;
			return go;
		}

		protected virtual GameObject CreateDropdownList(GameObject template) { return Instantiate(template); }
		protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) { return Instantiate(itemTemplate); }
		protected virtual void DestroyBlocker(GameObject blocker) { Destroy(blocker); }
		protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }
		protected virtual void DestroyItem(DropdownItem item) { }

		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
		public virtual void OnSubmit(BaseEventData eventData) { Show(); }
		public virtual void OnCancel(BaseEventData eventData) { Hide(); }
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		Vector2 pointerStart, contentStart, lastPosition, lastSize;

		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

		/// <summary>How far the view has scrolled over the content on each axis, 0 to 1.</summary>
		public Vector2 normalizedPosition
		{
			get
			{
				Rect view = ((RectTransform)transform).rect;
				Rect inner = content.rect;
				Vector2 min = (Vector2)content.localPosition + inner.position, room = inner.size - view.size;
				return new Vector2(room.x == 0f ? 0f : (view.xMin - min.x) / room.x, room.y == 0f ? 0f : (view.yMin - min.y) / room.y);
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			pointerStart = eventData.position;
			contentStart = content.anchoredPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			Vector2 d = eventData.position - pointerStart;
			content.anchoredPosition = contentStart + new Vector2(horizontal ? d.x : 0f, vertical ? d.y : 0f);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { }

		/// <summary>Nothing keeps moving after a drag here, so there is nothing to stop.</summary>
		public void StopMovement() { }

		protected virtual void LateUpdate()
		{
			if (content == null || (content.anchoredPosition == lastPosition && content.rect.size == lastSize)) return;
			lastPosition = content.anchoredPosition;
			lastSize = content.rect.size;
			onValueChanged.Invoke(normalizedPosition);
		}
	}
}

/*
 * Turns pointer and key callbacks on this GameObject into C# events that other code can subscribe
 * to. The private handlers, such as OnHover, OnPress and OnClick, are not called from this class;
 * each forwards its arguments, prefixed with this gameObject, to its event only while the
 * component is enabled and a subscriber exists. Two pieces of state are layered on top. A press
 * held longer than _StickyPressTime with no drag raises OnStickyPressEvent from Update. A drag
 * that reached a handler swallows the click that follows it.
 */
using UnityEngine;

namespace Framework.GUI
{
	[RequireComponent(typeof(BoxCollider))]
	public class ControlInput : MonoBehaviour
	{
		public delegate void OnHoverDelegate(GameObject go, bool isOver);
		public delegate void OnPressDelegate(GameObject go, bool isDown);
		public delegate void OnClickDelegate(GameObject go);
		public delegate void OnDoubleClickDelegate(GameObject go);
		public delegate void OnSelectDelegate(GameObject go, bool isSelected);
		public delegate void OnActivateDelegate(GameObject go, bool isActive);
		public delegate void OnDragDelegate(GameObject go, Vector2 delta);
		public delegate void OnDropDelegate(GameObject go, GameObject drag);
		public delegate void OnInputDelegate(GameObject go, string text);
		public delegate void OnTooltipDelegate(GameObject go, bool show);
		public delegate void OnScrollDelegate(GameObject go, float delta);
		public delegate void OnKeyDelegate(GameObject go, KeyCode key);
		public delegate void OnChangeDelegate(GameObject go);
		public delegate void OnStickyPressDelegate(GameObject go);

		/// <summary>
		/// Seconds the current press has lasted; CheckStickyPressEvent advances it only while
		/// _isSticky is set.
		/// </summary>
		private float	_ElapsedTime	= 0.0f;
		private bool	_isSticky		= false;
		/// <summary>
		/// Set when a drag reaches a handler, and cleared by the next OnClick, which skips
		/// OnClickEvent while the flag is set.
		/// </summary>
		private bool	_isDragging		= false;
		
		/// <summary>
		/// Внутрення переменная отвечает за то, как долго надо держать кнопку
		/// чтобы вызвать событие OnStickyPressEvent.
		/// </summary>
		[SerializeField]
		public float _StickyPressTime = 1.0f;		

		#region Public Delegate

		public event OnClickDelegate OnClickEvent;
		public event OnChangeDelegate OnChangeEvent;
		public event OnHoverDelegate OnHoverEvent;
		public event OnPressDelegate OnPressEvent;
		public event OnDoubleClickDelegate OnDoubleClickEvent;
		public event OnSelectDelegate OnSelectEvent;
		public event OnActivateDelegate OnActivateEvent;
		public event OnDragDelegate OnDragEvent;
		public event OnDropDelegate OnDropEvent;
		public event OnInputDelegate OnInputEvent;
		public event OnTooltipDelegate OnTooltipEvent;
		public event OnScrollDelegate OnScrollEvent;
		public event OnKeyDelegate OnKeyEvent;
		public event OnStickyPressDelegate OnStickyPressEvent;

		#endregion
		
		// Must use this field to check if it is dragging.
		// Event OnClickDelegate would be much earlier than OnDragDelegate event.
		public bool IsDragging
		{
			get { return _isDragging; }
		}


		#region MonoBehaviour APIs
		
		void Awake()
		{

		}

		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update()
		{
			CheckStickyPressEvent();
		}

		void OnHover(bool isOver)
		{
			if (enabled == true && OnHoverEvent != null)
			{
				// DynamicInvoke passes the arguments as an object array, late-bound, to every
				// handler attached to the event.
				OnHoverEvent.DynamicInvoke(new object[] { gameObject, isOver });
			}
		}
		
		void OnPress(bool isDown)
		{
			// The press state is recorded even while the component is disabled, but only if
			// something listens for sticky presses.
			if (OnStickyPressEvent != null)
			{
				if (isDown)
				{
					_isSticky = true;
					_ElapsedTime = 0.0f;
				}
				else
				{
					// Releasing before the threshold cancels the pending sticky press.
					ResetStickyPressEventInfo();
				}
			}

			if (enabled == true && OnPressEvent != null)
			{
				OnPressEvent.DynamicInvoke(new object[] { gameObject, isDown });
			}
		}
		
		void OnClick()
		{
			if (enabled == true && OnClickEvent != null && _isDragging == false)
			{
				OnClickEvent.DynamicInvoke(new object[] { gameObject });				
			}

			if (_isDragging)
			{
				_isDragging = false;
			}
		}

		void OnToggle()
		{
			if (enabled == true && OnChangeEvent != null)
			{
				OnChangeEvent.DynamicInvoke(new object[] { gameObject });
			}
		}
				
		void OnDoubleClick()
		{
			if (enabled == true && OnDoubleClickEvent != null)
			{
				OnDoubleClickEvent.DynamicInvoke(new object[] { gameObject });
			}
		}
		
		void OnSelect(bool isSelected)
		{
			if (enabled == true && OnSelectEvent != null)
			{
				OnSelectEvent.DynamicInvoke(new object[] { gameObject, isSelected });
			}
		}
		
		void OnActivate(bool isActive)
		{
			if (enabled == true && OnActivateEvent != null)
			{
				OnActivateEvent.DynamicInvoke(new object[] { gameObject, isActive });
			}
		}
		
		void OnDrag(Vector2 delta)
		{
			// Any drag movement cancels a pending sticky press, whether or not a drag handler
			// exists.
			ResetStickyPressEventInfo();

			if (enabled == true && OnDragEvent != null)
			{
				OnDragEvent.DynamicInvoke(new object[] { gameObject, delta });
				// The flag is set only when a drag handler is attached, so without one the click
				// after a drag still fires.
				_isDragging = true;
			}
		}
		
		void OnDrop(GameObject drag)
		{
			if (enabled == true && OnDropEvent != null)
			{
				OnDropEvent.DynamicInvoke(new object[] { gameObject, drag });
			}
		}
		
		void OnInput(string text)
		{
			if (enabled == true && OnInputEvent != null)
			{
				OnInputEvent.DynamicInvoke(new object[] { gameObject, text });
			}
		}
		
		void OnTooltip(bool show)
		{
			if (enabled == true && OnTooltipEvent != null)
			{
				OnTooltipEvent.DynamicInvoke(new object[] { gameObject, show });
			}
		}
		
		void OnScroll(float delta)
		{
			if (enabled == true && OnScrollEvent != null)
			{
				OnScrollEvent.DynamicInvoke(new object[] { gameObject, delta });
			}
		}
		
		void OnKey(KeyCode key)
		{
			if (enabled == true && OnKeyEvent != null)
			{
				OnKeyEvent.DynamicInvoke(new object[] { gameObject, key });
			}
		}

		#endregion
		
		
		//////////////////////////////////////
		/// Helper Functions
		//////////////////////////////////////

		protected void CheckStickyPressEvent()
		{
			if (OnStickyPressEvent != null)
			{
				if (_isSticky)
				{
					_ElapsedTime += Time.deltaTime;

					// The comparison is strictly greater: with the default of 1.0, the event fires
					// on the first Update whose summed deltaTime passes one second, and never for
					// a hold of exactly 1.0.
					if (_ElapsedTime > _StickyPressTime)
					{
						OnStickyPressEvent.DynamicInvoke(new object[] { gameObject });
                        // Resetting here makes a long hold fire only once; another sticky press
                        // needs a new press.
                        ResetStickyPressEventInfo();
					}
				}
			}
		}
		
		protected void ResetStickyPressEventInfo()
		{
			_isSticky = false;
			_ElapsedTime = 0.0f;
		}
	}
}

/*
 * Pooled UI button that follows one pointer at a time: pointer handlers route into OnDown, OnUp
 * and OnEnter, which capture or release fingerID and drive SetPressed, and SetPressed moves,
 * scales and recolours the button from values captured once by Cache. The press is sent through
 * both OnPressed and _buttonEvent, either on down or on a release over the button, depending on
 * fireOnDown. Drags are forwarded to a parent ScrollRect, and starting a drag cancels the press.
 * Subclasses hook in through OnAwake, OnCached and the virtual press methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System;
using UnityEngine.Events;

public class CustomButtonUI : Poolable, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	#region Variables (Private)
	private ScrollRect _parentScrollRect = null;
	private bool _cached = false;
	/// <summary>
	/// Holds the id of the pointer that owns the press, or INVALID_TOUCH_ID when none; only that
	/// pointer's up and enter/exit events are acted on.
	/// </summary>
	protected int fingerID = GameConstants.INVALID_TOUCH_ID;
	private bool _isPressed = false;
	protected bool _isPointerOnButton = false;
	private bool _isInteractable = true;
	#endregion

	#region Properties (Private)
	private bool hasTouch				{ get { return (fingerID != GameConstants.INVALID_TOUCH_ID); } }
	#endregion

	#region Variables (Public)
	public Action<string> OnPressed = delegate (string name) { };
	public string buttonName = string.Empty;
	protected Vector3 _originalButtonPosition = Vector3.zero;
	private Vector3 _originalButtonScale = Vector3.one;
	public float pressedScaleFactor = 1;
	private Color _originalColor = Color.white;
	private Color _originalSymbolColor = Color.white;
	public float pressedDarkenFactor = 1f;
	public bool flipColorsOnPress = true;
	public RectTransform buttonHandle = null;
	public RectTransform buttonBackingHandle = null;
	public Transform scaleHandle = null;
	public Image buttonImageUI = null;
	public Graphic buttonSymbolUI = null;
	public Color disabledButtonColor = Color.red;
	public Color disabledSymbolColor = Color.white;
	private bool _useAlternateColor = false;
	public Color alternateButtonColor = Color.white;
	public Color alternateSymbolColor = Color.blue;
	public ButtonEvent _buttonEvent = new ButtonEvent();
	#endregion

	#region Properties (Public)
	public bool fireOnDown;
	public bool interactable
	{
		get { return (_isInteractable); }
		set
		{
			_isInteractable = value;
			// Disabling during a press forces a release first; since OnUp does not check
			// interactability, this can still send the press if the pointer is over the button and
			// fireOnDown is off.
			if (!_isInteractable)
			{
				if (hasTouch)
				{
					OnUp(true);
				}
			}
			SetInteractable(_isInteractable);
		}
	}

	private bool _isEnabled				{ get { return (_isInteractable); } }
	protected bool _isHeld				{ get { return (_isInteractable && _isPressed); } }
	public bool isHeld					{ get { return (_isHeld); } }

	public bool useAlternateColor
	{
		set
		{
			if (value != _useAlternateColor)
			{
				// The editor-set colours are captured before the first tint, so untinting restores them.
				Cache();
				_useAlternateColor = value;
				RefreshColoring();
			}
		}
	}

	private Color _buttonColor			{ get { Color result = _originalColor; if (_useAlternateColor) { result = alternateButtonColor; } return (result); } }
	private Color _symbolColor			{ get { Color result = _originalSymbolColor; if (_useAlternateColor) { result = alternateSymbolColor; } return (result); } }
	#endregion

	#region Functions (Unity)
	void Awake()
	{
		OnAwake();
	}
	#endregion

	#region Functions (Protected)
	protected virtual void OnAwake()
	{
		// Override this.
	}
	#endregion

	#region Functions (Unity)
	void Start()
	{
		_parentScrollRect = transform.GetComponentInParent<ScrollRect>();
	}
	#endregion

	#region Internal
	private void Cache()
	{
		if (!_cached)
		{
			// The flag is set before OnCached runs because OnCached calls SetPressed, which calls
			// Cache again; setting it first stops that from recursing.
			_cached = true;
			OnCached();
		}
	}

	protected virtual void OnCached()
	{
		// The unpressed position, scale and colours are captured once, so buttonHandle,
		// scaleHandle, buttonImageUI and buttonSymbolUI must all be assigned before any call
		// reaches here.
		_originalButtonPosition = buttonHandle.anchoredPosition;
		_originalButtonScale = scaleHandle.localScale;
		_originalColor = buttonImageUI.color;
		_originalSymbolColor = buttonSymbolUI.color;

		SetPressed(false);
	}

	protected virtual void OnDown(int pointerID)
	{
		// A second pointer going down while another already owns the press is ignored.
		if (this.fingerID == GameConstants.INVALID_TOUCH_ID)
		{
			this.fingerID = pointerID;

			_isPointerOnButton = true;
			SetPressed(true);

			if (fireOnDown)
			{
				SendPressEvent();
			}
		}
	}

	protected virtual void OnUp(int pointerID)
	{
		if (pointerID == this.fingerID)
		{
			this.fingerID = GameConstants.INVALID_TOUCH_ID;

			SetPressed(false);
			// A release counts as a press only when the pointer is still over the button; sliding
			// off and letting go cancels it.
			if (_isPointerOnButton && !fireOnDown)
			{
				SendPressEvent();
			}
		}
	}

	protected virtual void SendPressEvent()
	{
		string buttonName = GetButtonName();
		OnPressed(buttonName);
		_buttonEvent.Invoke(buttonName);
	}

	private void OnUp(bool force)
	{
		if (force)
		{
			OnUp(fingerID);
		}
	}

	protected virtual void OnEnter(bool didEnter, int pointerID, PointerEventData eventData = null)
	{
		if (pointerID == this.fingerID)
		{
			// Leaving with the owning pointer shows the button unpressed and re-entering shows it
			// pressed again, while fingerID stays held.
			_isPointerOnButton = didEnter;
			SetPressed(this._isPointerOnButton);
		}
	}

	protected virtual void SetPressed(bool isPressed)
	{
		Cache();

		_isPressed = isPressed;
		Vector3 newPosition = _originalButtonPosition;
		if (isPressed)
		{
			newPosition = buttonBackingHandle.anchoredPosition;
		}
		buttonHandle.anchoredPosition = newPosition;

		// With pressedScaleFactor 0.9, an original scale of (1,1,1) becomes (0.9,0.9,0.9) while
		// pressed.
		Vector3 newScale = _originalButtonScale;
		if (isPressed)
		{
			newScale *= pressedScaleFactor;
		}
		scaleHandle.localScale = newScale;

		RefreshColoring();
	}

	private void SetInteractable(bool isInteractable)
	{
		Cache();
		SetPressed(false);
	}
	#endregion

	#region Functions (Public)
	public virtual void RefreshColoring()
	{
		if (_isInteractable)
		{
			Color newButtonColor = _buttonColor;
			Color newSymbolColor = _symbolColor;

			if (_isPressed)
			{
				if (flipColorsOnPress)
				{
					// Flipping swaps the button and symbol colours, using the alternate pair when
					// useAlternateColor is on.
					newButtonColor = _symbolColor;
					newSymbolColor = _buttonColor;
				}

				if (pressedDarkenFactor < 1)
				{
					// Multiplying scales all four channels, so alpha is saved and restored: (1,
					// 0.5, 0, 0.8) at factor 0.5 becomes (0.5, 0.25, 0, 0.8).
					float buttonAlpha = newButtonColor.a;
					newButtonColor *= pressedDarkenFactor;
					newButtonColor.a = buttonAlpha;

					float symbolAlpha = newSymbolColor.a;
					newSymbolColor *= pressedDarkenFactor;
					newSymbolColor.a = symbolAlpha;
				}
			}

			buttonImageUI.color = newButtonColor;
			buttonSymbolUI.color = newSymbolColor;
		}
		else
		{
			buttonImageUI.color = disabledButtonColor;
			buttonSymbolUI.color = disabledSymbolColor;
		}
	}

	private TextMeshProUGUI GetText()
	{
		return (buttonSymbolUI as TextMeshProUGUI);
	}

	public void SetText(string text)
	{
		// buttonSymbolUI may be any Graphic: text is set only when it is a TextMeshProUGUI, and
		// sprites only when it is an Image.
		TextMeshProUGUI textMeshProUI = GetText();
		if (textMeshProUI)
		{
			textMeshProUI.text = text;
		}
	}

	public string GetTextString()
	{
		string text = string.Empty;
		TextMeshProUGUI textMeshProUI = GetText();
		if (textMeshProUI != null)
		{
			text = textMeshProUI.text;
		}
		return (text);
	}

	private Image GetImage()
	{
		return (buttonSymbolUI as Image);
	}

	public Sprite GetSprite()
	{
		Sprite result = null;
		Image imageUI = GetImage();
		if (imageUI != null)
		{
			result = imageUI.sprite;
		}
		return (result);
	}

	public void SetSprite(Sprite sprite)
	{
		Image imageUI = GetImage();
		if (imageUI != null)
		{
			imageUI.sprite = sprite;
		}
	}

	protected virtual string GetButtonName()
	{
		// Names are lowercased, so listeners compare against the lowercase form of buttonName.
		return (buttonName.ToLower());
	}
	#endregion

	#region Functions (Event Handlers)
	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		if (this._isEnabled)
		{
			OnEnter(true, eventData.pointerId, eventData);
		}
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if (this._isEnabled)
		{
			OnEnter(false, eventData.pointerId);
		}
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		if (this._isEnabled)
		{
			OnDown(eventData.pointerId);
		}
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		if (this._isEnabled)
		{
			OnUp(eventData.pointerId);
		}
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		if (_parentScrollRect != null)
		{
			_parentScrollRect.OnBeginDrag(eventData);

			if (_isEnabled)
			{
				// Starting a scroll visually releases the button and then drops fingerID without
				// calling OnUp, so the later pointer-up matches no owner and no press is sent.
				OnEnter(false, eventData.pointerId);
				fingerID = GameConstants.INVALID_TOUCH_ID;
			}
		}
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		if (_parentScrollRect != null)
		{
			_parentScrollRect.OnDrag(eventData);
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		if (_parentScrollRect != null)
		{
			_parentScrollRect.OnEndDrag(eventData);
		}
	}
	#endregion
}

/// <summary>
/// Serializable so the string event can be edited in the Unity inspector.
/// </summary>
[System.Serializable]
public class ButtonEvent : UnityEvent<string>
{
}

/*
 * Tracks up to MAX_FINGERS pointers that press on this object and reports them as events: pointer
 * down and drag both go through UpdateInput, which claims a free slot for a new pointer, raises
 * OnInputStateChanged on claim and release, and raises OnInput with the previous and current
 * positions on every down or move. ClearInputs releases all tracked pointers at once. Start must
 * have filled the slots before pointer events arrive.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WorldFingerCatcher : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	private const int MAX_FINGERS = 5;

	private class InputData
	{
		public int fingerID = 0;
		public Vector2 lastPosition = Vector2.zero;
		
		public bool isValid								{ get { return (GameConstants.INVALID_TOUCH_ID != fingerID); } }

		public void Reset()
		{
			fingerID = GameConstants.INVALID_TOUCH_ID;
		}
	}

	/// <summary>
	/// A slot is free when its fingerID equals INVALID_TOUCH_ID.
	/// </summary>
	private InputData[] _inputs = new InputData[MAX_FINGERS];

	public event InputHandler OnInput = delegate (int fingerID, Vector2 pos0, Vector2 pos1, bool isTouchDown) { };
	public event InputStateHandler OnInputStateChanged = delegate (int fingerID, bool isDown) { };

	public delegate void InputHandler(int fingerID, Vector2 pos0, Vector2 pos1, bool isTouchDown);
	public delegate void InputStateHandler(int fingerID, bool isDown);

	#region Functions (Unity)
	void Start()
	{
		for (int i = 0; i < MAX_FINGERS; i++)
		{
			_inputs[i] = new InputData();
			_inputs[i].Reset();
		}
	}
	#endregion

	private void UpdateInput(PointerEventData eventData, bool isDown)
	{
		int index = GetInput(eventData.pointerId);

		// A pointer counts as new only on a down or drag when no slot already holds its id.
		bool didJustDown = ((index == -1) && isDown);

		if (didJustDown)
		{
			for (int i = 0; i < MAX_FINGERS; i++)
			{
				if (!_inputs[i].isValid)
				{
					index = i;
					_inputs[i].fingerID = eventData.pointerId;
					_inputs[i].lastPosition = eventData.position;

					OnInputStateChanged.Invoke(_inputs[i].fingerID, true);
					break;
				}
			}
		}

		// If all slots are taken, index stays -1 and the pointer is ignored until a slot frees up.
		if (index != -1)
		{
			if (isDown)
			{
				// For a new pointer, lastPosition was just set to the current position, so its
				// first OnInput has equal positions and isTouchDown true.
				Vector2 lastPosition = _inputs[index].lastPosition;
				Vector2 newPosition = eventData.position;
				OnInput(_inputs[index].fingerID, lastPosition, newPosition, didJustDown);
				_inputs[index].lastPosition = eventData.position;
			}
			else
			{
				OnInputStateChanged(_inputs[index].fingerID, false);
				_inputs[index].Reset();
			}
		}
	}

	public void ClearInputs()
	{
		foreach (InputData inputData in _inputs)
		{
			if ((inputData != null) && (inputData.isValid))
			{
				OnInputStateChanged(inputData.fingerID, false);
				inputData.Reset();
			}
		}
	}

	#region Internal
	private int GetInput(int pointerID)
	{
		int result = -1;
		for (int i = 0; i < MAX_FINGERS; i++)
		{
			if ((_inputs[i] != null) && pointerID == _inputs[i].fingerID)
			{
				result = i;
				break;
			}
		}
		return (result);
	}
	#endregion

	#region Functions (Event Handlers)
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		UpdateInput(eventData, true);
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		UpdateInput(eventData, false);
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		UpdateInput(eventData, true);
	}
	#endregion
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the screen stack. Push and pop requests wait until Flush, which applies them in order,
/// hides the screens that left the stack and shows the ones pushed onto it. Every screen on the
/// stack stays shown, layered in stack order, so a covered screen keeps its state and runs on
/// beneath the one above it (the menu over a game or a lobby step). The perma screen stays shown
/// above the stack. Screens are found in the scene and known by their type.
/// </summary>
public class ScreenManager : MonoBehaviour
{
	public delegate void ScreenManagerHandler();

	/// <summary>
	/// Raised once from Start, after every screen woke and the starting screen is shown.
	/// </summary>
	public event ScreenManagerHandler OnManagerStarted = delegate { };

	/// <summary>
	/// Raised after each flush, once the new top screen is shown.
	/// </summary>
	public event ScreenManagerHandler OnFlush = delegate { };

	private enum OperationType
	{
		Push,
		PopAll,
		PopUntil
	}

	private struct Operation
	{
		public OperationType type;
		public Type screenType;
		public bool isInclusive;
	}

	#region Variables (Private)
	/// <summary>
	/// The highest sorting order a canvas takes, so a transition covers every other screen.
	/// </summary>
	private const int TRANSITION_LAYER = 32767;

	private static ScreenManager _instance = null;

	private Dictionary<Type, ScreenUI> _screens = new Dictionary<Type, ScreenUI>();
	/// <summary>
	/// Bottom first; the last screen is the top.
	/// </summary>
	private List<ScreenUI> _stack = new List<ScreenUI>();
	private List<Operation> _operations = new List<Operation>();

	private ScreenUI _startingScreen = null;
	private ScreenUI _permaScreen = null;
	#endregion

	#region Properties (Public)
	/// <summary>
	/// Lazily found in the scene on first access and cached after that, so screens can reach it
	/// from their own Awake.
	/// </summary>
	public static ScreenManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ScreenManager)) as ScreenManager;
			}
			return (_instance);
		}
	}
	#endregion

	#region Properties (Private)
	private ScreenUI top
	{
		get
		{
			ScreenUI retValue = null;
			if (_stack.Count > 0)
			{
				retValue = _stack[_stack.Count - 1];
			}
			return (retValue);
		}
	}
	#endregion

	#region Functions (Unity)
	/// <summary>
	/// Start runs after every Awake, so every screen has woken and registered the starting and
	/// perma screens by now.
	/// </summary>
	void Start()
	{
		FindScreens();

		List<ScreenUI> screens = new List<ScreenUI>(_screens.Values);
		for (int i = 0; i < screens.Count; i++)
		{
			screens[i].Show(false);
		}

		_stack.Clear();
		if (_startingScreen != null)
		{
			_stack.Add(_startingScreen);
			_startingScreen.SetLayer(0);
			_startingScreen.Show(true);
		}

		if (_permaScreen != null)
		{
			_permaScreen.SetLayer(_stack.Count);
			_permaScreen.Show(true);
		}

		OnManagerStarted();
	}
	#endregion

	#region Functions (Public)
	public void SetStartingScreen(ScreenUI screen)
	{
		_startingScreen = screen;
	}

	public void SetPermaScreen(ScreenUI screen)
	{
		_permaScreen = screen;
	}

	public void PushScreen<T>() where T : ScreenUI
	{
		_operations.Add(new Operation() { type = OperationType.Push, screenType = typeof(T) });
	}

	public void PopAllScreens()
	{
		_operations.Add(new Operation() { type = OperationType.PopAll });
	}

	/// <summary>
	/// Pops the screens above T; with inclusive, T itself too. Does nothing when T is not on the
	/// stack at the flush.
	/// </summary>
	public void PopUntil<T>(bool inclusive) where T : ScreenUI
	{
		_operations.Add(new Operation() { type = OperationType.PopUntil, screenType = typeof(T), isInclusive = inclusive });
	}

	/// <summary>
	/// Applies the waiting pushes and pops in the order they were asked for, hides the screens that
	/// left the stack and shows the pushed ones (a screen popped and pushed again is shown anew),
	/// then raises OnFlush.
	/// </summary>
	public void Flush()
	{
		ApplyOperations();
		OnFlush();
	}

	/// <summary>
	/// Flushes behind the transition screen T: T fades in above every screen, the waiting
	/// operations are applied and OnFlush is raised while it covers them, then it fades out and
	/// hides.
	/// </summary>
	public void Flush<T>() where T : TransitionUI_Fade
	{
		T transition = GetScreen<T>();
		StartCoroutine(ExecuteTransitionFlush(transition));
	}

	/// <summary>
	/// The type of the top screen, or null when the stack is empty.
	/// </summary>
	public Type Peek()
	{
		Type retValue = null;
		if (top != null)
		{
			retValue = top.GetScreenID();
		}
		return (retValue);
	}

	public bool Peek<T>() where T : ScreenUI
	{
		return (Peek() == typeof(T));
	}

	public bool StackContains<T>() where T : ScreenUI
	{
		return (IndexOf(typeof(T)) >= 0);
	}

	/// <summary>
	/// The scene's screen of type T, or null when there is none.
	/// </summary>
	public T GetScreen<T>() where T : ScreenUI
	{
		return (FindScreen(typeof(T)) as T);
	}
	#endregion

	#region Internal
	private void FindScreens()
	{
		ScreenUI[] screens = FindObjectsOfType<ScreenUI>();
		for (int i = 0; i < screens.Length; i++)
		{
			_screens[screens[i].GetScreenID()] = screens[i];
		}
	}

	private ScreenUI FindScreen(Type screenType)
	{
		ScreenUI retValue = null;
		_screens.TryGetValue(screenType, out retValue);
		return (retValue);
	}

	private int IndexOf(Type screenType)
	{
		int retValue = -1;
		for (int i = _stack.Count - 1; i >= 0; i--)
		{
			if (_stack[i].GetScreenID() == screenType)
			{
				retValue = i;
				break;
			}
		}
		return (retValue);
	}

	private void ApplyOperations()
	{
		List<ScreenUI> oldStack = new List<ScreenUI>(_stack);
		List<ScreenUI> popped = new List<ScreenUI>();
		List<ScreenUI> pushed = new List<ScreenUI>();

		// Taken out first, so a request made while the screens change waits for the next flush.
		List<Operation> operations = new List<Operation>(_operations);
		_operations.Clear();
		for (int i = 0; i < operations.Count; i++)
		{
			Operation operation = operations[i];
			switch (operation.type)
			{
				case OperationType.Push:
					ScreenUI screen = FindScreen(operation.screenType);
					if (screen != null)
					{
						// A screen lives once on the stack: pushing it again moves it to the top.
						_stack.Remove(screen);
						_stack.Add(screen);
						if (!oldStack.Contains(screen) || popped.Contains(screen))
						{
							pushed.Add(screen);
						}
					}
					break;

				case OperationType.PopAll:
					popped.AddRange(_stack);
					_stack.Clear();
					break;

				case OperationType.PopUntil:
					int index = IndexOf(operation.screenType);
					if (index >= 0)
					{
						if (!operation.isInclusive)
						{
							index++;
						}
						popped.AddRange(_stack.GetRange(index, _stack.Count - index));
						_stack.RemoveRange(index, _stack.Count - index);
					}
					break;
			}
		}

		for (int i = 0; i < _stack.Count; i++)
		{
			_stack[i].SetLayer(i);
		}
		if (_permaScreen != null)
		{
			_permaScreen.SetLayer(_stack.Count);
		}

		for (int i = oldStack.Count - 1; i >= 0; i--)
		{
			if (!_stack.Contains(oldStack[i]) || pushed.Contains(oldStack[i]))
			{
				oldStack[i].Show(false);
			}
		}
		for (int i = 0; i < _stack.Count; i++)
		{
			if (pushed.Contains(_stack[i]))
			{
				_stack[i].Show(true);
			}
		}
	}

	private IEnumerator ExecuteTransitionFlush(TransitionUI_Fade transition)
	{
		transition.SetLayer(TRANSITION_LAYER);
		transition.Show(true);
		yield return StartCoroutine(transition.ExecuteFade(true));

		Flush();

		yield return StartCoroutine(transition.ExecuteFade(false));
		transition.Show(false);
	}
	#endregion
}

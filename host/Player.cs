using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The engine's input and display, as a player meets them: runs frames, shows what is on the
/// screens as text, and clicks, types, holds keys and drags as a mouse and keyboard do. The host's
/// commands and the tests use it alike. It knows the scene only as objects and components.
/// </summary>
public class Player
{
	public const float FrameTime = 1f / 60f;

	readonly bool _realTime;
	readonly Stopwatch _clock = Stopwatch.StartNew();
	double _nextFrame;
	int _exceptionsSeen;
	List<CustomButtonUI> _buttons = new List<CustomButtonUI>();
	List<TMP_InputField> _fields = new List<TMP_InputField>();

	/// <summary>In real time each frame waits for its moment (60 or the game's target rate a
	/// second); otherwise frames run at once, each giving pending web requests a moment.</summary>
	public Player(bool realTime = false)
	{
		_realTime = realTime;
	}

	#region Frames
	/// <summary>Runs one frame.</summary>
	public void Step()
	{
		float frameTime = FrameTime;
		if (_realTime && Application.targetFrameRate > 0)
		{
			frameTime = 1f / Application.targetFrameRate;
		}
		PlayerLoop.Step(frameTime);
		if (_realTime)
		{
			_nextFrame = Math.Max(_nextFrame + frameTime, _clock.Elapsed.TotalSeconds - 0.25);
			double wait = _nextFrame - _clock.Elapsed.TotalSeconds;
			if (wait > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}
		else
		{
			// Stepping fast, a frame waits for the web requests in flight, as their answer would
			// have come within the frames of real time.
			while (UnityEngine.Networking.UnityWebRequest.pendingCount > 0)
			{
				Thread.Sleep(1);
			}
		}
	}

	/// <summary>Lets the game run for a while.</summary>
	public void Wait(float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
		if (_realTime && Application.targetFrameRate > 0)
		{
			frames = Mathf.Max(1, Mathf.RoundToInt(seconds * Application.targetFrameRate));
		}
		for (int i = 0; i < frames; i++)
		{
			Step();
		}
	}

	/// <summary>The game's exceptions caught since the last call.</summary>
	public List<Exception> TakeExceptions()
	{
		List<Exception> all = PlayerLoop.Exceptions.ToList();
		List<Exception> fresh = all.Skip(_exceptionsSeen).ToList();
		_exceptionsSeen = all.Count;
		return fresh;
	}
	#endregion

	#region Input
	/// <summary>Clicks a visible button, by its number in Show or its name (or label): the pointer
	/// enters, goes down, is held a moment and goes up, as a mouse click does.</summary>
	public void Press(string numberOrName)
	{
		Show();
		CustomButtonUI button = Find(_buttons, numberOrName, b => b.buttonName, b => Clean(b.GetTextString()), "button");
		Vector2 position = button.transform.position;
		PointerEventData data = new PointerEventData(-1, position);
		Input.mousePosition = position;
		Input.SetMouseButton(0, true);
		Send(() => ((IPointerEnterHandler)button).OnPointerEnter(data));
		Send(() => ((IPointerDownHandler)button).OnPointerDown(data));
		Wait(0.1f);
		Send(() => ((IPointerUpHandler)button).OnPointerUp(data));
		Send(() => ((IPointerExitHandler)button).OnPointerExit(data));
		Input.SetMouseButton(0, false);
		Wait(0.2f);
	}

	/// <summary>Types into a visible input field, by its number in Show or its name: it takes the
	/// focus and its text becomes the given text.</summary>
	public void Type(string numberOrName, string text)
	{
		Show();
		TMP_InputField field = Find(_fields, numberOrName, f => f.gameObject.name, f => f.gameObject.name, "input field");
		Send(() =>
		{
			field.Select();
			field.text = text;
		});
		Wait(0.1f);
	}

	/// <summary>Holds a key (or keys together, e.g. LeftShift and Tab) for a moment.</summary>
	public void Key(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			Input.SetKey(key, true);
		}
		Wait(0.1f);
		foreach (KeyCode key in keys)
		{
			Input.SetKey(key, false);
		}
		Wait(0.1f);
	}

	/// <summary>Drags a finger across the visible sketch pad through the points, each 0..1 across
	/// (left to right) and down (top to bottom); the pointer moves in small steps over frames.</summary>
	public void Drag(params Vector2[] points)
	{
		if (points.Length == 0)
		{
			return;
		}
		Show();
		WorldFingerCatcher pad = Object.FindObjectsOfType<WorldFingerCatcher>().FirstOrDefault(IsShown);
		if (pad == null)
		{
			throw new InvalidOperationException("no sketch pad on screen");
		}
		Vector2 size = Scene.PadMax - Scene.PadMin;
		Vector2 ToScreen(Vector2 p) => new Vector2(Scene.PadMin.x + p.x * size.x, Scene.PadMax.y - p.y * size.y);

		Vector2 at = ToScreen(points[0]);
		Input.mousePosition = at;
		Input.SetMouseButton(0, true);
		Send(() => ((IPointerDownHandler)pad).OnPointerDown(new PointerEventData(-1, at)));
		Step();
		for (int i = 1; i < points.Length; i++)
		{
			Vector2 from = at, to = ToScreen(points[i]);
			int steps = Mathf.Max(1, Mathf.CeilToInt((to - from).magnitude / (size.x / 64f)));
			for (int s = 1; s <= steps; s++)
			{
				at = Vector2.Lerp(from, to, s / (float)steps);
				Input.mousePosition = at;
				Vector2 point = at;
				Send(() => ((IDragHandler)pad).OnDrag(new PointerEventData(-1, point)));
				if (s % 4 == 0)
				{
					Step();
				}
			}
		}
		Send(() => ((IPointerUpHandler)pad).OnPointerUp(new PointerEventData(-1, at)));
		Input.SetMouseButton(0, false);
		Wait(0.6f);
	}

	/// <summary>Delivers an input event; the game's exceptions are caught and kept, as the
	/// engine's event system does.</summary>
	static void Send(Action deliver)
	{
		try
		{
			deliver();
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
			PlayerLoop.Exceptions.Add(e);
		}
	}

	T Find<T>(List<T> items, string numberOrName, Func<T, string> name, Func<T, string> label, string what) where T : Component
	{
		T found = null;
		if (int.TryParse(numberOrName, out int number))
		{
			found = number >= 1 && number <= items.Count ? items[number - 1] : null;
		}
		else
		{
			found = items.FirstOrDefault(i => string.Equals(name(i), numberOrName, StringComparison.OrdinalIgnoreCase))
				?? items.FirstOrDefault(i => string.Equals(label(i), numberOrName, StringComparison.OrdinalIgnoreCase));
		}
		if (found == null)
		{
			throw new InvalidOperationException($"no {what} '{numberOrName}' on screen");
		}
		return found;
	}
	#endregion

	#region Display
	/// <summary>What the player sees: each screen shown (bottom first), its visible texts, its
	/// buttons [numbered] and input fields &lt;numbered&gt;, and a picture of a visible image.</summary>
	public string Show()
	{
		_buttons.Clear();
		_fields.Clear();
		StringBuilder text = new StringBuilder();
		foreach (ScreenBase screen in Object.FindObjectsOfType<ScreenBase>().Where(IsShown).OrderBy(s => s.screenCanvas.sortingOrder))
		{
			text.AppendLine("== " + screen.GetType().Name.Replace("ScreenUI_", "") + " ==");
			Walk(screen.transform, null, text);
		}
		return text.ToString();
	}

	static bool IsShown(Component component)
	{
		ScreenBase screen = component.GetComponentInParent<ScreenBase>();
		return component.gameObject.activeInHierarchy && screen != null && screen.screenCanvas != null && screen.screenCanvas.enabled;
	}

	/// <summary>Top-level items go on lines of their own; a pooled widget's items share a line.</summary>
	void Walk(Transform t, List<string> line, StringBuilder text)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		void Emit(string item)
		{
			if (line != null)
			{
				line.Add(item.Replace("\n", " / "));
			}
			else
			{
				text.AppendLine("  " + item.Replace("\n", "\n  "));
			}
		}

		CustomButtonUI button = t.GetComponent<CustomButtonUI>();
		if (button != null && button.enabled)
		{
			_buttons.Add(button);
			List<string> parts = new List<string>();
			string label = Clean(button.GetTextString());
			if (label.Length == 0 && button.buttonName.Length > 0)
			{
				parts.Add(button.buttonName);
			}
			for (int i = 0; i < t.childCount; i++)
			{
				Walk(t.GetChild(i), parts, text);
			}
			Emit($"[{_buttons.Count}] " + string.Join(" | ", parts) + (button.interactable ? "" : " (disabled)"));
			return;
		}
		TMP_InputField field = t.GetComponent<TMP_InputField>();
		if (field != null && field.enabled)
		{
			_fields.Add(field);
			Emit($"<{_fields.Count}> {field.text}" + (field.isFocused ? "_" : ""));
			return;
		}
		TextMeshProUGUI label2 = t.GetComponent<TextMeshProUGUI>();
		if (label2 != null && label2.enabled && Clean(label2.text).Length > 0)
		{
			Emit(Clean(label2.text));
		}
		RawImage image = t.GetComponent<RawImage>();
		if (image != null && image.enabled && image.texture is Texture2D texture && line == null)
		{
			Emit(Picture(texture));
		}
		if (line == null && t.GetComponent<Poolable>() != null)
		{
			List<string> parts = new List<string>();
			for (int i = 0; i < t.childCount; i++)
			{
				Walk(t.GetChild(i), parts, text);
			}
			if (parts.Count > 0)
			{
				Emit(string.Join(" | ", parts));
			}
			return;
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Walk(t.GetChild(i), line, text);
		}
	}

	/// <summary>Rich-text tags left out, as the text reads on screen.</summary>
	static string Clean(string text)
	{
		return Regex.Replace(text ?? string.Empty, "<[^<>]*>", string.Empty).Trim();
	}

	/// <summary>A texture as 32 columns of characters, '#' where a block holds a dark pixel (a
	/// character is twice as tall as wide).</summary>
	static string Picture(Texture2D texture)
	{
		int columns = Math.Min(32, texture.width);
		int cell = Math.Max(1, texture.width / columns);
		StringBuilder picture = new StringBuilder("+" + new string('-', columns) + "+\n");
		for (int top = texture.height - 1; top >= 0; top -= cell * 2)
		{
			picture.Append('|');
			for (int column = 0; column < columns; column++)
			{
				bool dark = false;
				for (int y = top; y > top - cell * 2 && y >= 0 && !dark; y--)
				{
					for (int x = column * cell; x < (column + 1) * cell && !dark; x++)
					{
						Color pixel = texture.GetPixel(x, y);
						dark = (pixel.r + pixel.g + pixel.b) / 3f < 0.5f;
					}
				}
				picture.Append(dark ? '#' : ' ');
			}
			picture.Append("|\n");
		}
		return picture.Append("+" + new string('-', columns) + "+").ToString();
	}
	#endregion
}

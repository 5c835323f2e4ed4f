using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The scene, as the Unity scene file would hold it, built in code: the managers, every screen with
/// its widgets, the prefab templates of the pooled widgets (kept outside the screens) and the data
/// assets. Everything is built under inactive roots, every field set, then the scene root is
/// activated, as a scene load does. No game logic lives here.
///
/// References are filled generically from the fields the scripts declare: a null component or
/// GameObject field gets a manager of that type, or the nearest ancestor's component of that type
/// (a screen also takes a widget laid out beneath it), else a new child carrying it (a transform
/// field gets a child of its own as handle; a button is named after its field); a field named
/// *Prefab* gets a template of its type; ScriptableObject fields get the loaded data assets; null
/// texts, lists and serializable classes get empty ones, as Unity's serialization gives. What a
/// designer set by hand (buttons named for OnButtonPressed, display elements with their valid
/// teams or rounds, format strings, values, listeners) is in the tables below.
/// </summary>
public static class Scene
{
	/// <summary>Lower-left and upper-right corners of every sketch pad, in screen units.</summary>
	public static readonly Vector2 PadMin = new Vector2(100, 100), PadMax = new Vector2(740, 740);

	public static GameObject Root { get; private set; }
	public static GameObject Prefabs { get; private set; }

	static readonly Assembly GameAssembly = typeof(FlowController).Assembly;

	/// <summary>The managers, in the order they sit in the scene (and wake).</summary>
	static readonly Type[] Managers =
	{
		typeof(LocalDataManager), typeof(SixtyFrames), typeof(CameraManager), typeof(PhotonManager),
		typeof(FlowController), typeof(ScreenManager), typeof(PoolManager), typeof(VerbotenFlow),
		typeof(CategoriesFlow), typeof(DiceFlow), typeof(SketchFlow), typeof(WorldManager),
	};

	/// <summary>Display elements: screen, the teams or rounds it shows for, what lies beneath
	/// (widget types as +Type, or ^Type on the element itself, buttons by name).</summary>
	static readonly (Type screen, string valid, string content)[] Elements =
	{
		(typeof(ScreenUI_TabooGame), "Cluer Buzzer BuzzerLocal Shared", "+MainCardUi"),
		(typeof(ScreenUI_TabooGame), "Cluer Shared", "correct|skip|next|flag|warning"),
		(typeof(ScreenUI_TabooGame), "Buzzer BuzzerLocal Shared", "^BuzzerUi|buzzed"),
		(typeof(ScreenUI_TabooGame), "Spectator", "+SpectatorCardUi"),
		(typeof(ScreenUI_CategoryGame), "Game", "+CategoryGameUi"),
		(typeof(ScreenUI_CategoryGame), "Results", "+CategoryResultsUi"),
		(typeof(BralaRia.ScreenUI_SketchGame), "Drawer", "#Draw the word|+SketchDrawUi|correct|skip|next|flag|warning"),
		(typeof(BralaRia.ScreenUI_SketchGame), "Spectator", "#Guess the word|+SketchSpectateUi"),
	};

	/// <summary>What is laid out under a component's field (a path): buttons by name, #labels and
	/// +widgets. Buttons held by a field are named after it (see Strip).</summary>
	static readonly (string owner, string parent, string content)[] Layout =
	{
		("ScreenUI_Lobby", "_splashEnableHandle", "offline|online"),
		("ScreenUI_Lobby", "_regionEnableHandle", "#Pick a region|next|back"),
		("ScreenUI_Lobby", "_lobbyEnableHandle", "#Parties|+PartyListUi|next|back"),
		("ScreenUI_Lobby", "_roomEnableHandle", "#Name your party|back"),
		("ScreenUI_Lobby", "_playerEnableHandle", "#Your name, icon and colour|back"),
		("ScreenUI_Lobby", "_partyEnableHandle", "#Joining the party..."),
		("PartyListUi", "_emptyEnableHandle", "#No parties yet"),
		("ScreenUI_Perma", "_pendingTimeoutEnableHandle", "#This is taking a while.|disconnect"),
		("ScreenUI_Perma", "_messageEnableHandle", "dismiss"),
		("ScreenUI_Menu", "", "#Menu"),
		("ScreenUI_Menu", "_changeGameEnableHandle", "game"),
		("ScreenUI_Menu", "_changeLeaderEnableHandle", "leader"),
		("ScreenUI_Menu", "_leavePartyEnableHandle", "leave"),
		("ScreenUI_Menu", "_quitGameEnableHandle", "quit"),
		("ScreenUI_GameSelect", "", "#Pick a game"),
		("ScreenUI_PrepMenu", "", "back|menu|toolmenu"),
		("ScreenUI_PrepMenu", "_offlineEnableHandle", "#Offline: everyone plays on this device"),
		("ScreenUI_SelectDriver", "", "#Who leads the party?"),
		("ScreenUI_TeamSelect", "", "#Pick your team"),
		("ScreenUI_TeamSelect", "_backEnableHandle", "back"),
		("ScreenUI_Countdown", "_readyFader.fadeGroup", "#Ready?"),
		("ScreenUI_Countdown", "_goFader.fadeGroup", "#Go!"),
		("ScreenUI_Wrapup", "_fader.fadeGroup", "#Time's up!"),
		("ScreenUI_Results", "", "#Results"),
		("ScreenUI_Results", "_continueEnableHandle", "next"),
		("ScreenUI_CategoryGame", "_forceSkipEnableHandle", "skip"),
		("ScreenUI_CategoryGame", "_flagEnableHandle", "flag|warning"),
		("ScreenUI_DiceGame", "_rollEnableHandle", "roll"),
		("ScreenUI_DiceGame", "_liarBubbleEnableHandle", "#Liar!"),
		("ScreenUI_DiceGame", "_pendingBubbleEnableHandle", "#thinking..."),
		("DiceResultsUi", "_resultsContinueEnableHandle", "continue"),
		("SpectatorCardUi", "_cluersEnableHandle", "#Cluers"),
		("SpectatorCardUi", "_buzzersEnableHandle", "#Buzzers"),
		("SketchSpectateUi", "_cluersEnableHandle", "#Drawing"),
		("DiceWagerUi", "_previousEnableHandle", "#Last wager"),
		("PlayerIconUi", "_crownEnableHandles", "#(winner)"),
		("OptionButtonUi", "_selectHandle", "#(selected)"),
		("DiceUi", "_mysteryEnableHandle", "#?"),
		("DiceUi", "_dotEnableHandles", "#1|#2|#3|#4|#5|#6"),
		("BuzzerUi", "_buzzEffectEnableHandle", "#BUZZ!"),
		("PlayerOptionUi", "_iconListUi", "#Icon:"),
		("PlayerOptionUi", "_colorListUi", "#Colour:"),
	};

	/// <summary>Field settings: "Type.field>path" lays the field's new child out under path;
	/// "Type.field#N" gives an array N elements; "Type.field:name" names the button it holds;
	/// "Type.path=value" sets a value (texts read as format strings at Awake, serialized values).
	/// Fields marked "Type.field?" are optional (null-checked) and stay empty; "Type.field~" marks a
	/// button (or the buttons of a prefab) showing an image rather than a text.</summary>
	static readonly string[] Fields =
	{
		"ScreenBase.enableHandle?", "IconListUi._buttonPrefab~", "GameButtonUi._buttonUi~", "CurveInterper.guishSpring?", "CameraManager.fxWindlines?", "AnimateFade.scaleHandle?",
		"ScreenUI_Lobby._versionTextUi>_splashEnableHandle", "ScreenUI_Lobby._regionListUi>_regionEnableHandle",
		"ScreenUI_Lobby._lobbyRegionTextUi>_lobbyEnableHandle", "ScreenUI_Lobby._playerOptionUi>_playerEnableHandle",
		"ScreenUI_Lobby._roomNameEntryUi>_roomEnableHandle", "TextEntryUi._buttonUi:next",
		"ScreenUI_Perma._pendingTextUi>_pendingEnableHandle", "ScreenUI_Perma._pendingTimeoutEnableHandle>_pendingEnableHandle",
		"ScreenUI_Perma._messageHeaderTextUi>_messageEnableHandle", "ScreenUI_Perma._messageTextUi>_messageEnableHandle",
		"ScreenUI_Perma._pendingEnableHandle.active=false", "ScreenUI_Perma._messageEnableHandle.active=false",
		"ScreenUI_Perma._popupTextUi>_popupEnableHandle", "ScreenUI_Perma._popupTextUi.text=Sound is {0}: the menu changes it",
		"ScreenUI_TeamSelect._playButtonUi>_playEnableHandle", "ScreenUI_TeamSelect._playButtonUi:next", "ScreenUI_PrepMenu._playButtonUi:next",
		"ScreenUI_Waiting._quips=Stretch your legs.|Time for a snack.|Warm up those vocal cords.|Get comfy.|Hydrate!",
		"ScreenUI_Countdown._letterTextUi>_letterFader.fadeGroup",
		"ScreenUI_TabooGame._skipTextUi>_skipEnableHandle", "ScreenUI_TabooGame._flagTextUi>_flagEnableHandle",
		"BralaRia.ScreenUI_SketchGame._skipTextUi>_skipEnableHandle", "BralaRia.ScreenUI_SketchGame._flagTextUi>_flagEnableHandle",
		"ScreenUI_CategoryGame._flagTextUi>_flagOverlayEnableHandle",
		"ScreenUI_DiceGame._statTextUi.text=Round {0}: {1} {2} left",
		"DiceResultsUi._forceSkipButtonUi>_forceSkipEnableHandle", "DiceResultsUi._forceSkipButtonUi.buttonSymbolUI.text=Continue for them",
		"DiceWagerUi._previousPlayerIconUi>_previousEnableHandle", "DiceWagerUi._previousWagerUi>_previousEnableHandle",
		"DiceWagerUi._accuseButtonUi>_previousEnableHandle", "PlayerIconUi._otherTextUis0>_otherEnableHandle", "PlayerIconUi._otherTextUis1>_otherEnableHandle",
		"DiceWagerUi._dieUi._useDice=true", "UpDownUi._upButtonUi.buttonSymbolUI.text=+", "UpDownUi._downButtonUi.buttonSymbolUI.text=-",
		"CardUi._wordTextUi>_frontEnableHandle", "CardUi._clueTextUis>_frontEnableHandle", "CardUi._clueTextUis#5",
		"MainCardUi._cardCountTextUi.text=Card {0}", "CurveInterper.curveAscend.duration=0.25", "CurveInterper.curveDescend.duration=0.25",
		"SpectatorCardUi._correctStack._isFaceup=true", "SpectatorCardUi._skipStack._isFaceup=true", "SpectatorCardUi._buzzedStack._isFaceup=true",
		"SpectatorCardUi._cluerParentHandle>_cluersEnableHandle", "SpectatorCardUi._buzzerParentHandle>_buzzersEnableHandle",
		"SketchSpectateUi._cluerParentHandle>_cluersEnableHandle", "SketchSpectateUi._historyTextUi.text={0}\n{1}",
		"SketchDrawUi._headerTextUi.text=Word {0}: {1}", "SketchDrawUi._drawButtonUi:ink",
		"SketchDrawUi._sketchImageUi._isInteractable=true", "BuzzerUi._buttonUi:buzz", "BuzzerUi._buttonUi>_element._enableHandle", "PlayerOptionUi._colorListUi._isIcon=false",
		$"SketchImageUi._sketchLL.position={PadMin.x},{PadMin.y}", $"SketchImageUi._sketchUR.position={PadMax.x},{PadMax.y}",
		"CategoryButtonUi._disabledFormatString=<s>{0}</s>",
		"Faraway.DiceUi._dotEnableHandles>_defaultEnableHandle", "Faraway.DiceUi._dotEnableHandles#6",
		"Faraway.DiceUi._one=0", "Faraway.DiceUi._two=1", "Faraway.DiceUi._three=2", "Faraway.DiceUi._four=3",
		"Faraway.DiceUi._five=4", "Faraway.DiceUi._six=5", "Faraway.DiceUi._matchImageUi>_matchEnableHandle",
	};

	/// <summary>Persistent listeners: a button's press (or an event at the path) calls a method of
	/// the component with a fixed argument (none when the method takes none).</summary>
	static readonly (string owner, string path, string method, int argument)[] Wires =
	{
		("UpDownUi", "_upButtonUi", "Press", 1), ("UpDownUi", "_downButtonUi", "Press", -1),
		("CategoryUi", "_inputTextUi.onSelect", "OnSelected", 0),
	};

	/// <summary>Labels of buttons whose name alone reads poorly; others show their name.</summary>
	static readonly Dictionary<string, string> Labels = new Dictionary<string, string>
	{
		["game"] = "Change game", ["leader"] = "Pass leadership", ["leave"] = "Leave party", ["quit"] = "Quit game",
		["dismiss"] = "OK", ["toolmenu"] = "Tool menu", ["flag"] = "Flag card", ["warning"] = "Report error",
		["buzz"] = "BUZZ", ["ink"] = "Draw",
	};

	/// <summary>Concrete types for abstract field types.</summary>
	static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
	{
		[typeof(Graphic)] = typeof(Image), [typeof(AnimateFade)] = typeof(AnimateFadeUI), [typeof(BaseInterper)] = typeof(CurveInterper),
	};

	static Dictionary<Type, Component> _managers;
	static Dictionary<Type, ScriptableObject> _assets;
	static Dictionary<string, Component> _templates;
	static string _template;
	static HashSet<Component> _processed;
	static Dictionary<string, string> _under, _names, _counts, _optional, _images;
	static HashSet<Component> _laidOut;
	static List<(string type, string path, string value)> _values;

	/// <summary>Resets the engine and builds and activates the whole scene.</summary>
	public static void Build()
	{
		PlayerLoop.Reset();
		ReadFields();
		_managers = new Dictionary<Type, Component>();
		_templates = new Dictionary<string, Component>();
		_processed = new HashSet<Component>();
		_laidOut = new HashSet<Component>();
		LoadAssets();

		Prefabs = new GameObject("Prefabs");
		Prefabs.SetActive(false);
		Root = new GameObject("Scene");
		Root.SetActive(false);

		foreach (Type type in Managers)
		{
			_managers[type] = NewObject(type.Name, Root.transform).AddComponent(type);
		}
		foreach (Component manager in _managers.Values.ToList())
		{
			Process(manager);
		}

		Transform screens = NewObject("Screens", Root.transform).transform;
		IEnumerable<Type> screenTypes = GameAssembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(ScreenUI)) && !t.IsAbstract)
			.OrderBy(t => t == typeof(ScreenUI_Perma) ? 1 : 0).ThenBy(t => t.Name);
		foreach (Type type in screenTypes)
		{
			GameObject screen = NewObject(type.Name.Replace("ScreenUI_", ""), screens);
			screen.AddComponent<Canvas>();
			Process(screen.AddComponent(type));
		}

		Root.SetActive(true);
	}

	#region Data assets
	/// <summary>Data/X.json fills a new instance of the ScriptableObject type named X; icons are
	/// blank placeholder sprites.</summary>
	static void LoadAssets()
	{
		_assets = new Dictionary<Type, ScriptableObject>();
		string folder = Path.Combine(AppContext.BaseDirectory, "Data");
		foreach (string file in Directory.GetFiles(folder, "*.json"))
		{
			string name = Path.GetFileNameWithoutExtension(file);
			Type type = GameAssembly.GetTypes().FirstOrDefault(t => t.Name == name && t.IsSubclassOf(typeof(ScriptableObject)));
			if (type == null)
			{
				continue;
			}
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			string json = File.ReadAllText(file);
			JsonUtility.FromJsonOverwrite(json, asset);
			FillSprites(asset, System.Text.Json.Nodes.JsonNode.Parse(json));
			_assets[type] = asset;
		}
	}

	/// <summary>Sprites are references JsonUtility leaves out: each becomes a blank sprite, and a
	/// sprite list gets as many as its JSON lists.</summary>
	static void FillSprites(object data, System.Text.Json.Nodes.JsonNode node)
	{
		foreach (FieldInfo field in AllFields(data.GetType()))
		{
			object value = field.GetValue(data);
			System.Text.Json.Nodes.JsonNode json = (node as System.Text.Json.Nodes.JsonObject)?[field.Name];
			if (field.FieldType == typeof(Sprite) && (value as Sprite) == null)
			{
				field.SetValue(data, new Sprite());
			}
			else if (field.FieldType == typeof(Sprite[]))
			{
				int count = json is System.Text.Json.Nodes.JsonArray array ? array.Count : ((Sprite[])value)?.Length ?? 0;
				field.SetValue(data, Enumerable.Range(0, count).Select(i => new Sprite()).ToArray());
			}
			else if (value is IList list && !(value is string) && !(value is Array && field.FieldType.GetElementType().IsPrimitive))
			{
				for (int i = 0; i < list.Count; i++)
				{
					object item = list[i];
					if (item != null && item.GetType().IsClass && !(item is string) && !(item is Object))
					{
						FillSprites(item, (json as System.Text.Json.Nodes.JsonArray)?.ElementAtOrDefault(i));
					}
				}
			}
		}
	}
	#endregion

	#region Filling
	static void ReadFields()
	{
		_under = new Dictionary<string, string>();
		_names = new Dictionary<string, string>();
		_counts = new Dictionary<string, string>();
		_optional = new Dictionary<string, string>();
		_images = new Dictionary<string, string>();
		_values = new List<(string, string, string)>();
		foreach (string line in Fields)
		{
			int eq = line.IndexOf('=');
			string head = eq < 0 ? line : line.Substring(0, eq);
			int cut = head.IndexOfAny(new[] { '>', ':', '#', '?', '~' });
			if (eq >= 0)
			{
				int dot = KeyDot(head);
				_values.Add((head.Substring(0, dot), head.Substring(dot + 1), line.Substring(eq + 1)));
			}
			else if (head[cut] == '?' || head[cut] == '~')
			{
				(head[cut] == '?' ? _optional : _images)[head.Substring(0, cut)] = "";
			}
			else
			{
				Dictionary<string, string> map = head[cut] == '>' ? _under : head[cut] == ':' ? _names : _counts;
				map[head.Substring(0, cut)] = head.Substring(cut + 1);
			}
		}
	}

	/// <summary>The dot between the type and the path ("Faraway.DiceUi._one" splits after DiceUi).</summary>
	static int KeyDot(string key)
	{
		int dot = key.IndexOf("._", StringComparison.Ordinal);
		return dot >= 0 ? dot : key.IndexOf('.');
	}

	/// <summary>Keys a field by each of its owner's type names (full and short) up the hierarchy.</summary>
	static string Key(Dictionary<string, string> map, Component owner, FieldInfo field)
	{
		for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (string name in new[] { t.FullName, t.Name })
			{
				if (map.TryGetValue(name + "." + field.Name, out string value))
				{
					return value;
				}
			}
		}
		return null;
	}

	static bool IsType(Component owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			if (t.Name == name || t.FullName == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Lays out a component, fills its fields and applies its layout and values, once.</summary>
	static void Process(Component component)
	{
		if (component == null || component.GetType().Assembly != GameAssembly || !_processed.Add(component))
		{
			return;
		}

		foreach (var element in Elements.Where(e => e.screen == component.GetType()))
		{
			AddElement(component, element.valid, element.content);
		}
		foreach (FieldInfo field in SerializedFields(component.GetType()))
		{
			FillField(component, field);
		}
		foreach (var entry in Layout.Where(l => IsType(component, l.owner)))
		{
			object parent = entry.parent.Length == 0 ? component : Resolve(component, entry.parent);
			string[] items = entry.content.Split('|');
			if (parent is Array array && array.Length == items.Length)
			{
				// One item under each element of an array.
				for (int i = 0; i < items.Length; i++)
				{
					AddContent(AsTransform(array.GetValue(i)), items[i]);
				}
			}
			else
			{
				AddContent(AsTransform(parent), entry.content);
			}
		}
		foreach (var value in _values.Where(v => IsType(component, v.type)))
		{
			SetPath(component, value.path, value.value);
		}
		foreach (var wire in Wires.Where(w => IsType(component, w.owner)))
		{
			object source = Resolve(component, wire.path);
			UnityEngine.Events.UnityEvent<string> onEvent = source is CustomButtonUI button ? button._buttonEvent : (UnityEngine.Events.UnityEvent<string>)source;
			onEvent.AddPersistentListener(component, wire.method, wire.argument);
		}
	}

	/// <summary>A display element with its valid teams or rounds, and its widgets and buttons
	/// beneath its enable handle.</summary>
	static void AddElement(Component screen, string valid, string content)
	{
		FieldInfo array = SerializedFields(screen.GetType()).First(f => f.FieldType.IsArray && f.Name.IndexOf("displayElement", StringComparison.OrdinalIgnoreCase) >= 0);
		Type type = array.FieldType.GetElementType();
		Component element = NewObject("Element " + valid, screen.transform).AddComponent(type);
		_laidOut.Add(element);
		FieldInfo validField = SerializedFields(type).First(f => f.FieldType.IsArray && f.FieldType.GetElementType().IsEnum);
		Type enumType = validField.FieldType.GetElementType();
		string[] names = valid.Split(' ');
		Array values = Array.CreateInstance(enumType, names.Length);
		for (int i = 0; i < names.Length; i++)
		{
			values.SetValue(Enum.Parse(enumType, names[i]), i);
		}
		validField.SetValue(element, values);
		AddContent(AsTransform(Resolve(element, "_enableHandle")), content);
		Process(element);
	}

	/// <summary>Buttons by name, #labels and +widgets, separated by '|'.</summary>
	static void AddContent(Transform parent, string content)
	{
		foreach (string item in content.Split('|'))
		{
			if (item.StartsWith("#"))
			{
				// A label heads what is under its parent.
				GameObject label = NewObject("label", parent);
				label.AddComponent<TextMeshProUGUI>().text = item.Substring(1);
				label.transform.SetAsFirstSibling();
			}
			else if (item.StartsWith("+") || item.StartsWith("^"))
			{
				// A ^widget sits on the display element itself, seen by every team.
				Type type = GameAssembly.GetTypes().First(t => t.Name == item.Substring(1));
				Component widget = (item[0] == '^' ? parent.parent.gameObject : NewObject(type.Name, parent)).AddComponent(type);
				_laidOut.Add(widget);
				Process(widget);
			}
			else
			{
				NewButton(item, parent);
			}
		}
	}

	static void FillField(Component owner, FieldInfo field)
	{
		if (Key(_optional, owner, field) != null)
		{
			return;
		}
		Type type = field.FieldType;
		object value = field.GetValue(owner);
		if (typeof(Object).IsAssignableFrom(type))
		{
			if ((value as Object) == null)
			{
				field.SetValue(owner, Make(owner, field, type, Key(_names, owner, field) ?? Strip(field.Name)));
			}
		}
		else if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
		{
			if (value == null || ((Array)value).Length == 0)
			{
				field.SetValue(owner, MakeArray(owner, field, type.GetElementType()));
			}
		}
		else if (value == null)
		{
			if (type == typeof(string))
			{
				field.SetValue(owner, string.Empty);
			}
			else if (type.IsArray)
			{
				field.SetValue(owner, Array.CreateInstance(type.GetElementType(), 0));
			}
			else if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
			{
				field.SetValue(owner, Activator.CreateInstance(type));
			}
		}
	}

	static Array MakeArray(Component owner, FieldInfo field, Type elementType)
	{
		List<Object> items = new List<Object>();
		string count = Key(_counts, owner, field);
		if (count == null && elementType == typeof(CustomButtonUI))
		{
			// The buttons that the owner enables and disables are the ones laid out beneath it.
			items.AddRange(owner.GetComponentsInChildren<CustomButtonUI>(true));
		}
		else if (count == null && owner is ScreenBase)
		{
			items.AddRange(Beneath(owner, elementType));
		}
		if (items.Count == 0 && (count != null || elementType != typeof(CustomButtonUI)))
		{
			int n = count == null ? 1 : int.Parse(count);
			for (int i = 0; i < n; i++)
			{
				items.Add(Make(owner, field, elementType, Strip(field.Name) + (n > 1 ? (i + 1).ToString() : "")));
			}
		}
		Array array = Array.CreateInstance(elementType, items.Count);
		for (int i = 0; i < items.Count; i++)
		{
			array.SetValue(items[i], i);
		}
		return array;
	}

	/// <summary>What a null reference of the given type gets.</summary>
	static Object Make(Component owner, FieldInfo field, Type type, string name)
	{
		if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
		{
			return Template(type, owner.GetType().Name + "." + field.Name);
		}
		if (typeof(ScriptableObject).IsAssignableFrom(type))
		{
			return _assets.Values.FirstOrDefault(type.IsInstanceOfType);
		}
		if (type == typeof(Sprite))
		{
			return new Sprite();
		}
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			return null;
		}
		Component manager = _managers.Values.FirstOrDefault(type.IsInstanceOfType);
		if (manager != null)
		{
			return manager;
		}
		if (type != typeof(GameObject))
		{
			if (owner is ScreenBase)
			{
				Component laidOut = Beneath(owner, type).FirstOrDefault();
				if (laidOut != null)
				{
					return laidOut;
				}
			}
			// A transform is a handle of its own: a new child.
			for (Transform t = owner.transform; t != null && !typeof(Transform).IsAssignableFrom(type); t = t.parent)
			{
				Component found = GetComponent(t.gameObject, type);
				if (found != null)
				{
					return found;
				}
			}
		}

		Transform parent = owner.transform;
		string under = Key(_under, owner, field);
		if (under != null)
		{
			parent = AsTransform(Resolve(owner, under));
		}
		else if (owner is PoolableUI && type != typeof(CustomButtonUI))
		{
			// A pooled widget with a button is one clickable card: its parts sit on the button.
			FieldInfo button = SerializedFields(owner.GetType()).FirstOrDefault(f => f.FieldType == typeof(CustomButtonUI));
			if (button != null)
			{
				parent = AsTransform(Resolve(owner, button.Name));
			}
		}

		if (type == typeof(GameObject))
		{
			return NewObject(name, parent);
		}
		if (type == typeof(CustomButtonUI))
		{
			// One held as plain "_buttonUi" takes its owner's name, unless it is in a template.
			if (name.Length == 0 && !IsUnder(owner.transform, Prefabs.transform))
			{
				name = owner.gameObject.name;
			}
			return NewButton(name, parent, Key(_images, owner, field) != null || (_template != null && _images.ContainsKey(_template)));
		}
		GameObject child = NewObject(name, parent);
		if (typeof(Transform).IsAssignableFrom(type))
		{
			return child.transform;
		}
		Component component = child.AddComponent(ConcreteType(type));
		Process(component);
		return component;
	}

	/// <summary>New children and buttons are named after their field: "_menuButtonUi" gives
	/// "menu", "_roomNameEntryUi" gives "roomName", "_frameToggleUi" gives "frame".</summary>
	static string Strip(string name)
	{
		name = name.Trim('_');
		for (bool again = true; again;)
		{
			again = false;
			foreach (string suffix in new[] { "Ui", "Button", "Toggle", "Entry", "Prefab" })
			{
				if (name.Length > suffix.Length && name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
				{
					name = name.Substring(0, name.Length - suffix.Length);
					again = true;
				}
			}
		}
		return name == "button" ? "" : name;
	}

	static Type ConcreteType(Type type)
	{
		if (!type.IsAbstract)
		{
			return type;
		}
		if (Concrete.TryGetValue(type, out Type concrete))
		{
			return concrete;
		}
		return GameAssembly.GetTypes().Concat(typeof(Object).Assembly.GetTypes())
			.Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).FirstOrDefault() ?? type;
	}

	/// <summary>The prefab template a prefab field refers to, built once under the Prefabs root
	/// (one per field, as different lists use different prefabs of one widget type).</summary>
	static Component Template(Type type, string key)
	{
		if (!_templates.TryGetValue(key, out Component template))
		{
			string outer = _template;
			_template = key;
			if (type == typeof(CustomButtonUI))
			{
				template = NewButton(string.Empty, Prefabs.transform, _images.ContainsKey(key));
			}
			else
			{
				template = NewObject(type.Name, Prefabs.transform).AddComponent(type);
				_templates[key] = template;
				Process(template);
			}
			_templates[key] = template;
			_template = outer;
		}
		return template;
	}

	/// <summary>A button: an Image backing, a text label as its symbol, and its name.</summary>
	static CustomButtonUI NewButton(string name, Transform parent, bool image = false)
	{
		GameObject go = NewObject(name.Length > 0 ? name : "button", parent);
		Image backing = go.AddComponent<Image>();
		CustomButtonUI button = go.AddComponent<CustomButtonUI>();
		button.buttonName = name;
		button.buttonImageUI = backing;
		if (image)
		{
			button.buttonSymbolUI = NewObject("symbol", go.transform).AddComponent<Image>();
		}
		else
		{
			TextMeshProUGUI label = NewObject("label", go.transform).AddComponent<TextMeshProUGUI>();
			label.text = Labels.TryGetValue(name, out string text) ? text
				: name.Length > 0 && char.IsLetter(name[0]) ? char.ToUpper(name[0]) + name.Substring(1) : name;
			button.buttonSymbolUI = label;
		}
		Process(button);
		return button;
	}

	static GameObject NewObject(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	static Component GetComponent(GameObject go, Type type)
	{
		return go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
	}

	/// <summary>The widgets laid out beneath a screen (in its display elements) of a type.</summary>
	static IEnumerable<Component> Beneath(Component owner, Type type)
	{
		return _laidOut.Where(c => type.IsInstanceOfType(c) && IsUnder(c.transform, owner.transform));
	}

	public static bool IsUnder(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
		{
			if (t == root)
			{
				return true;
			}
		}
		return false;
	}

	static Transform AsTransform(object value)
	{
		return value is Array array ? AsTransform(array.GetValue(0)) : value is GameObject go ? go.transform : ((Component)value).transform;
	}
	#endregion

	#region Paths
	/// <summary>Follows a path of fields (filling empty ones on the way) and properties.</summary>
	static object Resolve(object target, string path)
	{
		foreach (string part in path.Split('.'))
		{
			target = Member(target, part, out _);
		}
		return target;
	}

	static object Member(object target, string name, out Action<object> set)
	{
		FieldInfo field = AllFields(target.GetType()).FirstOrDefault(f => f.Name == name);
		if (field != null)
		{
			object owner = target;
			set = v => field.SetValue(owner, v);
			if (target is Component component && field.GetValue(target) is var value && (value == null || (value is Object o && o == null) || (value is Array a && a.Length == 0)))
			{
				FillField(component, field);
			}
			return field.GetValue(target);
		}
		PropertyInfo property = target.GetType().GetProperty(name);
		object holder = target;
		set = v => property.SetValue(holder, v);
		return property.GetValue(target);
	}

	/// <summary>Sets the member at the end of a path from its text form: text, bool, number, or a
	/// list ("a|b" for texts, "1,2" for numbers); "\n" is a line break.</summary>
	static void SetPath(object target, string path, string text)
	{
		int dot = path.LastIndexOf('.');
		if (dot >= 0)
		{
			target = Resolve(target, path.Substring(0, dot));
		}
		if (target is GameObject go && path.EndsWith(".active"))
		{
			go.SetActive(bool.Parse(text));
			return;
		}
		object current = Member(target, path.Substring(dot + 1), out Action<object> set);
		Type type = AllFields(target.GetType()).FirstOrDefault(f => f.Name == path.Substring(dot + 1))?.FieldType
			?? target.GetType().GetProperty(path.Substring(dot + 1)).PropertyType;
		text = text.Replace("\\n", "\n");
		if (type == typeof(Vector3) || type == typeof(Vector2))
		{
			float[] xyz = text.Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			Vector3 vector = new Vector3(xyz[0], xyz[1], 0);
			set(type == typeof(Vector2) ? (object)(Vector2)vector : vector);
		}
		else if (type.IsArray)
		{
			Type element = type.GetElementType();
			string[] parts = element == typeof(string) ? text.Split('|') : text.Split(',');
			Array array = Array.CreateInstance(element, parts.Length);
			for (int i = 0; i < parts.Length; i++)
			{
				array.SetValue(Convert.ChangeType(parts[i], element), i);
			}
			set(array);
		}
		else
		{
			set(Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	static IEnumerable<FieldInfo> AllFields(Type type)
	{
		List<Type> chain = new List<Type>();
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			chain.Insert(0, t);
		}
		return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
	}

	/// <summary>The fields Unity would serialize, base classes first, of the game's own classes.</summary>
	static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		return AllFields(type).Where(f => f.DeclaringType.Assembly == GameAssembly && !f.IsInitOnly && !f.IsNotSerialized
			&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
			&& !typeof(Delegate).IsAssignableFrom(f.FieldType));
	}
	#endregion
}

/*
 * A game's subclasses of the grid classes are built here so the test can reach their hooks. Data
 * makes Cell objects, and Cell and Element keep the neighbour arrays handed to them when the grid
 * finishes loading. A 3x2 texture is mapped through the GridPalette colours to an element prefab.
 * The manager loads level 0 once the scene object is activated, and LoadLevel(1) switches levels
 * behind the TransitionUI_Fade while reusing the pooled elements.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Grid levels: a game's subclasses of the grid classes, loaded from textures through the palette.
/// </summary>
public class ComponentsGridTests
{
	class Manager : GridManager { }
	class Instance : GridInstance { }
	/// <summary>
	/// Returning Cell here lets the test read each cell's own neighbour array.
	/// </summary>
	class Data : GridData { protected override GridCellData NewGridCellData() => new Cell(); }
	class Cell : GridCellData
	{
		public GridCellData[] neighbors;
		/// <summary>
		/// Clone keeps a copy of the array exactly as it was passed when initialisation completed.
		/// </summary>
		public override void OnInitComplete(GridCellData[] neighbors) => this.neighbors = (GridCellData[])neighbors.Clone();
	}
	class Element : GridElement
	{
		public GridCellData cell;
		public GridElement[] neighbors;
		public override void Init(GridCellData data, Vector2 gridPosition) { base.Init(data, gridPosition); cell = data; }
		public override void OnGridInitCompleted(GridElement[] neighbors) => this.neighbors = (GridElement[])neighbors.Clone();
	}

	/// <summary>
	/// Single throws unless exactly one element sits at the position, so every lookup also checks
	/// that positions are unique.
	/// </summary>
	static Element At(float x, float y) => Object.FindObjectsOfType<Element>().Single(e => e.gridPosition == new Vector2(x, y));

	[Fact]
	public void LevelsLoadIntoLinkedPooledElementsAndTheNextBehindAFade()
	{
		PlayerLoop.Reset();
		// Blocks (red, or near enough) at (0,0), (1,0) and (1,1) of a 3x2 picture; the rest holes.
		var texture = new Texture2D(3, 2, default, default);
		// SetPixels32 fills rows from the bottom left: pixels 0 to 2 are (0,0), (1,0) and (2,0),
		// and pixels 3 to 5 are (0,1), (1,1) and (2,1). "near" (252, 2, 2) still counts as red,
		// because three elements are created.
		Color32 red = Color.red, near = new Color32(252, 2, 2, 255), hole = Color.black;
		texture.SetPixels32(new[] { red, near, hole, hole, red, hole });
		var first = ScriptableObject.CreateInstance<Data>();
		first.gridTexture = texture;
		Data second = Object.Instantiate(first);
		// The copy differs only in its rotation. Once it loads, the blocks sit at (0,1), (0,2) and
		// (1,1).
		second.rotateIndex = 1;

		var root = new GameObject("scene");
		root.SetActive(false);
		var prefab = new GameObject("block");
		prefab.SetActive(false);
		prefab.AddComponent<Element>();
		var palette = root.AddComponent<GridPalette>();
		// Colours and elements pair up by index. White and black have no element, so only red
		// cells get an object.
		palette.typesToColor = new[] { Color.white, Color.black, Color.red };
		palette.typesToElement = new GridElement[] { null, null, prefab.GetComponent<Element>() };
		root.AddComponent<ScreenManager>();
		root.AddComponent<PoolManager>();
		var fade = new GameObject("fade");
		fade.transform.SetParent(root.transform);
		fade.AddComponent<Canvas>();
		ComponentsMotionTests.Set(fade.AddComponent<TransitionUI_Fade>(), "_fadeGroup", fade.AddComponent<CanvasGroup>());
		var instance = root.AddComponent<Instance>();
		instance.elementParent = new GameObject("elements").transform;
		var manager = root.AddComponent<Manager>();
		manager.grids = new GridData[] { first, second };
		manager.gridInstance = instance;
		List<int> loaded = new List<int>();
		manager.OnGridLoaded += (index, data) => loaded.Add(index);
		root.SetActive(true);
		// A single 0.02 s step is enough for level 0 to load.
		ComponentsMotionTests.Run(0.02f);

		Assert.True(loaded.Count == 1 && Object.FindObjectsOfType<Element>().Length == 3);
		Element corner = At(0f, 0f);
		Assert.Equal(new Vector3(-1f, 0f, -0.5f), corner.transform.localPosition);
		Assert.Same(At(1f, 0f), corner.neighbors[(int)GridDirections.Right]);
		Assert.Null(corner.neighbors[(int)GridDirections.Up]);
		// A hole gets no element, so the element's neighbour is null, while the cell's own
		// neighbour array still holds the hole cell.
		Assert.Equal(GridTypes.Hole, ((Cell)corner.cell).neighbors[(int)GridDirections.Up].type);
		Assert.Same(At(1f, 1f), At(1f, 0f).neighbors[(int)GridDirections.Up]);
		Element[] pooled = Object.FindObjectsOfType<Element>();

		manager.LoadLevel(1);
		ComponentsMotionTests.Run(0.1f);
		// After 0.1 s the fade canvas is up and the level has not yet been swapped. The swap and
		// the loaded event come only after the fade, 0.5 s later.
		Assert.True(loaded.Count == 1 && fade.GetComponent<Canvas>().enabled);
		ComponentsMotionTests.Run(0.5f);
		Assert.True(loaded[1] == 1 && !fade.GetComponent<Canvas>().enabled);
		// Sorting both sets by hash code ignores their order. Equal sets mean level 1 reused the
		// pooled objects instead of making new ones.
		Assert.Equal(pooled.OrderBy(e => e.GetHashCode()), Object.FindObjectsOfType<Element>().OrderBy(e => e.GetHashCode()));
		Assert.Same(At(0f, 2f), At(0f, 1f).neighbors[(int)GridDirections.Up]);
		Assert.Same(At(1f, 1f), At(0f, 1f).neighbors[(int)GridDirections.Right]);
		Assert.Null(At(0f, 1f).neighbors[(int)GridDirections.Down]);
	}
}

/*
 * Covers the world light's colour for the selected game, camera wind lines, collision tag
 * ownership, a character moving by its velocity, and UI helpers for aspect, frame rate and a thick
 * outline. The light test plays through the party; the other tests build objects directly and step
 * the loop with Run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ComponentsMotionTests;

/// <summary>The rest: world light, cameras, tags, a character and UI helpers.</summary>
public class ComponentsSceneTests
{
	class Mover : BasicCharacterController
	{
		/// <summary>
		/// Push writes the protected velocity so the test can move the character without input.
		/// </summary>
		public void Push(Vector3 velocity) => _velocity = velocity;
	}

	[Fact]
	public void TheLightTakesTheSelectedGamesColour()
	{
		Player player = TestSetup.Party();
		Light light = Object.FindObjectOfType<WorldManager>().GetComponentsInChildren<Light>()[0];
		Assert.Equal(Color.white, light.color);
		player.Press("2");
		player.Wait(1f);
		// Choosing game 2 and waiting a second turns the first WorldManager light from white to
		// the Categories colour from gameData.
		Assert.Equal(FlowController.instance.gameData.GetData(GameType.Categories).color, light.color);
		Assert.Empty(player.TakeExceptions());
	}

	[Fact]
	public void CamerasTagsAndACharacter()
	{
		PlayerLoop.Reset();
		var cameras = new GameObject("cameras").AddComponent<CameraManager>();
		var lines = cameras.fxWindlines = cameras.gameObject.AddComponent<ParticleSystem>();
		cameras.PlayWindlines(true);
		cameras.PlayWindlines(false);
		Assert.True(lines.isStopped);

		var body = new GameObject("body");
		body.SetActive(false);
		var arm = new GameObject("arm").AddComponent<CollisionTag>();
		arm.transform.SetParent(body.transform);
		var owner = body.AddComponent<CollisionTagOwner>();
		var mover = body.AddComponent<Mover>();
		body.SetActive(true);
		// The owner's tag and the child's tag both point to the CollisionTagOwner on the body.
		Assert.True(body.GetComponent<CollisionTag>().owner == owner && arm.owner == owner);
		mover.Push(new Vector3(1f, 0f, -2f));
		Run(0.2f);
		// The character moves by velocity times time: (1, 0, -2) * 0.2 = (0.2, 0, -0.4).
		Assert.True(new Vector3(0.2f, 0f, -0.4f) == body.transform.position);
	}

	[Fact]
	public void UiHelpersAspectFramerateOutlineAndTexts()
	{
		PlayerLoop.Reset();
		var canvas = new GameObject("canvas");
		canvas.AddComponent<CanvasScaler>();
		var panel = new GameObject("panel");
		panel.transform.SetParent(canvas.transform);
		var rate = panel.AddComponent<Text>();
		canvas.AddComponent<FramerateUI>().textUI = rate;
		canvas.AddComponent<ForceAspectUI>().aspect = 0.5f;
		Run(0.58f);
		AspectRatioFitter fitter = panel.GetComponent<AspectRatioFitter>();
		// ForceAspectUI gives the child panel an AspectRatioFitter with height controlling width
		// at the set aspect.
		Assert.True(fitter.aspectMode == AspectRatioFitter.AspectMode.HeightControlsWidth && fitter.aspectRatio == 0.5f);
		Assert.Equal("", rate.text);
		Run(0.02f);
		// The text stays empty for 29 steps and shows "50" after the 30th, 0.6 s in: 1 / 0.02 =
		// 50.
		Assert.Equal("50", rate.text);

		var outline = panel.AddComponent<OutlineThick>();
		outline.effectDistance = new Vector2(2f, 3f);
		var mesh = new VertexHelper();
		List<UIVertex> verts = new List<UIVertex> { new UIVertex { position = Vector3.one, color = Color.white } };
		mesh.AddUIVertexTriangleStream(verts);
		outline.ModifyMesh(mesh);
		mesh.GetUIVertexStream(verts);
		// From (1, 1, 1) with distance (2, 3), copies go to +x, +y, -x and -y, and the original
		// vertex comes last.
		Vector3[] places = { new Vector3(3f, 1f, 1f), new Vector3(1f, 4f, 1f), new Vector3(-1f, 1f, 1f), new Vector3(1f, -2f, 1f), Vector3.one };
		Assert.Equal(5, verts.Count);
		for (int i = 0; i < 5; i++)
		{
			Assert.True(places[i] == verts[i].position);
		}
	}
}

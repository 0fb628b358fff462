// Tests of the game, each played through the example's scene and commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit gives each test a fresh instance and so a freshly built scene. The scene, Input and
/// Application are static, which is why parallel runs are turned off.
/// </summary>
public class GameTests
{
	readonly CApplication game;
	readonly CPKPicture picture;

	public GameTests()
	{
		Example.BuildScene();
		game = Example.Game;
		picture = game.picture;
	}

	static Material Look(string name) => GameObject.Find(name).GetComponent<Renderer>().material;
	static bool Shown(string name) => GameObject.Find(name).GetComponent<SpriteRenderer>().enabled;
	static Vector3 Gallery() => GameObject.Find("Pictures").transform.position;

	[Fact]
	public void StartShowsGalleryAndMenus()
	{
		Assert.False(Shown("btCamera") || Shown("btMute") || Shown("btBack"));
		Assert.False(GameObject.Find("btBack").GetComponent<BoxCollider>().enabled);
		Assert.True(Shown("bg01"));
		Assert.Equal(game.colors[7], Look("Color-8").color);
		Assert.Equal(Color.white, Look("Color-9").color);
		Transform first = GameObject.Find("Picture-1").transform;
		Assert.Same(game.textures[0], first.Find("Picture").GetComponent<Renderer>().material.mainTexture);
		Assert.Equal(picture.backgroundColor, first.Find("Back").GetComponent<Renderer>().material.color);
		Assert.Equal(picture.borderColor, first.Find("Border").GetComponent<Renderer>().material.color);
		Assert.Equal(new Vector3(9f, 3.5f, -0.1f), GameObject.Find("Picture-10").transform.position);
		Assert.Equal(game.colors[0], Look("Brush-4").color);
		Assert.Equal(22, picture.brushSize);
		Assert.Same(game.brush_selected, Look("Brush-3").mainTexture);
		Assert.Equal(CPKPicture.CPKColouringType.FILL, picture.type);
		Assert.Same(game.fill_over, Look("Fill").mainTexture);
	}

	[Fact]
	public void PickColourAndGrayForSlotWithoutColour()
	{
		Example.Run("click Color-2");
		Assert.Equal(game.colors[1], picture.brushColor);
		Assert.Equal(game.colors[1], Look("Brush-2").color);
		// game.colors has eight entries, so slot 9 has no colour and the test expects gray.
		Example.Run("click Color-9");
		Assert.Equal(Color.gray, picture.brushColor);
		Assert.Equal(Color.gray, Look("Brush-1").color);
	}

	[Fact]
	public void PickBrushSize()
	{
		Example.Run("click Brush-4");
		Assert.Equal(36, picture.brushSize);
		Assert.Same(game.brush_selected, Look("Brush-4").mainTexture);
		Assert.Same(game.brush_normal, Look("Brush-3").mainTexture);
	}

	[Fact]
	public void SwitchMode()
	{
		Example.Run("click Draw");
		Assert.Equal(CPKPicture.CPKColouringType.DRAW, picture.type);
		Assert.Same(game.draw_over, Look("Draw").mainTexture);
		Assert.Same(game.fill_normal, Look("Fill").mainTexture);
		Example.Run("click Fill");
		Assert.Equal(CPKPicture.CPKColouringType.FILL, picture.type);
		Assert.Same(game.draw_normal, Look("Draw").mainTexture);
	}

	[Fact]
	public void PickPictureLoadsIt()
	{
		Example.Run("click Picture-2");
		Assert.True(picture.loaded);
		Assert.Same(game.textures[1], picture.transform.Find("Lines").GetComponent<Renderer>().material.mainTexture);
		// Nine units wide and 9 × 184 / 320 = 5.175 units high for the 320 by 184 sheet.
		Assert.Equal(new Vector3(9f, 9f * ((float)game.textures[1].height / game.textures[1].width), 1), picture.transform.localScale);
		Assert.False(Shown("bg01"));
		Assert.Equal(new Vector3(-25f, 0f, 0f), Gallery());
		Assert.True(Shown("color3") && Shown("btCamera") && Shown("btMute") && Shown("btBack"));
		Assert.Null(GameObject.Find("btBack2"));
		Assert.True(picture.transform.Find("Fill Layer 2").gameObject.activeSelf);
		Assert.False(Shown("btRight") || Shown("btLeft"));
	}

	[Fact]
	public void PageToSecondPageAndBack()
	{
		Example.Run("click btRight");
		Assert.Equal(new Vector3(-12.05f, 0f, 0f), Gallery());
		Example.Run("click btLeft");
		Assert.Equal(new Vector3(0f, 0f, 0f), Gallery());
	}

	[Fact]
	public void BackFromGalleryAndFromPicture()
	{
		Example.Run("click btBack2");
		Assert.Equal("start", Application.levelRequested);
		// NewScene clears levelRequested, so the second check cannot pass on the first request.
		Example.BuildScene();
		Example.Run("click Picture-1");
		Example.Run("click btBack");
		Assert.Equal("start", Application.levelRequested);
	}

	[Fact]
	public void EscapeQuits()
	{
		// Quit only sets Application.quitRequested, which Status reports.
		Assert.Contains("quit True", Example.Run("key Escape"));
	}

	[Fact]
	public void PointerFollowsMouse()
	{
		Example.Run("click 1000 20");
		Vector3 pointer = GameObject.Find("Pointer").transform.position;
		// For x 1000: (1000 / 1024 - 0.5) × 15.3 ≈ 7.29.
		Assert.Equal((1000f / Screen.width - 0.5f) * 15.3f, pointer.x, 3);
		Assert.Equal((20f / Screen.height - 0.5f) * 11.4f - 0.05f, pointer.y, 3);
	}

	[Fact]
	public void PressResetsButtonsAndLogsAndDragReleaseIsNoClick()
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		// Puts another texture on the mute button first, so the check below shows that the press
		// put buttonTexture[0] back.
		game.menuButtonRenders[1].material.mainTexture = game.draw_over;
		Example.Run("click Color-2");
		// Output goes back to the console before the asserts, so a failure does not leave it
		// captured.
		Console.SetOut(console);
		Assert.Same(game.buttonTexture[0], game.menuButtonRenders[1].material.mainTexture);
		Assert.Contains("mouse hit on Color-2", log.ToString());
		// btRight sits near screen (957, 88), so this drag presses and releases over it; the
		// gallery staying put shows that a drag is not a click.
		Example.Run("drag 950 88 960 90");
		Assert.Equal(new Vector3(0f, 0f, 0f), Gallery());
	}

	// Picture-2 is 320 x 184 pixels of line art: a frame and a cross. On screen its top left area
	// is about (360, 471), its bottom left (360, 297).
	[Fact]
	public void FillStopsAtLinesAndRefills()
	{
		Example.Run("click Picture-2");
		// With the picture at (0, 0, 1) and 9 by 5.175 units, (360, 471) falls on pixel (79, 137).
		// That is above the horizontal line at y 92-93 and left of the vertical one at x 160-161.
		Assert.EndsWith(game.colors[0].ToString(), Example.Run("click 360 471"));
		// The bottom left area lies across the horizontal line, so the fill leaves it in the
		// background colour.
		picture.HitPixel(new Vector3(360, 297, 0), out int x, out int y);
		Assert.Equal(picture.backgroundColor, Example.Layer(picture, "Fill Layer 1").GetPixel(x, y));
		Example.Run("click Color-3");
		// Fill floods the pixels equal to the colour first clicked, so the whole area, now
		// colours[0], takes colours[2].
		Assert.EndsWith(game.colors[2].ToString(), Example.Run("click 360 471"));
	}

	[Fact]
	public void DrawPaintsDabsOfBrushSizeAlongTheDrag()
	{
		Example.Run("click Draw");
		Example.Run("click Brush-1");
		Example.Run("click Picture-2");
		// A brush 8 across gives r = 4 and a disc of 9 + 2 × 7 + 2 × 7 + 2 × 5 + 2 = 49 pixels. At
		// 16 pixels apart the dabs do not overlap, and the release frame paints nothing.
		Assert.EndsWith(game.colors[0].ToString(), Example.Run("drag 300 471 420 471"));
		// Five dabs 16 pixels apart, each 49 pixels for a brush 8 across.
		Assert.Equal(5 * 49, Example.Layer(picture, "Draw Layer").GetPixels().Count(c => c.a > 0));
	}
}

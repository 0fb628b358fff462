// The start: it does the engine's part for the Unity scripts in src/. It builds in code the scene
// that Unity would load, hands CApplication its inspector values and runs the frames of the engine
// stand-in (stubs/UnityEngine.cs) from commands read on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example
{
	/// <summary>
	/// Returned by Run in place of a status when a line matches no command, or has too few, too
	/// many or unreadable arguments.
	/// </summary>
	const string Help = "commands: click X Y | click NAME | drag X1 Y1 X2 Y2 | key Escape";
	public static CApplication Game { get; private set; }
	/// <summary>
	/// The screen point of the latest frame. Key commands press at it, and Status reports the
	/// colour under it.
	/// </summary>
	static Vector3 last;

	public static void Main()
	{
		BuildScene();
		Console.WriteLine(Status());
		string line;
		// Runs until the game calls Application.Quit or standard input ends, at which point
		// ReadLine gives null.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine(Run(line));
		}
		Console.WriteLine(Application.quitRequested ? "the game quit" : "end of input");
	}

	// The scene, each object under the name that CApplication and CPKPicture look up.
	public static void BuildScene()
	{
		// Clears the scene, the input and the game's requests, so BuildScene can run again; the
		// tests call it before each test.
		Engine.NewScene();
		Screen.width = 1024;
		Screen.height = 768;
		Game = new GameObject("Application").AddComponent<CApplication>();
		Camera camera = new GameObject("Camera").AddComponent<Camera>();
		camera.orthographicSize = 5.7f;
		camera.transform.position = new Vector3(0, 0, -10);
		Sprite("bg01", 0, 0, 15.2f, false).transform.position = new Vector3(0, 0, 5);
		Sprite("Pointer", 0, 0, 0.3f, false);
		for (int i = 1; i <= 18; i ++)
		{
			Sprite("color" + i, 0, 0, 9, false).GetComponent<SpriteRenderer>().enabled = false;
			// Three columns 0.95 apart and rows one unit apart, where (i - 1) / 3 is integer
			// division. For i = 5, column 1 and row 1 give (-6.05, 3.6).
			Cube("Color-" + i, -7.0f + (i - 1) % 3 * 0.95f, 4.6f - (i - 1) / 3);
		}
		for (int i = 1; i <= 4; i ++)
		{
			// Odd brushes sit at x -6.5 and even ones at -5.3; brushes 1 and 2 sit at y -1.8, and
			// 3 and 4 at -3.0.
			Cube("Brush-" + i, i % 2 == 1 ? -6.5f : -5.3f, i <= 2 ? -1.8f : -3.0f);
		}
		Cube("Draw", -6.5f, -4.4f);
		Cube("Fill", -5.3f, -4.4f);
		Cube("Cube", 6.0f, 0);
		GameObject btCamera = Sprite("btCamera", 5.3f, 4.3f, 1, true);
		GameObject btMute = Sprite("btMute", 6.6f, 4.3f, 1, true);
		Sprite("btBack", 5.3f, 2.8f, 1, true);
		Game.btBack2 = Sprite("btBack2", 5.3f, 2.8f, 1, true);
		Sprite("btLeft", 5.3f, -4.4f, 1, true);
		Sprite("btRight", 6.6f, -4.4f, 1, true);

		GameObject picture = new GameObject("CPKPicture");
		picture.transform.position = new Vector3(0, 0, 1);
		picture.AddComponent<BoxCollider>();
		// CPKPicture reaches these through transform.Find, which looks only at direct children, so
		// each must be parented straight to the picture.
		foreach (string layer in new[] { "Fill Layer 1", "Fill Layer 2", "Draw Layer", "Lines" })
		{
			GameObject go = new GameObject(layer);
			go.transform.parent = picture.transform;
			go.AddComponent<Renderer>();
		}

		// The inspector values.
		Game.picture = picture.AddComponent<CPKPicture>();
		Game.uiCamera = camera;
		// Ten sheets 320 pixels wide, with heights 160, 184 and so on up to 376, so the second
		// sheet is 320 by 184.
		Game.textures = Enumerable.Range(0, 10).Select(i => LineArt(320, 160 + 24 * i)).ToArray();
		Game.colors = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(1, 0, 1), new Color(0, 1, 1), new Color(1, 0.5f, 0), Color.black };
		Game.draw_normal = new Texture2D(1, 1);
		Game.draw_over = new Texture2D(1, 1);
		Game.fill_normal = new Texture2D(1, 1);
		Game.fill_over = new Texture2D(1, 1);
		Game.brush_normal = new Texture2D(1, 1);
		Game.brush_selected = new Texture2D(1, 1);
		Game.solidMaterial = new Material();
		Game.borderMaterial = new Material();
		Game.menuButtonRenders = new Renderer[] { btCamera.GetComponent<SpriteRenderer>(), btMute.GetComponent<SpriteRenderer>() };
		Game.buttonTexture = new Texture[] { new Texture2D(1, 1) };
		// One frame before any command, so that Engine.Frame runs Start on the new behaviours.
		Engine.Frame();
	}

	/// <summary>
	/// Only a clickable sprite gets a collider, so Physics raycasts pass through the rest.
	/// </summary>
	static GameObject Sprite(string name, float x, float y, float size, bool clickable)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(size, size, 1);
		go.AddComponent<SpriteRenderer>();
		if (clickable)
		{
			go.AddComponent<BoxCollider>();
		}
		return go;
	}

	static void Cube(string name, float x, float y)
	{
		GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
		go.name = name;
		go.transform.position = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	}

	// Black lines on white: a frame and a cross, so four closed areas.
	static Texture2D LineArt(int w, int h)
	{
		Color[] pixels = new Color[w * h];
		for (int i = 0; i < pixels.Length; i ++)
		{
			int x = i % w, y = i / w;
			// For 320 by 184, the black pixels are x 0-1, 318-319 and 160-161, and y 0-1, 182-183
			// and 92-93. The middle lines are two pixels wide because x / 2 rounds down.
			bool line = x < 2 || y < 2 || x >= w - 2 || y >= h - 2 || x / 2 == w / 4 || y / 2 == h / 4;
			pixels[i] = line ? Color.black : Color.white;
		}
		Texture2D texture = new Texture2D(w, h);
		texture.SetPixels(pixels);
		return texture;
	}

	// One command line: the game's frames for it, then what a player would see.
	public static string Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Every word after the first becomes a number, or NaN if it does not parse, so a name
		// argument makes numbers false.
		float[] n = words.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
		bool numbers = n.All(float.IsFinite);
		GameObject named = words.Length == 2 ? GameObject.Find(words[1]) : null;
		if (words.Length == 3 && words[0] == "click" && numbers)
		{
			Click(new Vector3(n[0], n[1], 0));
		}
		else if (words.Length == 2 && words[0] == "click" && named != null)
		{
			// Clicks the object's centre. With the camera at (0, 0, -10), size 5.7 and a 1024 by
			// 768 screen, the view is 15.2 by 11.4 units, so Draw at (-6.5, -4.4) lands near
			// screen (74, 88).
			Click(Camera.main.WorldToScreenPoint(named.transform.position));
		}
		else if (words.Length == 5 && words[0] == "drag" && numbers)
		{
			Vector3 from = new Vector3(n[0], n[1], 0), to = new Vector3(n[2], n[3], 0);
			// Five held frames at 0, 1/4, 2/4, 3/4 and all of the way, the first being the press.
			// For example, drag 300 471 420 471 holds at x 300, 330, 360, 390 and 420, then
			// releases at 420.
			for (int i = 0; i <= 4; i ++)
			{
				Frame(from + (to - from) * (i / 4f), KeyCode.Mouse0, true);
			}
			Frame(to, KeyCode.Mouse0, false);
		}
		else if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out KeyCode key))
		{
			// A key command gives no position, so the press and release happen at the last mouse
			// point.
			Frame(last, key, true);
			Frame(last, key, false);
		}
		else
		{
			return Help;
		}
		return Status();
	}

	// A press on one frame, the release on the next, then a few frames so a pick loads.
	static void Click(Vector3 point)
	{
		Frame(point, KeyCode.Mouse0, true);
		for (int i = 0; i < 4; i ++)
		{
			Frame(point, KeyCode.Mouse0, false);
		}
	}

	static void Frame(Vector3 point, KeyCode key, bool down)
	{
		last = point;
		Input.mousePosition = point;
		if (down)
		{
			Input.held.Add(key);
		}
		else
		{
			Input.held.Remove(key);
		}
		Engine.Frame();
	}

	static string Status()
	{
		CPKPicture picture = Game.picture;
		// The first colour sheet whose renderer is on, or none.
		GameObject sheet = Enumerable.Range(1, 18).Select(i => GameObject.Find("color" + i)).FirstOrDefault(go => go.GetComponent<SpriteRenderer>().enabled);
		return $"mode {picture.type}, brush {picture.brushSize} {picture.brushColor}, gallery at {GameObject.Find("Pictures").transform.position}, "
			+ $"sheet {sheet?.name ?? "none"}, loaded {picture.loaded}, level {Application.levelRequested ?? "-"}, quit {Application.quitRequested}, "
			+ $"pointer at {GameObject.Find("Pointer").transform.position}, colour at ({last.x:F0}, {last.y:F0}) {ColourAt(picture, last)}";
	}

	// The draw layer where it is painted, else the fill layer.
	static string ColourAt(CPKPicture picture, Vector3 point)
	{
		// False when no picture is loaded or the point misses the picture's collider.
		if (!picture.HitPixel(point, out int x, out int y))
		{
			return "-";
		}
		Color drawn = Layer(picture, "Draw Layer").GetPixel(x, y);
		// The draw layer starts clear, with alpha 0, so a pixel not yet painted shows the fill
		// layer's colour.
		return (drawn.a > 0 ? drawn : Layer(picture, "Fill Layer 1").GetPixel(x, y)).ToString();
	}

	/// <summary>
	/// The texture that CPKPicture put on the named child's renderer material.
	/// </summary>
	public static Texture2D Layer(CPKPicture picture, string name) => picture.transform.Find(name).GetComponent<Renderer>().material.mainTexture as Texture2D;
}

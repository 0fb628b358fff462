/*
 * Drives a colouring-book scene: at start it builds a framed thumbnail for each texture in
 * textures, tints the palette swatches and sets a default brush size and fill mode. Each frame,
 * Update passes left-button presses and releases to MouseDown and MouseUp, which cast a ray from
 * uiCamera and act on the name of the nearest hit collider. On a press it also tests the palette,
 * brush, mode and thumbnail objects with Camera.main. Picking a thumbnail stores its texture in
 * nextPicture, and later frames hand it to the CPKPicture, re-enabling its layers once it reports
 * loaded. isDrag, set from OnGUI, blocks MouseDown and MouseUp while a drag is in progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class CApplication : MonoBehaviour 
{
	/// <summary>
	/// Renderers whose texture MouseDown resets to buttonTexture[0] on every non-drag press.
	/// </summary>
	public Renderer[] menuButtonRenders;
	public Texture[] buttonTexture;
	
	
	public Camera uiCamera;
	/// <summary>
	/// Shared by MouseUp and MouseDown; each Physics.Raycast overwrites it.
	/// </summary>
	public RaycastHit hit;
	
	public GameObject btBack2;
	
	public Texture2D[] textures;
	public Color[] colors;
	public int[] sizes;
	
	public Texture2D draw_normal;
	public Texture2D draw_over;
	public Texture2D fill_normal;
	public Texture2D fill_over;
	public Texture2D brush_normal;
	public Texture2D brush_selected;
	public Material solidMaterial;
	public Material borderMaterial;
	
	public CPKPicture picture;

	private GameObject pointer;
	
	private GameObject draw;
	private GameObject fill;
	private GameObject cube;
	
	private GameObject pictureContainer;
	
	/// <summary>
	/// Non-null while a chosen picture is waiting to load; it also stops Update from checking
	/// clicks on the menu objects.
	/// </summary>
	private Texture2D nextPicture;
	/// <summary>
	/// Seconds since loading of nextPicture began; zero means LoadPicture has not yet been called
	/// for it.
	/// </summary>
	private float nextTime;
	
	
	private float rot;
	
	/// <summary>
	/// One-based index into colors, so 1 selects colors[0].
	/// </summary>
	private int currentColor = 1;
	private string mode = "fill";
	public int _change = 1;
	private bool isDrag;
	/// <summary>
	/// Height-to-width ratio of each thumbnail, in creation order; entry n-1 belongs to the object
	/// named "Picture-n".
	/// </summary>
	private List<float> pictureRatio = new List<float>();
	
	/// <summary>
	/// Builds one thumbnail holder under pictureContainer, places it by creation order, and records
	/// its aspect ratio; must run after pictureContainer exists.
	/// </summary>
	private float CreatePicture(float py, Texture2D texture)
	{
		GameObject holder = new GameObject();
		holder.transform.parent = pictureContainer.transform;

		GameObject t = GameObject.CreatePrimitive(PrimitiveType.Cube);
		GameObject b = GameObject.CreatePrimitive(PrimitiveType.Cube);
		GameObject r = GameObject.CreatePrimitive(PrimitiveType.Cube);
		

		
		// The width is fixed and the height follows the texture: a 1024x768 texture gives h = 0.75
		// and fh = 2.7 * 0.75 = 2.025.
		float w = 2.7f; // Исходный размер
		float h = (float)texture.height / texture.width;
		float fh = w * h;
		
		// The three cubes have unit size under the holder, so the holder's scale decides the
		// thumbnail's size; the border alone is scaled up 4% so it shows around the edges.
		t.transform.parent = holder.transform;
		r.transform.parent = holder.transform;
		b.transform.parent = holder.transform;
		
		t.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		t.transform.localScale = new Vector3(1.0f, 1.0f, 0.01f);
		t.transform.localRotation = Quaternion.Euler(0, 0, 180);
		t.GetComponent<Renderer>().material = solidMaterial;
		t.GetComponent<Renderer>().material.mainTexture = texture;
		t.name = "Picture";
		
		// Small z offsets keep the picture, background and border cubes out of one plane.
		b.transform.localPosition = new Vector3(0.0f, 0.0f, 0.001f);
		b.transform.localScale = new Vector3(1.0f, 1.0f, 0.01f);
		b.GetComponent<Renderer>().material = solidMaterial;
		b.GetComponent<Renderer>().material.color = picture.backgroundColor;
		b.name = "Back";
		
		r.transform.localPosition = new Vector3(0.0f, 0.0f, 0.002f);
		r.transform.localScale = new Vector3(1.04f, 1.04f, 0.01f);
		r.GetComponent<Renderer>().material = borderMaterial;
		r.GetComponent<Renderer>().material.color = picture.borderColor;
		r.name = "Border";
		// The slot is one more than the number of thumbnails already made. Slots 1-9 form a 3x3
		// grid near x = 0 and slots 10-18 a second grid from x = 9 to 15; past 18 no case matches
		// and the holder keeps the position it was created with.
		_change = pictureRatio.Count + 1;
		switch (_change)
		{
			case 1:
				holder.transform.position = new Vector3(-3.1f, 3.5f, -0.1f);
				break;
			case 2:
				holder.transform.position = new Vector3(-0.02f, 3.5f, -0.1f);
				break;
			case 3:
				holder.transform.position = new Vector3(3.05f, 3.5f, -0.1f);
				break;
			case 4:
				holder.transform.position = new Vector3(-3.1f, 0.1f, -0.1f);
				break;
			case 5:
				holder.transform.position = new Vector3(-0.02f, 0.1f, -0.1f);
				break;
			case 6:
				holder.transform.position = new Vector3(3.05f, 0.1f, -0.1f);
				break;
			case 7:
				holder.transform.position = new Vector3(-3.1f, -3.4f, -0.1f);
				break;
			case 8:
				holder.transform.position = new Vector3(-.02f, -3.4f, -0.1f);
				break;
			case 9:
				holder.transform.position = new Vector3(3.05f, -3.4f, -0.1f);
				break;
			case 10:
				holder.transform.position = new Vector3(9f, 3.5f, -0.1f);
				break;
			case 11:
				holder.transform.position = new Vector3(12f, 3.5f, -0.1f);
				break;					
			case 12:
				holder.transform.position = new Vector3(15f, 3.5f, -0.1f);
				break;
			case 13:
				holder.transform.position = new Vector3(9f, 0.1f, -0.1f);
				break;
			case 14:
				holder.transform.position = new Vector3(12f, 0.1f, -0.1f);
				break;			
			case 15:
				holder.transform.position = new Vector3(15f, 0.1f, -0.1f);
				break;
			case 16:
				holder.transform.position = new Vector3(9f, -3.4f, -0.1f);
				break;
			case 17:
				holder.transform.position = new Vector3(12f, -3.4f, -0.1f);
				break;							
			case 18:
				holder.transform.position = new Vector3(15f, -3.4f, -0.1f);
				break;
			
		}
		
		holder.transform.localScale = new Vector3(w, fh, 0.1f);
		
		// Added after the slot is chosen, so the first thumbnail is named "Picture-1" and its
		// ratio sits at index 0.
		pictureRatio.Add(h);
		holder.name = "Picture-" + pictureRatio.Count;
		
		// Added after scaling so the collider covers the whole thumbnail, which CheckPictures ray
		// casts against.
		holder.AddComponent<BoxCollider>();

		return fh + 0.3f;
	}
	
	/// <summary>
	/// Needs a scene object named "Application" to parent the container under.
	/// </summary>
	private void SetPictures()
	{
		pictureContainer = new GameObject();
		pictureContainer.name = "Pictures";
		pictureContainer.transform.parent = GameObject.Find ("Application").gameObject.transform;
		float y = 0.0f;
		for (int i = 0; i < textures.Length; i ++)
		{
			y += CreatePicture(y, textures[i]);			
		}
	}
	
	/// <summary>
	/// Swatch "Color-i" takes colors[i-1]; missing swatches, and indices beyond the array, are left
	/// untouched.
	/// </summary>
	private void SetColors()
	{
		for (int i = 1; i <= 18; i ++)
		{
			GameObject go = GameObject.Find("Color-" + i);
			if (go != null && colors.Length >= i)
			{
				go.GetComponent<Renderer>().material.color = colors[i -1];
			}
		}
	}
	
	/// <summary>
	/// Tints every brush preview and the picture's brush with the current colour, falling back to
	/// gray when currentColor is past the end of colors.
	/// </summary>
	private void SetBrushColors()
	{
		for (int i = 1; i <= 4; i ++)
		{
			GameObject go = GameObject.Find("Brush-" + i);
			if (go != null)
			{
				if (colors.Length >= currentColor)
				{
					go.GetComponent<Renderer>().material.color = colors[currentColor - 1];
				}
				else
				{
					go.GetComponent<Renderer>().material.color = Color.gray;
				}
			}
		}
		
		if (colors.Length >= currentColor)
		{
			picture.brushColor = colors[currentColor - 1];
		}
		else
		{
			picture.brushColor = Color.gray;
		}
		
	}
	
	private void SetModeMenuItems()
	{
		
		if (mode == "draw")
		{
			draw.GetComponent<Renderer>().material.mainTexture = draw_over;
			fill.GetComponent<Renderer>().material.mainTexture = fill_normal;
		}
		else
		{
			draw.GetComponent<Renderer>().material.mainTexture = draw_normal;
			fill.GetComponent<Renderer>().material.mainTexture = fill_over;
		}		
	}

	/// <summary>
	/// Hides the camera, mute and back buttons until a picture is chosen, then applies the
	/// defaults. Brush-3 is marked selected to match the size of 22.
	/// </summary>
	void Start () 
	{

		GameObject.Find ("btCamera").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find ("btCamera").GetComponent<BoxCollider>().enabled = false;
		GameObject.Find ("btMute").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find ("btMute").GetComponent<BoxCollider>().enabled = false;
		GameObject.Find ("btBack").GetComponent<SpriteRenderer>().enabled = false;
		GameObject.Find ("btBack").GetComponent<BoxCollider>().enabled = false;

		GameObject.Find ("bg01").GetComponent<SpriteRenderer>().enabled = true;

		pointer = GameObject.Find("Pointer").gameObject;
		
		draw = GameObject.Find("Draw").gameObject;
		fill = GameObject.Find("Fill").gameObject;
		
		cube = GameObject.Find ("Cube").gameObject;
		
		SetColors();
		SetPictures();

		SetBrushColors();
		
		picture.brushSize = 22;
		GameObject.Find("Brush-3").gameObject.GetComponent<Renderer>().material.mainTexture = brush_selected;
		mode = "fill";
		picture.type = CPKPicture.CPKColouringType.FILL;
		SetModeMenuItems();
	}
	
	/// <summary>
	/// Tests each swatch's own collider, so overlapping objects do not block one another; the first
	/// swatch hit becomes the current colour.
	/// </summary>
	private void CheckColors()
	{
		for (int i = 1; i <= 18; i ++)
		{
			GameObject go = GameObject.Find("Color-" + i);
			RaycastHit hit;
			
			if (go != null && go.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
			{
				currentColor = i;
				SetBrushColors();				
				break;
			}				
		}
	}
	
	/// <summary>
	/// Selecting a thumbnail hides the picture's layers, sizes the picture to the thumbnail's ratio
	/// (0.75 gives 9 x 6.75) and moves the thumbnail container to x = -25. It then reveals the
	/// in-picture buttons.
	/// </summary>
	private void CheckPictures()
	{
		
		for (int i = 0; i <= 18; i ++)
		{
						
			GameObject go = GameObject.Find("Picture-" + i);
			RaycastHit hit;
			
			if (go != null && go.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
			{
				nextPicture = go.transform.FindChild("Picture").GetComponent<Renderer>().material.mainTexture as Texture2D;
				picture.transform.Find ("Fill Layer 1").gameObject.active = false;
				picture.transform.Find ("Fill Layer 2").gameObject.active = false;
				picture.transform.Find ("Draw Layer").gameObject.active = false;
				picture.transform.Find ("Lines").gameObject.active = false;
				picture.transform.localScale = new Vector3(9f, 9.0f * pictureRatio[i-1], 1);
				GameObject.Find ("bg01").GetComponent<SpriteRenderer>().enabled = false;
				GameObject.Find ("Pictures").transform.position = new Vector3 (-25f, 0f, 0f);

				// Picture i shows the sprite "color(i+1)", so pictures 1-17 map to color2-color18,
				// while picture 18 wraps to color1.
				if (i == 18)
				{
					i = 0;
				}
				GameObject.Find ("color" + (i+1)).GetComponent<SpriteRenderer>().enabled = true;
				GameObject.Find ("btCamera").GetComponent<SpriteRenderer>().enabled = true;
				GameObject.Find ("btCamera").GetComponent<BoxCollider>().enabled = true;
				GameObject.Find ("btMute").GetComponent<SpriteRenderer>().enabled = true;
				GameObject.Find ("btMute").GetComponent<BoxCollider>().enabled = true;
				GameObject.Find ("btBack").GetComponent<SpriteRenderer>().enabled = true;
				GameObject.Find ("btBack").GetComponent<BoxCollider>().enabled = true;
				btBack2.SetActive (false);


				break;
			}				
		}
	}
	
	/// <summary>
	/// Brushes 1-4 set sizes 8, 14, 22 and 36, and only the chosen brush gets the selected texture.
	/// </summary>
	private void CheckBrushes()
	{
		for (int i = 1; i <= 4; i ++)
		{
			GameObject go = GameObject.Find("Brush-" + i);
			RaycastHit hit;
			
			if (go != null && go.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
			{
				switch (i)
				{
					case 1:
						picture.brushSize = 8;
						break;
					
					case 2:
						picture.brushSize = 14;
						break;
					case 3:
						picture.brushSize = 22;
						break;
					case 4:
						picture.brushSize = 36;
						break;
				}
				
				for (int j = 1; j <= 4; j ++)
				{
					go = GameObject.Find("Brush-" + j);
					if (j == i)
					{
						go.GetComponent<Renderer>().material.mainTexture = brush_selected;
					}
					else
					{
						go.GetComponent<Renderer>().material.mainTexture = brush_normal;
					}
				}
				break;
			}				
		}
	}
	
	/// <summary>
	/// Draw is tested first, so if both colliders are hit, draw mode wins.
	/// </summary>
	private void CheckMode()
	{

		RaycastHit hit;
			
		if(draw.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
		{
			mode = "draw";
			picture.type = CPKPicture.CPKColouringType.DRAW;
			SetModeMenuItems();
		}
		else if(fill.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
		{
			mode = "fill";
			picture.type = CPKPicture.CPKColouringType.FILL;
			SetModeMenuItems();
		}

	}
	
	private void CheckCubeImageTransfer()
	{
	}
	
	void Update () 
	{
			
		// GetKeyDown and GetKeyUp on Mouse0 fire on a single frame each, so each press and each
		// release is handled once.
		if (Input.GetKeyDown (KeyCode.Mouse0)) 
		{
			MouseDown(Input.mousePosition);
		}
		if(Input.GetKeyUp (KeyCode.Mouse0))
		{
			MouseUp(Input.mousePosition);
		}

		if (Input.GetKeyUp (KeyCode.Escape)) 
		{
			Application.Quit ();
		}
		
		// LoadPicture is called only on the first frame, while nextTime is still zero. Later
		// frames wait for picture.loaded, then hide the page arrows, re-enable the layers and
		// clear the pending state.
		if(nextPicture != null)
		{
			if(nextTime == 0)
			{
				picture.LoadPicture(nextPicture);
			}		
			
			nextTime += Time.deltaTime;
			
			if(picture.loaded == true)
			{
				GameObject.Find ("btRight").GetComponent<SpriteRenderer>().enabled = false;
				GameObject.Find ("btRight").GetComponent<BoxCollider>().enabled = false;
				GameObject.Find ("btLeft").GetComponent<SpriteRenderer>().enabled = false;
				GameObject.Find ("btLeft").GetComponent<BoxCollider>().enabled = false;
				picture.transform.Find ("Fill Layer 1").gameObject.active = true;
				picture.transform.Find ("Fill Layer 2").gameObject.active = true;
				picture.transform.Find ("Draw Layer").gameObject.active = true;
				picture.transform.Find ("Lines").gameObject.active = true;
				nextPicture = null;
				nextTime = 0;
			}
		}else if (Input.GetMouseButtonDown(0))
		{
			CheckColors();
			CheckBrushes();
			CheckMode();
			CheckPictures();
			CheckCubeImageTransfer();
		}
		
		// Viewport coordinates are shifted to -0.5..0.5 and scaled, so the screen centre maps to
		// (0, -0.05, -0.1) and the top-right corner to (7.65, 5.6, -0.1).
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
		{
			Vector3 v = Camera.main.ScreenToViewportPoint (Input.mousePosition) + new Vector3 (-0.5f, -0.5f, 0.0f);
			pointer.transform.position = new Vector3 (v.x * 15.3f, v.y * 11.4f, -0.1f) + new Vector3 (0.0f, -0.05f, 0.0f);
		}
	}


	void OnGUI ()
	{
		// Set by a drag, cleared by the MouseUp event that follows Update's release, since layout
		// and repaint events come every frame. MouseDown and MouseUp do nothing while it is set.
		if (Event.current.type == EventType.MouseDrag)
		{ 
			isDrag = true;
		}
		else if (Event.current.type == EventType.MouseUp)
		{
			isDrag = false;
		}
	}
	/// <summary>
	/// Acts on releases, using a ray from uiCamera limited to 500 units.
	/// </summary>
	void MouseUp(Vector3 pos)
	{
		if (isDrag) {return;}
		Ray ray = uiCamera.ScreenPointToRay(pos);
		
		if(Physics.Raycast(ray, out hit, 500))
		{

			switch(hit.collider.name)
			{
			case "btBack2":
				
				btBack2.SetActive (false);
				Application.LoadLevel("start");
				break;
			case "btRight":
				
				// Both arrows toggle the container between x = 0 and x = -12.05. The shift brings
				// the second grid's columns at 9, 12 and 15 to about -3.05, -0.05 and 2.95, over
				// the first grid's columns.
				if(GameObject.Find ("Pictures").transform.position == new Vector3(0f, 0f, 0f))
				{
					GameObject.Find ("Pictures").transform.position = new Vector3(-12.05f, 0f, 0f);
				}else{
					
					GameObject.Find ("Pictures").transform.position = new Vector3(0f, 0f, 0f);
				}
				break;
			case "btLeft":
				
				if(GameObject.Find ("Pictures").transform.position == new Vector3(0f, 0f, 0f))
				{
					GameObject.Find ("Pictures").transform.position = new Vector3(-12.05f, 0f, 0f);
				}else{
					
					GameObject.Find ("Pictures").transform.position = new Vector3(0f, 0f, 0f);
				}
				break;
			case "btBack":
				Application.LoadLevel("start");
				break;	
			}

		}
		
		
	}
	/// <summary>
	/// Resets every menu button to its first texture on each press that is not part of a drag,
	/// before the hit test.
	/// </summary>
	void MouseDown(Vector3 pos)
	{
		if (isDrag) {return;}
		
		foreach (Renderer r1 in menuButtonRenders) {
			r1.material.mainTexture = buttonTexture[0];
		}
		
		
		
		Ray ray = uiCamera.ScreenPointToRay(pos);
		
		if(Physics.Raycast(ray, out hit, 500))
		{
			Debug.Log ("mouse hit on " + hit.collider.name);
			switch(hit.collider.name)
			{
			case "Play":
				break;
			}
		}
	}


}

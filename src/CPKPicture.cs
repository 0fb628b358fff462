using UnityEngine;
using System.Collections.Generic;

public class CPKPicture : MonoBehaviour 
{
	public enum CPKColouringType
	{
		FILL,
		DRAW
	}
	
	public CPKColouringType type = CPKColouringType.FILL;
	public Color brushColor = Color.black;
	public int brushSize = 22;
	public Color backgroundColor = Color.white;
	public Color borderColor = Color.black;
	public bool loaded;
	
	private Texture2D lines;
	private Texture2D fillLayer;
	private Texture2D drawLayer;
	
	// The line art goes to "Lines", under it a fill layer in the background colour and a clear
	// draw layer of the same size.
	public void LoadPicture(Texture2D texture)
	{
		lines = texture;
		transform.Find ("Lines").GetComponent<Renderer>().material.mainTexture = lines;
		fillLayer = NewLayer("Fill Layer 1", backgroundColor);
		drawLayer = NewLayer("Draw Layer", Color.clear);
		loaded = true;
	}
	
	private Texture2D NewLayer(string layerName, Color color)
	{
		Texture2D layer = new Texture2D(lines.width, lines.height);
		Color[] pixels = new Color[lines.width * lines.height];
		System.Array.Fill(pixels, color);
		layer.SetPixels(pixels);
		layer.Apply();
		transform.Find (layerName).GetComponent<Renderer>().material.mainTexture = layer;
		return layer;
	}
	
	// The pixel of the layers under a screen point, through the picture's position and scale.
	public bool HitPixel(Vector3 screenPoint, out int x, out int y)
	{
		RaycastHit hit;
		x = 0;
		y = 0;
		if (!loaded || !GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(screenPoint), out hit, Mathf.Infinity))
		{
			return false;
		}
		Vector3 size = transform.lossyScale;
		Vector3 corner = transform.position - size * 0.5f;
		x = System.Math.Min((int)((hit.point.x - corner.x) / size.x * lines.width), lines.width - 1);
		y = System.Math.Min((int)((hit.point.y - corner.y) / size.y * lines.height), lines.height - 1);
		return true;
	}
	
	void Update () 
	{
		int x, y;
		if (Input.GetMouseButton(0) && HitPixel(Input.mousePosition, out x, out y))
		{
			if (type == CPKColouringType.DRAW)
			{
				Draw(x, y);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				Fill(x, y);
			}
		}
	}
	
	private bool IsLine(Color c)
	{
		return c.a > 0.5f && c.r + c.g + c.b < 1.5f;
	}
	
	// Flood fill of the area around (x, y) up to the dark lines of the line art. A filled area is
	// one colour, so filling it again replaces that colour.
	private void Fill(int x, int y)
	{
		int w = lines.width;
		Color[] line = lines.GetPixels();
		Color[] area = fillLayer.GetPixels();
		Color old = area[y * w + x];
		if (old == brushColor)
		{
			return;
		}
		Stack<int> next = new Stack<int>();
		next.Push(y * w + x);
		while (next.Count > 0)
		{
			int i = next.Pop();
			if (area[i] != old || IsLine(line[i]))
			{
				continue;
			}
			area[i] = brushColor;
			if (i % w > 0) {next.Push(i - 1);}
			if (i % w < w - 1) {next.Push(i + 1);}
			if (i >= w) {next.Push(i - w);}
			if (i + w < area.Length) {next.Push(i + w);}
		}
		fillLayer.SetPixels(area);
		fillLayer.Apply();
	}
	
	// A round dab brushSize pixels across, centred on (x, y).
	private void Draw(int x, int y)
	{
		int w = drawLayer.width;
		int h = drawLayer.height;
		int r = brushSize / 2;
		Color[] pixels = drawLayer.GetPixels();
		for (int py = System.Math.Max(y - r, 0); py <= System.Math.Min(y + r, h - 1); py ++)
		{
			for (int px = System.Math.Max(x - r, 0); px <= System.Math.Min(x + r, w - 1); px ++)
			{
				if ((px - x) * (px - x) + (py - y) * (py - y) <= r * r)
				{
					pixels[py * w + px] = brushColor;
				}
			}
		}
		drawLayer.SetPixels(pixels);
		drawLayer.Apply();
	}
}

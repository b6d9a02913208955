// Stand-in for the Unity engine: what the engine's host sets each frame (input, screen, time),
// what the scripts draw on the GUI, assets from Resources, and physics that is not here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}

	// Plain state that the host sets each frame.
	public static class Input
	{
		public static KeyCode? keyDown;
		public static bool leftButtonDown;
		// In Unity's convention: y grows upward from the bottom of the screen.
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && leftButtonDown; }
	}

	public static class Screen
	{
		public static int width;
		public static int height;
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	// Nothing is drawn here: each call of a frame is kept for the host to show, and the host
	// clears the record at each frame.
	public static class GUI
	{
		public class Drawn
		{
			public Rect position;
			public Texture image;
			public string text;
		}

		public static readonly List<Drawn> drawn = new List<Drawn>();
		public static GUISkin skin = new GUISkin();

		public static void DrawTexture(Rect position, Texture image)
		{
			drawn.Add(new Drawn { position = position, image = image });
		}

		public static void Label(Rect position, string text)
		{
			drawn.Add(new Drawn { position = position, text = text });
		}
	}

	// Assets: prefabs that the host hands in, else files from a Resources folder beside the
	// running assembly. No image or sound is decoded; an asset is known by its name.
	public static class Resources
	{
		private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Hands in a GameObject as an asset: it and its children leave the scene.
		public static void Add(string path, GameObject prefab)
		{
			Object.Destroy(prefab);
			assets[path] = prefab;
		}

		public static Object Load(string path)
		{
			Object asset;
			if (!assets.TryGetValue(path, out asset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
				if (File.Exists(file + ".png"))
					asset = new Texture();
				else if (File.Exists(file + ".wav"))
					asset = new AudioClip();
				else
					return null;
				asset.name = Path.GetFileName(path);
				assets[path] = asset;
			}
			return asset;
		}
	}

	public static class Physics
	{
		// There is no physics here: nothing collides, so there is nothing to ignore.
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
		}
	}
}

// Plays Unity's part for the scripts in src/: builds the scene they look up, runs the frame loop,
// feeds typed keys and clicks in, and prints what the game draws and plays.
using System;
using System.Text;
using UnityEngine;

public static class Example
{
	public const float FRAME_TIME = 1f / 30f;
	// Game time run after each input, long enough for a push of the maze to end.
	public const float INPUT_TIME = 3f;

	public static void Main()
	{
		BuildScene();
		Frame();
		Console.Write(Show());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (Play(line))
				Console.Write(Show());
			else
				Console.WriteLine("Type UpArrow, DownArrow, LeftArrow, RightArrow, Space, click X Y, or an empty line.");
		}
	}

	public static void BuildScene()
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			UnityEngine.Object.Destroy(o);
		Screen.width = 600;
		Screen.height = 450;
		Time.deltaTime = FRAME_TIME;

		Resources.Add("Prefabs/Money", Item<Money>("Money"));
		Resources.Add("Prefabs/Medikit", Item<Medikit>("Medikit"));
		Resources.Add("Prefabs/Treasure", Item<Treasure>("Treasure"));
		foreach (string shape in new string[] { "I", "L", "T", "X", "S" })
			Resources.Add("Prefabs/Section_" + shape, SectionPrefab("Section_" + shape));

		// Each script is added after what its Awake looks up.
		new GameObject("Floor");
		new GameObject("Target").AddComponent<LevelObject>();
		GameObject player = new GameObject("Player");
		player.AddComponent<AudioSource>();
		player.AddComponent<Player>();
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<PlayerCameraController>();
		GameObject game = new GameObject("Game");
		game.AddComponent<AudioSource>();
		game.AddComponent<FontWriter>();
		game.AddComponent<Game>();
	}

	private static GameObject Item<T>(string name) where T : LevelObject, new()
	{
		GameObject item = new GameObject(name);
		item.AddComponent<T>();
		return item;
	}

	// The five sections have one shape here: their walls are art that isn't here.
	private static GameObject SectionPrefab(string name)
	{
		GameObject section = new GameObject(name);
		section.AddComponent<Rigidbody>();
		GameObject tiles = Child(section, "TilePlane");
		for (int i = 0; i < 4; i++)
			Child(tiles, "Tile").AddComponent<Renderer>();
		GameObject walls = Child(section, "DoubleSidedPlane");
		Child(walls, "Plane_inner").AddComponent<Renderer>();
		Child(walls, "Plane_outer").AddComponent<Renderer>();
		section.AddComponent<Section>();
		return section;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	// One line typed: a key, "click X Y" at GUI coordinates, or empty for time alone. The input is
	// down on the first frame only; then the game runs on for INPUT_TIME.
	public static bool Play(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		KeyCode key;
		float x = 0, y = 0;
		if (words.Length == 1 && Enum.TryParse(words[0], true, out key))
			Input.keyDown = key;
		else if (words.Length == 3 && words[0].ToLower() == "click" && float.TryParse(words[1], out x) && float.TryParse(words[2], out y))
		{
			Input.leftButtonDown = true;
			Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		}
		else if (words.Length != 0)
			return false;

		for (float t = 0; t < INPUT_TIME; t += FRAME_TIME)
		{
			Frame();
			Input.keyDown = null;
			Input.leftButtonDown = false;
		}
		return true;
	}

	public static void Frame()
	{
		Send("Update");
		Send("LateUpdate");
		GUI.drawn.Clear();
		Send("OnGUI");
	}

	private static void Send(string message)
	{
		foreach (GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			g.SendMessage(message);
	}

	// What the last frame drew, in draw order, and the clips started since the last call.
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (GUI.Drawn d in GUI.drawn)
			text.AppendLine(d.image != null ? d.image.name + " " + d.position.x + " " + d.position.y : d.text);
		foreach (string clip in AudioSource.started)
			text.AppendLine("played " + clip);
		AudioSource.started.Clear();
		return text.AppendLine().ToString();
	}
}

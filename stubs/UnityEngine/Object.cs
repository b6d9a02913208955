// Stand-in for the Unity engine: objects, the scene they stand in, and the built-in components.
// There is no renderer, physics or sound here; components keep the state the scripts set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		// Every GameObject in the scene, children included; assets are not in it.
		internal static readonly List<GameObject> scene = new List<GameObject>();

		public virtual string name { get; set; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Copy((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (GameObject g in copy.Hierarchy())
				g.SendMessage("Awake");
			return copy;
		}

		private static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject copy = new GameObject(original.name);
			if (parent != null)
				copy.transform.parent = parent;
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components)
				copy.Attach(c.Copy());
			foreach (Transform child in original.transform)
				Copy(child.gameObject, copy.transform);
			return copy;
		}

		public static void Destroy(Object obj)
		{
			foreach (GameObject g in ((GameObject)obj).Hierarchy())
				scene.Remove(g);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in scene)
			{
				if (type.IsInstanceOfType(g))
					found.Add(g);
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public readonly Transform transform = new Transform();

		public GameObject(string name)
		{
			this.name = name;
			transform.gameObject = this;
			scene.Add(this);
		}

		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }

		public static GameObject Find(string name)
		{
			return scene.Find(g => g.name == name);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			if (component is MonoBehaviour)
				Send(component, "Awake");
			return component;
		}

		internal void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		public Component GetComponent(Type type)
		{
			return components.Find(c => type.IsInstanceOfType(c));
		}

		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour)
					Send(c, methodName);
		}

		private static void Send(Component c, string methodName)
		{
			MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if (method != null)
				method.Invoke(c, null);
		}

		// This object and all below it.
		internal List<GameObject> Hierarchy()
		{
			List<GameObject> all = new List<GameObject> { this };
			foreach (Transform child in transform)
				all.AddRange(child.gameObject.Hierarchy());
			return all;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return (AudioSource)gameObject.GetComponent(typeof(AudioSource)); } }
		public Camera camera { get { return (Camera)gameObject.GetComponent(typeof(Camera)); } }

		// The copy that Instantiate puts on the new object: built-in components keep their state.
		internal virtual Component Copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class MonoBehaviour : Component
	{
		// Unity copies no private fields: a script starts anew, with its field initialisers.
		internal override Component Copy()
		{
			return (Component)Activator.CreateInstance(GetType());
		}
	}

	// Positions and rotations are world ones; a parent only groups its children.
	public class Transform : Component, IEnumerable
	{
		private readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

		public Transform parent
		{
			get { return parentTransform; }
			set { parentTransform = value; value.children.Add(this); }
		}

		public IEnumerator GetEnumerator()
		{
			return children.GetEnumerator();
		}

		// The obsolete form: the angle is in radians, about an axis through the object's position.
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle / Mathf.Deg2Rad, axis) * rotation;
		}

		public void LookAt(Vector3 point)
		{
			Vector3 d = point - position;
			float yaw = (float)Math.Atan2(d.x, d.z) / Mathf.Deg2Rad;
			float pitch = -(float)Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) / Mathf.Deg2Rad;
			rotation = Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.AngleAxis(pitch, new Vector3(1, 0, 0));
		}
	}

	public class Texture : Object
	{
		public int anisoLevel;
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public Material material = new Material();

		internal override Component Copy()
		{
			Renderer copy = (Renderer)base.Copy();
			copy.material = new Material { mainTexture = material.mainTexture };
			return copy;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class Camera : Component
	{
	}

	// Nothing sounds here: the name of each clip started is kept for the host to report.
	public class AudioSource : Component
	{
		public static readonly List<string> started = new List<string>();

		public AudioClip clip;
		public bool loop;

		public void Play()
		{
			started.Add(clip.name);
		}

		public void Stop()
		{
		}

		public void PlayOneShot(AudioClip clip)
		{
			started.Add(clip.name);
		}
	}
}

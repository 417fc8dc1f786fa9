// Engine stand-in: a plain replacement for the UnityEngine types and members that src/ and stubs/ call. It renders
// and plays nothing; it keeps objects with their components and children, and reads the placeholder bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Keeps engine objects as plain data with their components and child transforms, and runs a
/// component's Awake only through SetActive and AddComponent, never on Instantiate.
/// </summary>
public class Object
{
	public string name;

	/// <summary>Copies a GameObject with its children and components; the copy's components belong to the copy.</summary>
	public static GameObject Instantiate(GameObject original, Transform parent)
	{
		// The copy keeps the original's name, where Unity names a clone with a (Clone) suffix, and
		// unlike Unity none of the copy's components get Awake here.
		var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
		copy.transform.SetParent(parent);
		foreach (var component in original.components.Skip(1))
		{
			// Each component is a shallow memberwise copy, so list and array fields stay shared
			// with the original; Unity instead copies serialized fields, so a clone's lists are
			// its own.
			copy.components.Add(component.CopyTo(copy));
		}
		foreach (var child in original.transform.children)
		{
			Instantiate(child.gameObject, copy.transform);
		}
		return copy;
	}
}

public class GameObject : Object
{
	internal readonly List<Component> components = new();

	public GameObject(string name)
	{
		this.name = name;
		components.Add(new Transform { gameObject = this });
	}

	public Transform transform => (Transform)components[0];
	public bool activeSelf { get; internal set; } = true;
	public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

	/// <summary>A component's Awake runs once, when its object is first active, as the engine does it.</summary>
	public void SetActive(bool value)
	{
		activeSelf = value;
		if (activeInHierarchy)
		{
			// Only this object's own components wake here; Unity also wakes the components of
			// children that become active with it.
			components.ToList().ForEach(component => component.Wake());
		}
	}

	public Component AddComponent(Type type)
	{
		var component = (Component)Activator.CreateInstance(type);
		component.gameObject = this;
		components.Add(component);
		if (activeInHierarchy)
		{
			component.Wake();
		}
		return component;
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
	public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

	public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>()
		.Concat(transform.children.Where(child => includeInactive || child.gameObject.activeSelf)
			.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
		.ToArray();
}

public class Component : Object
{
	private bool awake;

	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
	public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);

	internal Component CopyTo(GameObject owner)
	{
		var copy = (Component)MemberwiseClone();
		copy.gameObject = owner;
		return copy;
	}

	internal void Wake()
	{
		if (awake) return;
		awake = true;
		GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
	internal readonly List<Transform> children = new();

	public Transform parent { get; private set; }
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];

	public void SetParent(Transform value)
	{
		parent?.children.Remove(this);
		parent = value;
		value?.children.Add(this);
	}

	/// <summary>Follows a path of child names such as "a/b"; null when a name on it is missing.</summary>
	public Transform Find(string path) =>
		path.Split('/').Aggregate(this, (transform, name) => transform?.children.FirstOrDefault(child => child.gameObject.name == name));
}

public class Renderer : Component
{
	public Material[] sharedMaterials = { null };

	public Material sharedMaterial
	{
		get => sharedMaterials[0];
		set => sharedMaterials = new[] { value };
	}
}

public class MeshRenderer : Renderer
{
}

public class Mesh : Object
{
}

public class MeshFilter : Component
{
	public Mesh sharedMesh;
}

public class MeshCollider : Component
{
	public Mesh sharedMesh;
}

public class AudioClip : Object
{
}

public class AudioMixerGroup : Object
{
}

public class AudioSource : Component
{
	public AudioMixerGroup outputAudioMixerGroup;
}

public class Texture : Object
{
}

public class Texture2D : Texture
{
}

public class Shader : Object
{
	private static readonly Dictionary<string, Shader> shaders = new();

	/// <summary>
	/// An unknown name makes a new shader here, where Unity returns null.
	/// </summary>
	public static Shader Find(string name) =>
		shaders.TryGetValue(name, out var shader) ? shader : shaders[name] = new Shader { name = name };
}

public class Material : Object
{
	private readonly Dictionary<string, float> floats = new();
	private readonly Dictionary<string, Vector4> vectors = new();

	public Shader shader;
	public Texture mainTexture;

	public Material(Shader shader) => this.shader = shader;

	public Material(Material source)
	{
		name = source.name;
		shader = source.shader;
		mainTexture = source.mainTexture;
		floats = new(source.floats);
		vectors = new(source.vectors);
	}

	public void SetFloat(string property, float value) => floats[property] = value;
	public float GetFloat(string property) => floats.GetValueOrDefault(property);
	public void SetVector(string property, Vector4 value) => vectors[property] = value;
	public Vector4 GetVector(string property) => vectors.GetValueOrDefault(property);
}

public record struct Vector4(float x, float y, float z, float w)
{
	public static Vector4 zero => default;
}

/// <summary>
/// Reads the stand-in's own bundle format, a text with one line an asset: "name Texture2D", "name Material", or
/// "prefab/child/... Component..." that makes the prefab and the child path if they are new and adds the components.
/// Lines that begin with # are comments.
/// </summary>
public class AssetBundle : Object
{
	private readonly Dictionary<string, Object> assets = new();

	public static AssetBundle LoadFromStream(Stream stream)
	{
		var bundle = new AssetBundle();
		using var reader = new StreamReader(stream);
		for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
		{
			if (line.StartsWith('#')) continue;
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var types = words.Skip(1).Select(word => typeof(AssetBundle).Assembly.GetType(word) ?? typeof(AssetBundle).Assembly.GetType("UnityEngine." + word)).ToList();
			if (types[0] == typeof(Material) || types[0] == typeof(Texture2D))
			{
				Object asset = types[0] == typeof(Material) ? new Material(Shader.Find("Standard")) : new Texture2D();
				asset.name = words[0];
				bundle.assets[words[0]] = asset;
				continue;
			}
			var path = words[0].Split('/');
			if (!bundle.assets.ContainsKey(path[0]))
			{
				bundle.assets[path[0]] = new GameObject(path[0]);
			}
			var transform = ((GameObject)bundle.assets[path[0]]).transform;
			foreach (var name in path.Skip(1))
			{
				var child = transform.Find(name);
				if (child == null)
				{
					child = new GameObject(name).transform;
					child.SetParent(transform);
				}
				transform = child;
			}
			types.ForEach(type => transform.gameObject.AddComponent(type));
		}
		return bundle;
	}

	/// <summary>Null for a name the bundle lacks.</summary>
	public T LoadAsset<T>(string name) where T : Object => assets.GetValueOrDefault(name) as T;
}

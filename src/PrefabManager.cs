using UnityEngine;

namespace WhiteCastle;

/// <summary>Finds the game's prefabs by name and makes new ones known to the game.</summary>
public static class PrefabManager
{
	/// <summary>Inactive, so that clones made under it stay out of the world.</summary>
	public static readonly Transform root = MakeRoot();

	private static Transform MakeRoot()
	{
		var holder = new GameObject("WhiteCastlePrefabs");
		holder.SetActive(false);
		return holder.transform;
	}

	public static bool TryGetPrefab(string name, out GameObject prefab) => (prefab = ZNetScene.instance.GetPrefab(name)) != null;

	public static void Register(GameObject prefab) => ZNetScene.instance.m_prefabs.Add(prefab);
}

using System.Collections.Generic;
using System.Linq;

namespace WhiteCastle;

/// <summary>
/// An effect list named by prefab names. The names are looked up through PrefabManager by ResolveAll, once the game's
/// prefabs and the white vfx exist, and the prefabs found become its effects, in the given order.
/// </summary>
public class EffectListRef : EffectList
{
	private static readonly List<EffectListRef> lists = new();

	private readonly string[] names;

	public EffectListRef(string[] names)
	{
		this.names = names;
		lists.Add(this);
	}

	public static void ResolveAll()
	{
		foreach (var list in lists)
		{
			list.m_effectPrefabs = list.names
				.Select(name => PrefabManager.TryGetPrefab(name, out var prefab) ? new EffectData { m_prefab = prefab } : null)
				.Where(effect => effect != null)
				.ToArray();
		}
	}
}

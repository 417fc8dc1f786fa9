// ItemManager replacement: a small working stand-in for the item helper library, written from the plug-in's calls.
// When the game's item database wakes, every Item made so far goes into it and into the scene, with a recipe for
// each station it is crafted at, its cost resolved to the game's items by name.
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace ItemManager;

public enum CraftingTable
{
	StoneCutter
}

public class LocalizeKey(Action<string> set)
{
	public void English(string text) => set(text);
}

public class RequiredItemList
{
	internal readonly List<(string item, int amount, int amountPerLevel)> items = new();

	public void Add(string item, int amount, int amountPerLevel) => items.Add((item, amount, amountPerLevel));
}

public class CraftingStationList
{
	internal readonly List<(CraftingTable table, int level)> stations = new();

	public void Add(CraftingTable table, int level) => stations.Add((table, level));
}

public class Item
{
	private static readonly List<Item> items = new();
	private static readonly Dictionary<CraftingTable, string> stations = new()
	{
		[CraftingTable.StoneCutter] = "piece_stonecutter"
	};

	public readonly GameObject Prefab;
	public readonly LocalizeKey Name;
	public readonly LocalizeKey Description;
	public readonly RequiredItemList RequiredItems = new();
	public readonly CraftingStationList Crafting = new();
	public int CraftAmount = 1;

	static Item() => new Harmony("ItemManager")
		.Patch(AccessTools.Method(typeof(ObjectDB), "Awake"), prefix: new HarmonyMethod(typeof(Item), nameof(RegisterAll)));

	/// <summary>The item's name and description tokens get their English words through the game's localization.</summary>
	public Item(GameObject prefab, bool skipRegistering = false)
	{
		Prefab = prefab;
		var drop = prefab.GetComponent<ItemDrop>();
		Name = new(text => Localization.instance.AddWord(drop.m_itemData.m_shared.m_name, text));
		Description = new(text => Localization.instance.AddWord(drop.m_itemData.m_shared.m_description, text));
		if (!skipRegistering)
		{
			items.Add(this);
		}
	}

	/// <summary>Icon rendering is a renderer's work: this plain stand-in leaves the icon as it is.</summary>
	public void Snapshot(float lightIntensity = 1.3f)
	{
	}

	private static void RegisterAll(ObjectDB __instance)
	{
		foreach (var item in items)
		{
			__instance.m_items.Add(item.Prefab);
			ZNetScene.instance.m_prefabs.Add(item.Prefab);
			foreach (var (table, level) in item.Crafting.stations)
			{
				__instance.m_recipes.Add(new Recipe
				{
					m_item = item.Prefab.GetComponent<ItemDrop>(),
					m_amount = item.CraftAmount,
					m_craftingStation = ZNetScene.instance.GetPrefab(stations[table])?.GetComponent<CraftingStation>(),
					m_minStationLevel = level,
					m_resources = item.RequiredItems.items.Select(required => new Piece.Requirement
					{
						m_resItem = __instance.GetItemPrefab(required.item)?.GetComponent<ItemDrop>(),
						m_amount = required.amount,
						m_amountPerLevel = required.amountPerLevel
					}).ToArray()
				});
			}
		}
	}
}

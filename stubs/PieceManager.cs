// PieceManager replacement: a small working stand-in for the piece helper library, written from the plug-in's calls.
// When the game's item database wakes, every BuildPiece made so far goes into the scene and the hammer with its
// station and its cost resolved to the game's items, and every registered material gets the game's shader and values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace PieceManager;

public enum CraftingTable
{
	StoneCutter,
	BlackForge
}

public class LocalizeKey(Action<string> set)
{
	/// <summary>
	/// English writes the text straight into the piece's field in this stub, unlike the
	/// PieceManager library, which keeps the field's $ token and registers the text as its English
	/// translation.
	/// </summary>
	public void English(string text) => set(text);
}

public class Setting<T>(Action<T> set)
{
	public void Set(T value) => set(value);
}

public class RequiredItemList
{
	internal readonly List<(string item, int amount, bool recover)> items = new();

	public void Add(string item, int amount, bool recover) => items.Add((item, amount, recover));
}

public class BuildPiece
{
	private static readonly List<BuildPiece> pieces = new();
	private static readonly Dictionary<CraftingTable, string> stations = new()
	{
		[CraftingTable.StoneCutter] = "piece_stonecutter",
		[CraftingTable.BlackForge] = "blackforge"
	};

	private CraftingTable table;

	public readonly GameObject Prefab;
	public readonly LocalizeKey Name;
	public readonly LocalizeKey Description;
	public readonly Setting<string> Category;
	public readonly Setting<Piece.UsageTagFlags> Usage;
	public readonly Setting<CraftingTable> Crafting;
	public readonly RequiredItemList RequiredItems = new();

	static BuildPiece() => new Harmony("PieceManager")
		.Patch(AccessTools.Method(typeof(ObjectDB), "Awake"), postfix: new HarmonyMethod(typeof(BuildPiece), nameof(RegisterAll)));

	[MethodImpl(MethodImplOptions.NoInlining)]
	public BuildPiece(string assetBundleFileName, string prefabName, string folderName = "assets")
		: this(PiecePrefabManager.Load(Assembly.GetCallingAssembly(), assetBundleFileName, folderName).LoadAsset<GameObject>(prefabName))
	{
	}

	public BuildPiece(GameObject prefab)
	{
		Prefab = prefab;
		var piece = prefab.GetComponent<Piece>();
		Name = new(text => piece.m_name = text);
		Description = new(text => piece.m_description = text);
		Category = new(category => piece.m_category = category);
		Usage = new(usage => piece.m_usageTags = usage);
		Crafting = new(value => table = value);
		pieces.Add(this);
	}

	/// <summary>Icon rendering is a renderer's work: this plain stand-in leaves the icon as it is.</summary>
	public void Snapshot(float lightIntensity = 1.3f)
	{
	}

	private static void RegisterAll()
	{
		var scene = ZNetScene.instance;
		var hammer = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
		foreach (var buildPiece in pieces)
		{
			var piece = buildPiece.Prefab.GetComponent<Piece>();
			piece.m_craftingStation = scene.GetPrefab(stations[buildPiece.table])?.GetComponent<CraftingStation>();
			piece.m_resources = buildPiece.RequiredItems.items.Select(required => new Piece.Requirement
			{
				m_resItem = ObjectDB.instance.GetItemPrefab(required.item)?.GetComponent<ItemDrop>(),
				m_amount = required.amount,
				m_recover = required.recover
			}).ToArray();
			if (!scene.m_prefabs.Contains(buildPiece.Prefab))
			{
				scene.m_prefabs.Add(buildPiece.Prefab);
			}
			if (!hammer.m_pieces.Contains(buildPiece.Prefab))
			{
				hammer.m_pieces.Add(buildPiece.Prefab);
			}
		}
		MaterialReplacer.ApplyAll();
	}
}

public static class PiecePrefabManager
{
	private static readonly Dictionary<string, AssetBundle> bundles = new();

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets") =>
		Load(Assembly.GetCallingAssembly(), assetBundleFileName, folderName);

	/// <summary>The plug-in embeds its bundle as folder/file; it is read once and later calls share it.</summary>
	internal static AssetBundle Load(Assembly assembly, string file, string folder)
	{
		if (!bundles.TryGetValue(file, out var bundle))
		{
			var resource = assembly.GetManifestResourceNames().Single(name => name.EndsWith($"{folder}.{file}"));
			bundles[file] = bundle = AssetBundle.LoadFromStream(assembly.GetManifestResourceStream(resource));
		}
		return bundle;
	}
}

public static class MaterialReplacer
{
	public enum ShaderType
	{
		PieceShader
	}

	private static readonly Dictionary<ShaderType, string> shaders = new()
	{
		[ShaderType.PieceShader] = "Custom/Piece"
	};

	internal static readonly List<MaterialData> materials = new();

	internal static void ApplyAll()
	{
		foreach (var data in materials.Where(data => data.material != null))
		{
			data.material.shader = Shader.Find(shaders[data.shaderType]);
			foreach (var (property, value) in data.floatProps)
			{
				data.material.SetFloat(property, value);
			}
			foreach (var (property, value) in data.vectorProps)
			{
				data.material.SetVector(property, value);
			}
		}
	}
}

public class MaterialData
{
	public readonly Material material;
	public readonly MaterialReplacer.ShaderType shaderType;
	public readonly Dictionary<string, float> floatProps = new();
	public readonly Dictionary<string, Vector4> vectorProps = new();

	public MaterialData(Material material, MaterialReplacer.ShaderType shaderType)
	{
		this.material = material;
		this.shaderType = shaderType;
		MaterialReplacer.materials.Add(this);
	}
}

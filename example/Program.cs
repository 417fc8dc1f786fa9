// The example host: it does the host's part and no more. It makes the game's prefabs that the plug-in looks up, loads
// the plug-in through the loader stand-in, starts the game and prints what a player sees: the hammer's White Castle
// pieces with their stations and costs, and the White Marble recipe.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;

public static class Program
{
	private static readonly string[] blackPieces =
	{
		"blackmarble_1x1", "blackmarble_2x1x1", "blackmarble_2x2_enforced", "blackmarble_2x2x1", "blackmarble_2x2x2",
		"blackmarble_arch", "blackmarble_base_1", "blackmarble_base_2", "blackmarble_basecorner", "blackmarble_column_1",
		"blackmarble_column_2", "blackmarble_column_3", "blackmarble_floor", "blackmarble_floor_triangle",
		"blackmarble_out_1", "blackmarble_out_2", "blackmarble_outcorner", "blackmarble_slope_1x2",
		"blackmarble_slope_inverted_1x2", "blackmarble_stair", "blackmarble_tile_floor_1x1", "blackmarble_tile_floor_2x2",
		"blackmarble_tile_wall_1x1", "blackmarble_tile_wall_2x2", "blackmarble_tile_wall_2x4", "blackmarble_tip"
	};

	private static readonly string[] effects =
	{
		"vfx_Place_stone_wall_2x1", "sfx_build_hammer_stone", "sfx_rock_destroyed", "sfx_rock_hit", "vfx_Place_wood_pole",
		"sfx_build_hammer_metal", "sfx_metal_blocked", "vfx_HitSparks", "sfx_fader_bell"
	};

	public static void Main()
	{
		// The game object stays inactive while the plug-in loads, so the plug-in's registrations
		// are in place before SetActive wakes ZNetScene and ObjectDB. The piece helper's postfix
		// on ObjectDB.Awake then adds the pieces to the scene and the hammer.
		var game = MakeGame();
		PluginLoader.Load(Path.Combine(AppContext.BaseDirectory, "WhiteCastle.dll"));
		game.SetActive(true);

		var db = ObjectDB.instance;
		Console.WriteLine("Hammer, category White Castle:");
		// Reads the pieces back from the hammer's build table and keeps those whose category is
		// White Castle. The host's black pieces are never put in the hammer here.
		foreach (var piece in db.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces
			.Select(prefab => prefab.GetComponent<Piece>()).Where(piece => piece.m_category == "White Castle"))
		{
			Console.WriteLine($"  {piece.m_name}, at {piece.m_craftingStation.gameObject.name}: {Cost(piece.m_resources)}");
		}
		foreach (var recipe in db.m_recipes)
		{
			// Item names are tokens such as $item_blackmarble, so each one is localized before it
			// is printed.
			var name = Localization.instance.Localize(recipe.m_item.m_itemData.m_shared.m_name);
			Console.WriteLine($"{recipe.m_craftingStation.gameObject.name} level {recipe.m_minStationLevel}: {name} x{recipe.m_amount} from {Cost(recipe.m_resources)}");
		}
	}

	/// <summary>
	/// Joins each requirement as its amount and item prefab name, so 2 BlackMarble and 1 Gold give
	/// "2 BlackMarble + 1 Gold"; an empty array gives an empty string.
	/// </summary>
	public static string Cost(Piece.Requirement[] resources) =>
		string.Join(" + ", resources.Select(resource => $"{resource.m_amount} {resource.m_resItem.gameObject.name}"));

	/// <summary>The game's object, inactive until the host starts the game: the scene with its prefabs, then the item database.</summary>
	public static GameObject MakeGame()
	{
		var game = new GameObject("_GameMain");
		// The object is deactivated before any component is added, so in Unity their Awake waits
		// until the host activates the game after loading the plug-in.
		game.SetActive(false);
		var scene = game.AddComponent<ZNetScene>().m_prefabs;
		var db = game.AddComponent<ObjectDB>();

		// Makes an item prefab known to both the scene and the item database, so lookups by name
		// find it through either one.
		ItemDrop Item(string name)
		{
			var item = Prefab(name).AddComponent<ItemDrop>();
			scene.Add(item.gameObject);
			db.m_items.Add(item.gameObject);
			return item;
		}
		var blackMarble = Item("BlackMarble");
		// BlackMarble gets a name token and a model material, and the tests check that both stay
		// unchanged after the plug-in makes its white marble.
		blackMarble.m_itemData.m_shared.m_name = "$item_blackmarble";
		Child<MeshRenderer>(blackMarble.gameObject, "model").sharedMaterial = Material("blackmarble");
		var gold = Item("Gold");
		var coal = Item("Coal");
		Item("AncientCoin");
		// The hammer starts with an empty build table, and the piece helper fills it when ObjectDB
		// wakes.
		Item("Hammer").m_itemData.m_shared.m_buildPieces = new PieceTable();

		// The piece helper maps its StoneCutter and BlackForge tables to these station prefabs by
		// name.
		scene.Add(Prefab("piece_stonecutter", typeof(CraftingStation)));
		scene.Add(Prefab("blackforge", typeof(CraftingStation)));
		// The effects are bare objects, present only so that lookups by name succeed.
		scene.AddRange(effects.Select(name => Prefab(name)));
		foreach (var name in new[] { "vfx_MarbleDestroyed", "vfx_MarbleHit" })
		{
			var vfx = Prefab(name);
			// The marble effects carry their material on a child named particles, which the tests
			// read back.
			Child<MeshRenderer>(vfx, "particles").sharedMaterial = Material("vfx_marble");
			scene.Add(vfx);
		}

		var marbles = new[] { Material("blackmarble"), Material("blackmarble_worn"), Material("blackmarble_movable") };
		var trim = Material("gold_trim");
		// Each black piece gets a BlackMarble and Gold cost and three renderer children. For i =
		// 12 (blackmarble_floor) the cost is 2 + 12 % 5 = 4 BlackMarble and the model material is
		// marbles[12 % 3], plain blackmarble.
		for (var i = 0; i < blackPieces.Length; i++)
		{
			var prefab = Prefab(blackPieces[i], typeof(WearNTear));
			prefab.AddComponent<Piece>().m_resources = new[]
			{
				new Piece.Requirement { m_resItem = blackMarble, m_amount = 2 + i % 5 },
				new Piece.Requirement { m_resItem = gold, m_amount = 1 }
			};
			Child<MeshRenderer>(prefab, "model").sharedMaterial = marbles[i % 3];
			Child<MeshRenderer>(prefab, "worn").sharedMaterial = marbles[1];
			Child<MeshRenderer>(prefab, "trim").sharedMaterial = trim;
			// The worn child is made inactive, so only searches that include inactive children
			// find its renderer.
			prefab.transform.Find("worn").gameObject.SetActive(false);
			scene.Add(prefab);
		}

		// The plain fire pit supplies the snow melter, its interval, the firework items and the
		// fire prefab that the brazier test compares against.
		var firePit = Prefab("fire_pit");
		var fire = firePit.AddComponent<Fireplace>();
		fire.m_snowMelter = Prefab("snow_melter");
		fire.m_snowMelterInterval = 2;
		fire.m_fireworkItemList = new[] { coal };
		fire.m_firePrefab = Prefab("fire");
		scene.Add(firePit);

		// This firepit supplies the fuel settings, meshes, materials and fire sound that the
		// brazier test expects to find shared at the same child paths.
		var mistlands = Prefab("Morkhalla_firepit");
		var fuel = mistlands.AddComponent<Fireplace>();
		fuel.m_fuelItem = coal;
		fuel.m_fuelAddedEffects = new EffectList();
		Child<MeshFilter>(mistlands, "New/model").sharedMesh = new Mesh { name = "coals" };
		// This call reaches the same New/model child as the line before, because Child only
		// creates children that are missing.
		Child<MeshRenderer>(mistlands, "New/model").sharedMaterial = Material("coals");
		Child<MeshCollider>(mistlands, "New/collider").sharedMesh = new Mesh { name = "coals_collider" };
		Child<ZSFX>(mistlands, "_enabled_high/sfx_fire_loop").m_audioClips = new[] { new AudioClip { name = "fire_loop" } };
		Child<AudioSource>(mistlands, "_enabled_high/sfx_fire_loop").outputAudioMixerGroup = new AudioMixerGroup { name = "SFX" };
		Child<MeshRenderer>(mistlands, "_enabled_high/Particles/flames").sharedMaterial = Material("flames");
		Child<MeshRenderer>(mistlands, "_enabled_high/Particles/sparks").sharedMaterial = Material("sparks");
		Child<MeshRenderer>(mistlands, "_enabled_low/smok_small").sharedMaterial = Material("smoke");
		scene.Add(mistlands);
		return game;
	}

	private static GameObject Prefab(string name, params Type[] components)
	{
		var prefab = new GameObject(name);
		// With no types given, the result is a bare named GameObject.
		Array.ForEach(components, type => prefab.AddComponent(type));
		return prefab;
	}

	/// <summary>
	/// Every call makes a new material, so two materials with the same name are never the same
	/// instance.
	/// </summary>
	private static Material Material(string name) => new(Shader.Find("Standard")) { name = name };

	/// <summary>Adds a component on the child at path, making the children on the path that are missing.</summary>
	private static T Child<T>(GameObject prefab, string path) where T : Component
	{
		var transform = prefab.transform;
		// The path is walked one segment at a time, so "a/b/c" creates at most three children.
		// AddComponent always adds a new component, even if the child already has one of that
		// type.
		foreach (var name in path.Split('/'))
		{
			var child = transform.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.SetParent(transform);
			}
			transform = child;
		}
		return transform.gameObject.AddComponent<T>();
	}
}

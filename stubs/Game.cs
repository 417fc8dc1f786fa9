// Game stand-in: a plain replacement for the game's types that the plug-in and the replacements in stubs/ call,
// with only the members they use. It holds data (the scene's prefabs, the item database, pieces, effects) and runs
// no game: its scene and item database wake when the host activates their object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Piece : MonoBehaviour
{
	[Flags]
	public enum UsageTagFlags
	{
		None = 0,
		UsableFromBoth = 1,
		Bell = 2,
		Fireplace = 4
	}

	public class Requirement
	{
		public ItemDrop m_resItem;
		public int m_amount;
		public int m_amountPerLevel;
		public bool m_recover;
	}

	public string m_name = "";
	public string m_description = "";
	public string m_category;
	public UsageTagFlags m_usageTags;
	public CraftingStation m_craftingStation;
	public Requirement[] m_resources = new Requirement[0];
	public EffectList m_placeEffect = new();
}

public class WearNTear : MonoBehaviour
{
	public enum MaterialType
	{
		Wood,
		Stone,
		Metal,
		HardToBreak
	}

	public EffectList m_destroyedEffect = new();
	public EffectList m_hitEffect = new();
	public MaterialType m_materialType;
	public float m_health;
}

public class EffectList
{
	public class EffectData
	{
		public GameObject m_prefab;
	}

	public EffectData[] m_effectPrefabs = new EffectData[0];
}

public class ZNetView : MonoBehaviour
{
	public static bool m_forceDisableInit;
}

public class ZSFX : MonoBehaviour
{
	public AudioClip[] m_audioClips = new AudioClip[0];
}

public class Fireplace : MonoBehaviour
{
	public ItemDrop m_fuelItem;
	public EffectList m_fuelAddedEffects = new();
	public GameObject m_snowMelter;
	public float m_snowMelterInterval;
	public ItemDrop[] m_fireworkItemList = new ItemDrop[0];
	public GameObject m_firePrefab;
}

public class Bell : MonoBehaviour
{
}

public class CraftingStation : MonoBehaviour
{
}

public class PieceTable
{
	public List<GameObject> m_pieces = new();
}

public class ItemDrop : MonoBehaviour
{
	// Structs, so that a copied item carries its own data, as the engine copies an item's serialized data.
	public struct ItemData
	{
		public struct SharedData
		{
			public string m_name;
			public string m_description;
			public PieceTable m_buildPieces;
		}

		public SharedData m_shared;
	}

	public ItemData m_itemData;
}

public class Recipe
{
	public ItemDrop m_item;
	public int m_amount;
	public CraftingStation m_craftingStation;
	public int m_minStationLevel;
	public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

/// <summary>The scene: every prefab the game knows, found by name.</summary>
public class ZNetScene : MonoBehaviour
{
	public static ZNetScene instance;

	public List<GameObject> m_prefabs = new();

	private void Awake() => instance = this;

	public GameObject GetPrefab(string name) => m_prefabs.Find(prefab => prefab.name == name);
}

/// <summary>The item database: the items and their recipes.</summary>
public class ObjectDB : MonoBehaviour
{
	public static ObjectDB instance;

	public List<GameObject> m_items = new();
	public List<Recipe> m_recipes = new();

	private void Awake() => instance = this;

	public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

public class Localization
{
	public static readonly Localization instance = new();

	private readonly Dictionary<string, string> words = new();

	public void AddWord(string key, string word) => words[key] = word;

	/// <summary>The English word for a token, or the text itself when it is no known token.</summary>
	public string Localize(string text) => words.GetValueOrDefault(text, text);
}

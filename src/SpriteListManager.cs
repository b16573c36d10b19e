/*
 * Serves sprites by name from a dictionary that Start fills from six inspector lists. It runs as a
 * singleton that persists across scenes, and later copies destroy themselves. Character, shop and
 * icon lookups put a fixed prefix before the key. Rank lookups map places 1 to 3 to named icons,
 * and a missing name is logged and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteListManager : MonoBehaviour 
{
	static SpriteListManager instance;

	public Sprite noPicSprite;

	public List<Sprite> spriteList = new List<Sprite>();
	public List<Sprite> spriteShopList = new List<Sprite>();
	public List<Sprite> spriteCharactersList = new List<Sprite>();
	public List<Sprite> spriteRankList = new List<Sprite>();
	public List<Sprite> spriteAvatarList = new List<Sprite>();
	public List<Sprite> spriteCharacterIconsList = new List<Sprite>();

	Dictionary<string, Sprite> dictNameToSpr = new Dictionary<string, Sprite>();

	public static SpriteListManager Instance
	{
		get
		{
			return instance;
		}
	}

	private void Awake() 
	{
		if(Instance == null)
		{
            instance = this;
            DontDestroyOnLoad(gameObject);
		}

		else
		{
            Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () 
	{
		foreach (var item in spriteList) 
		{
			// Dictionary.Add throws on a repeated key, so each sprite name must be unique across
			// all six lists.
			dictNameToSpr.Add(item.name, item);	
		}

		foreach (var item in spriteShopList) 
		{
			dictNameToSpr.Add(item.name, item);	
		}

		foreach (var item in spriteCharactersList) 
		{
			dictNameToSpr.Add(item.name, item);	
		}

		foreach (var item in spriteRankList) 
		{
			dictNameToSpr.Add(item.name, item);	
		}

		foreach (var item in spriteAvatarList) 
		{
			dictNameToSpr.Add(item.name, item);	
		}

		foreach (var item in spriteCharacterIconsList) 
		{
			dictNameToSpr.Add(item.name, item);	
		}
	}

	public Sprite GetSprite(string name)
    {
		// A lookup made before Start has filled the dictionary finds nothing and returns null.
		if (!dictNameToSpr.ContainsKey(name)) {
			Debug.Log("null sprite name:"+ name);
			return null;
		}

		return dictNameToSpr[name];
    }

	public Sprite GetSpriteCharacter(string id)
    {
		// An id of "3", for example, looks up "Character_3".
		return GetSprite("Character_" + id);
    }

	public Sprite GetSpriteRank(int rank)
	{
		switch (rank)
		{
			case 1:
				return GetSprite("icon_firstPlace");
			case 2:
        		return GetSprite("icon_seccondPlace");
			case 3:
        		return GetSprite("icon_thirdPlace");
			// Ranks other than 1 to 3 return null without logging.
			default:
				return null;
		}
	}

	public Sprite GetSpriteShop(string id)
	{
		return GetSprite("Shop_" + id);
	}

	public Sprite GetCharacterIcon(string key)
	{
		return GetSprite("Icon_" + key);
	}
}

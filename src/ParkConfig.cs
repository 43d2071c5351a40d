/*
 * Loads per-level park settings from JSON into ParkConfigItem records keyed by level. It answers
 * lookups for one level, for the list of areas from level 1 up to a given level, and for the motor
 * limit at the player's current level. Paired fields are stored as "a;b" strings and split on ';',
 * and the gift field separates its entries with '|'.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using Miroza.Config;

public class ParkConfig : IConfig 
{
	/// <summary>
	/// Keyed by the parsed "level" field.
	/// </summary>
	public Dictionary<int, ParkConfigItem> _items = new Dictionary<int, ParkConfigItem>();

	public static ParkConfig Instance
	{
		get
		{
			return ConfigUtils.GetConfig<ParkConfig>();
		}
	}

	public ParkConfigItem Get(int index)
	{
		if(_items.ContainsKey(index))
		{
			return _items[index];
		}
		return default(ParkConfigItem);
	}

	public void Fill(string jsonstr)
	{
		JsonData jd = JsonMapper.ToObject(jsonstr);
		foreach(string key in jd.Keys)
		{
			var itemjd = jd[key];
			ParkConfigItem item = new ParkConfigItem();
			item._level = int.Parse(itemjd.TryGetString("level"));
			item._levelUpGift = GetLevelUpGiftByString(itemjd.TryGetString("propAndNumber"));
			item._motorUpperLimit = int.Parse(itemjd.TryGetString("motorNumber"));
			item._levelUpDemandScore = int.Parse(itemjd.TryGetString("score"));
			// "odAndId" holds outer and inner radius, so "12.5;4" gives 12.5 and 4. A value
			// without ';' makes index [1] throw.
			item._externalRadius = float.Parse(itemjd.TryGetString("odAndId").Split(';')[0], CultureInfo.InvariantCulture);
			item._internalRadius = float.Parse(itemjd.TryGetString("odAndId").Split(';')[1], CultureInfo.InvariantCulture);
			// "angle" holds the start and end angles in the same "a;b" form.
			item._startAngle = float.Parse(itemjd.TryGetString("angle").Split(';')[0], CultureInfo.InvariantCulture);
			item._endAngle = float.Parse(itemjd.TryGetString("angle").Split(';')[1], CultureInfo.InvariantCulture);

			// Add throws on a repeated level.
			_items.Add(item._level, item);
		}
	}

	/// <summary>
	/// Parses "id;count|id;count" into pairs, so "3;10|5;2" gives (3,10) and (5,2). A null or empty
	/// string returns null rather than an empty list.
	/// </summary>
	public List<StructUtils.Tuple<int, int>> GetLevelUpGiftByString(string str)
	{
		if(string.IsNullOrEmpty(str))
		{
			return null;
		}
		List<StructUtils.Tuple<int, int>> retlist = new List<StructUtils.Tuple<int, int>> ();
		var strines = str.Split('|');
		for(int i = 0; i < strines.Length; i++)
		{
			string[] temp = strines [i].Split (';');
			StructUtils.Tuple<int, int> ret = new StructUtils.Tuple<int, int> (int.Parse (temp [0]), int.Parse (temp [1]));
			retlist.Add (ret);
		}
		return retlist;
	}

	public List<ParkConfigItem> GetAreaList(int level)
	{
		// The level is clamped to 1..13, so 0 returns only level 1 and 20 returns levels 1 to 13.
		// Every level up to the clamped value needs a record, or the indexer throws.
		level = Mathf.Clamp (level, 1, 13);
		List<ParkConfigItem> list = new List<ParkConfigItem> ();
		for(int i = 1; i <= level; i++)
		{
			list.Add (_items [i]);
		}
		return list;
	}

    /// <summary>
    /// Reads the motor limit for the level held in ExploreDataBase.Instance.Level, going through
    /// Get.
    /// </summary>
    public int GetCurrentMaxMotorCount()
    {
        return Get(ExploreDataBase.Instance.Level)._motorUpperLimit;
    }
}

/*
 * Loads building definitions from a JSON object whose values are records of string fields,
 * converts each record into a BuildingConfigItem keyed by its id field, and serves them by id. The
 * shared instance comes from ConfigUtils.GetConfig, and Get finds items only after Fill has run.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System.Globalization;
using Miroza.Config;

public class BuildingConfig : IConfig
{
	/// <summary>
	/// Keyed by the parsed "id" field, not by the JSON key that holds each record.
	/// </summary>
	public Dictionary<int, BuildingConfigItem> _items = new Dictionary<int, BuildingConfigItem> ();

	public static BuildingConfig Instance
	{
		get
		{
			return ConfigUtils.GetConfig<BuildingConfig>();
		}
	}

	public void Fill(string jsonstr)
	{
		JsonData jd = JsonMapper.ToObject(jsonstr);
		foreach(string key in jd.Keys)
		{
			var itemjd = jd[key];
			BuildingConfigItem item = new BuildingConfigItem();
			// Every field is read as a string and then parsed, so a non-numeric value makes Parse
			// throw, and items added earlier in the loop stay in the dictionary.
			int _id = int.Parse(itemjd.TryGetString("id"));
			item._id = _id;
			item._name = itemjd.TryGetString("buildName");
			item._buildingType = (BuildType)int.Parse(itemjd.TryGetString("type"));
			item._bestScore = int.Parse(itemjd.TryGetString("score"));
			item._normalScore = int.Parse(itemjd.TryGetString("score2"));
			item._minSpeed = int.Parse(itemjd.TryGetString("Speed1"));
			item._bestSpeedLow = int.Parse(itemjd.TryGetString("Speed2"));
			item._bestSpeedUpp = int.Parse(itemjd.TryGetString("Speed3"));
			item._maxSpeed = int.Parse(itemjd.TryGetString("Speed4"));
			item._direction = int.Parse (itemjd.TryGetString ("direction"));
			// Invariant culture parses "0.5" with a dot as the decimal separator whatever the
			// device locale.
			item._radius = float.Parse (itemjd.TryGetString ("radius"), CultureInfo.InvariantCulture);
			item._high = int.Parse (itemjd.TryGetString ("high"));
			item._giftWeight = int.Parse(itemjd.TryGetString("weight"));
			item._speedCe = float.Parse (itemjd.TryGetString ("speedCe"), CultureInfo.InvariantCulture);
			// Add throws on a repeated id, so ids must be unique across records.
			_items.Add(_id, item);
		}
	}

	public BuildingConfigItem Get(int index)
	{
		if(_items.ContainsKey(index))
			return _items[index];
		// An unknown id returns an empty item, since the item type is a struct.
		return default(BuildingConfigItem);
	}
}

/*
 * Plain data structs for park levels, play entries, level progress and step points and their art,
 * holding config or save values as public fields with no behaviour.
 */
using System.Collections.Generic;

public struct ParkConfigItem
{
	public int _level;
	/// <summary>
	/// Null in a default-constructed struct, and since the struct is copied by value, every copy
	/// still shares this one list instance.
	/// </summary>
	public List<StructUtils.Tuple<int, int>> _levelUpGift;
	public int _motorUpperLimit;
	public int _levelUpDemandScore;
	public float _internalRadius;
	public float _externalRadius;
	public float _startAngle;
	public float _endAngle;
}

public struct PlayConfigItem
{
	public int id;
	public string name;
	public string res;
	public int count;
	public bool showStar;
}

public struct PlayLevelData
{
	public string Id;
	public bool IsFinish;
	public int Rank;
	public string RecordData;
	public int IsFinishTutorial;
}

public struct StepArtConfigItem
{
	public int id;
	public float rotateSpeed;
	public int relatedPoint;
	public int modelId;
	public float modelScale;
}

public struct StepPointConfigItem
{
	public int id;
	public int nextId;
	public string model;
	public string icon;
	/// <summary>
	/// A default item reads as StepPointType.Empty, because that member is 0.
	/// </summary>
	public StepPointType stepPointType;
	public int belong;
	public string param;
	public string name;
	public int highestScore;
	public int rate;
	public int score;
	public string wiki;
	public string dialog;
	public bool isTerminal;
}

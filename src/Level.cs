/// <summary>
/// Play levels; level_N is GearLevelConfig id N. Free is the free build, which has no config row.
/// </summary>
public enum Level
{
	Free = -1,
	level_0 = 0,
	level_1 = 1,
	level_2 = 2,
	level_3 = 3,
	level_4 = 4,
	level_5 = 5,
	level_6 = 6,
	level_7 = 7,
	level_8 = 8,
	level_9 = 9,
	level_10 = 10,
	level_11 = 11,
}

public static class GameLevelConstData
{
	/// <summary>
	/// Named play levels; each value is the level's number (see Level).
	/// </summary>
	public enum LevelID
	{
		XinShouGuan = 1,
		CunZhuang = 2,
		BoLanCheng = 3,
		BoLan_Full = 5,
		Nongchang = 6,
		Nongchang_Ice = 7,
		CunZhuang_add = 9,
		Widthroad = 11,
	}
}

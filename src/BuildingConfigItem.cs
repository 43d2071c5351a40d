/// <summary>
/// One row of BuildingConfig. A struct, so an unknown id gives an empty row with id 0.
/// </summary>
public struct BuildingConfigItem
{
	public int _id;
	public string _name;
	public BuildType _buildingType;
	public int _bestScore;
	public int _normalScore;
	public int _minSpeed;
	public int _bestSpeedLow;
	public int _bestSpeedUpp;
	public int _maxSpeed;
	public int _direction;
	public float _radius;
	public int _high;
	public int _giftWeight;
	public float _speedCe;
}

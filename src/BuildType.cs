/// <summary>
/// The building table's "type" column. Create and FUN are other names for Building: the axle-driven
/// kind that animates and scores. 0 is neither, so an empty BuildingConfigItem is no decoration.
/// </summary>
public enum BuildType
{
	Building = 1,
	Create = Building,
	FUN = Building,
	Decorate = 2,
}

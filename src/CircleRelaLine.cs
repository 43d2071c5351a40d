/// <summary>
/// How a circle lies against a line: apart from it, touching it, or crossing it.
/// </summary>
public enum CircleRelaLine
{
	Leave = 0,
	Tangent = 1,
	Intersect = 2,
}

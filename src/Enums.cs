/// <summary>
/// Small state and kind enums; where a Count member ends the list, its value equals the number of
/// members before it.
/// </summary>
public enum GearObjType
{
	None = 0,
	GearWheel = 1,
	GearAxis = 2,
	GearMotor = 3,
	GearSpring = 4,
	EscapeWheel = 5,
	EscapeReleaseCatch = 6,
	EscapePendulum = 7,
	GearPointer = 8,
}

public enum IMGFormat
{
	Tga = 0,
	Jpg = 1,
}

public enum Language
{
	English = 0,
	Chinese = 1,
	LanguageCount = 2,
}

public enum ModuleExecuteType
{
	Click = 0,
	MoveDone = 1,
	EnterButton = 2,
}

internal enum Operation
{
	Add = 0,
	Sub = 1,
	Count = 2,
}

public enum ShareType
{
	Play1 = 0,
	Play2 = 1,
	Play3 = 2,
	ExploreFree = 3,
}

public enum StepPointState
{
	/// <summary>
	/// Zero, so an unset StepPointState field reads as Unpass.
	/// </summary>
	Unpass = 0,
	Pass = 1,
	Ready = 2,
	Finish = 3,
}

public enum StepPointType
{
	Empty = 0,
	Start = 1,
	Play = 2,
	Explore = 3,
	Class = 4,
	Wiki = 5,
	Test = 6,
	Box = 7,
}

/// <summary>
/// Option enums and one context struct for deformation and modifier settings: axes and axis
/// combinations, colour and weight channels, falloff, interpolation and repeat modes, integrators,
/// job kinds, and material or rubber presets. Every enum here starts at 0, so an unset field of any
/// of these types takes the first member.
/// </summary>
public enum MegaAffect
{
	X = 0,
	Y = 1,
	Z = 2,
	XY = 3,
	XZ = 4,
	YZ = 5,
	XYZ = 6,
	/// <summary>
	/// Comes after all seven single and combined axis choices, so None is the highest value.
	/// </summary>
	None = 7,
}

public enum MegaAlter
{
	Offset = 0,
	Scale = 1,
	Both = 2,
}

public enum MegaAxis
{
	/// <summary>
	/// Values 0 to 2 match the component order of the Vector3 indexer.
	/// </summary>
	X = 0,
	Y = 1,
	Z = 2,
}

public enum MegaBlendAnimMode
{
	Replace = 0,
	Additive = 1,
}

public enum MegaChannel
{
	Red = 0,
	Green = 1,
	Blue = 2,
	Alpha = 3,
}

public enum MegaDeformType
{
	Old = 0,
	RayCast = 1,
	NearPoint = 2,
}

public enum MegaEffectAxis
{
	X = 0,
	Y = 1,
	XY = 2,
}

public enum MegaFallOff
{
	Gauss = 0,
	Linear = 1,
	Point = 2,
}

public enum MegaHandleType
{
	Position = 0,
	Free = 1,
}

public enum MegaHoseSmooth
{
	SMOOTHALL = 0,
	SMOOTHNONE = 1,
	SMOOTHSIDES = 2,
	SMOOTHSEGS = 3,
}

public enum MegaHoseType
{
	Round = 0,
	Rectangle = 1,
	DSection = 2,
}

public enum MegaIntegrator
{
	Euler = 0,
	Verlet = 1,
	VerletTimeCorrected = 2,
	MidPoint = 3,
}

public enum MegaInterpMethod
{
	None = 0,
	Linear = 1,
	Bez = 2,
}

public enum MegaJobType
{
	Modifier = 0,
	FaceNormalCalc = 1,
	VertexNormalCalc = 2,
	FaceTangentCalc = 3,
	VertexTangentCalc = 4,
}

public enum MegaLinkSrc
{
	Position = 0,
	LocalPosition = 1,
	Rotation = 2,
	LocalRotation = 3,
	Scale = 4,
	DotRotation = 5,
	Angle = 6,
	RotationXY = 7,
	RotationXZ = 8,
	RotationYZ = 9,
}

public enum MegaMeltMat
{
	Ice = 0,
	Glass = 1,
	Jelly = 2,
	Plastic = 3,
	Custom = 4,
}

/// <summary>
/// A value type: Offset, a Vector3, is copied along with the struct, while go refers to the same
/// GameObject in every copy.
/// </summary>
public struct MegaModContext
{
	public MegaBox3 bbox;
	public UnityEngine.Vector3 Offset;
	public MegaModifiers mod;
	public UnityEngine.GameObject go;
}

public enum MegaMorphAnimType
{
	Bezier = 0,
	Hermite = 1,
}

public enum MegaNormType
{
	Normals = 0,
	Vertices = 1,
	Average = 2,
}

public enum MegaNormalMethod
{
	Unity = 0,
	Mega = 1,
}

public enum MegaPaintMode
{
	Add = 0,
	Subtract = 1,
	Set = 2,
	Multiply = 3,
}

public enum MegaRepeatMode
{
	Loop = 0,
	Clamp = 1,
	PingPong = 2,
}

public enum MegaRubberType
{
	Custom = 0,
	SoftRubber = 1,
	HardRubber = 2,
	Jelly = 3,
	SoftLatex = 4,
}

public enum MegaShapeEase
{
	Linear = 0,
	Sine = 1,
}

public enum MegaVolumeType
{
	Box = 0,
	Sphere = 1,
}

public enum MegaWeightChannel
{
	Red = 0,
	Green = 1,
	Blue = 2,
	Alpha = 3,
	/// <summary>
	/// Shares values 0 to 3 with MegaChannel and adds None as 4.
	/// </summary>
	None = 4,
}

public enum MeshShapeType
{
	Fill = 0,
	Tube = 1,
	Box = 2,
	Ribbon = 3,
}

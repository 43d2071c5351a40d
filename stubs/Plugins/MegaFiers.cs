// Stand-in for the MegaFiers plug-in's MegaBox3 and MegaModifiers, named only by the field types of
// src/MegaTypes.cs' MegaModContext (nothing deforms a mesh here).
using UnityEngine;

public class MegaBox3
{
}

public class MegaModifiers : MonoBehaviour
{
}

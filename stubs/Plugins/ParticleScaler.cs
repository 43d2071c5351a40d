// Stand-in for the ParticleScaler plug-in script (no particles drawn): holds the scale it is given.
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
    public float particleScale = 1f;
}

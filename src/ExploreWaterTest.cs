using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with no behaviour of its own.
/// </summary>
public class ExploreWaterTest : MonoBehaviour
{

	// Use this for initialization
	private void Start()
    {
		
	}
}

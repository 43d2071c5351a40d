/*
 * A MonoBehaviour whose Start and Update methods are both empty.
 */
using UnityEngine;

public class TipBallUIAnimationNode : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}

/*
 * A component that only holds one public alpha value, with no behavior of its own.
 */
using UnityEngine;

public class UIAlphaLimit : MonoBehaviour
{
    public float m_Alpha;
}

/*
 * Jitters this object's local position randomly for a set time after Shake is called, with the
 * amplitude falling linearly to zero, then resets it to zero.
 */
using System;
using UnityEngine;

public class ModuleCameraShake : MonoBehaviour {

    public static ModuleCameraShake Instance;
    public float m_ShakeRange = 1.0f;
    public float m_ShakeLength = 3;

    private bool m_Shaking;
    private float m_Timer;

    private void Start() {
        m_Shaking = false;
        m_Timer = 0;
        Instance = this;
    }

    private void OnDestroy() {
        Instance = null;
    }

    private void Update() {
        if (m_Shaking) {
            m_Timer += Time.deltaTime;
            if (m_Timer >= m_ShakeLength) {
                m_Shaking = false;
                transform.localPosition = Vector3.zero;
                return;
            }

            // Halfway through the shake this is 0.5, so offsets stay within half of m_ShakeRange.
            float attenuation = 1 - m_Timer / m_ShakeLength;
            transform.localPosition = UnityEngine.Random.insideUnitSphere * m_ShakeRange * attenuation;
        }
    }

    public void Shake() {
        if (!m_Shaking) {
            m_Shaking = true;
            m_Timer = 0;
        }
    }
}

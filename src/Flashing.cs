/*
 * Pulses the colour of every _Color material under the object between two colours each frame,
 * remembering originals so StopFlashing can put them back before the component removes itself. The
 * static helpers fetch or add the component on a GameObject first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Flashing : MonoBehaviour
{
    public Color m_StartColor;
    public Color m_EndColor;
    public float m_Duration;
    bool m_Flashing;

    const float doublePI = 6.2831855f;


    /// <summary>
    /// Keys are the material instances returned by Renderer.materials, values their colour before
    /// flashing.
    /// </summary>
    Dictionary<Material, Color> m_OriginColor = new Dictionary<Material, Color>();

    // Update is called once per frame
    void Update()
    {
        if (m_Flashing)
        {
            foreach (var item in m_OriginColor.Keys)
            {
                // The blend factor 0.5 sin(2πt·m_Duration) + 0.5 swings between 0 and 1, so
                // m_Duration is cycles per second: 2 gives a full pulse every 0.5 s, on unscaled
                // real time.
                item.color = Color.Lerp(m_StartColor, m_EndColor, 0.5f * Mathf.Sin(Time.realtimeSinceStartup * m_Duration * doublePI) + 0.5F);
            }
        }
    }

    /// <summary>
    /// 开始闪动
    /// </summary>
    /// <param name="start"> 渐变的起始颜色</param>
    /// <param name="end"> 渐变的终止颜色</param>
    public void StartFlashing(Color start, Color end, float duration)
    {
        // Restoring and clearing first keeps a second start from recording the flashing colour as the original.
        foreach (var item in m_OriginColor.Keys)
        {
            item.color = m_OriginColor[item];
        }
        m_OriginColor.Clear();
        var main = transform.GetComponentsInChildren<MeshRenderer>();
        foreach (var item in main)
        {
            foreach (var mat in item.materials)
            {
                // Materials without _Color are skipped, so they are neither tinted nor restored.
                if (mat.HasProperty("_Color"))
                {
                    m_OriginColor.Add(mat, mat.color);
                }
            }
        }
        m_StartColor = start;
        m_EndColor = end;
        m_Duration = duration;
        m_Flashing = true;
    }

    /// <summary>
    /// 停止闪动
    /// </summary>
    public void StopFlashing()
    {
        m_Flashing = false;
        foreach (var item in m_OriginColor.Keys)
        {
            item.color = m_OriginColor[item];
        }
        m_OriginColor.Clear();
        // Removes the component after the colours are restored, so Stop on an object without one
        // adds and then removes it.
        Destroy(this);
    }

    public static void StartFlashing(GameObject go, Color start, Color end, float duration)
    {
        Flashing flash = null;
        if (null == go.GetComponent<Flashing>())
        {
            flash = go.AddComponent<Flashing>();
        }
        else
        {
            flash = go.GetComponent<Flashing>();
        }

        flash.StartFlashing(start, end, duration);
    }

    public static void Stop(GameObject go)
    {
        Flashing flash = null;
        if (null == go.GetComponent<Flashing>())
        {
            flash = go.AddComponent<Flashing>();
        }
        else
        {
            flash = go.GetComponent<Flashing>();
        }

        flash.StopFlashing();
    }
}

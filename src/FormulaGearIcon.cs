/*
 * Places one formula UI element under a formula box, then animates it or waits, depending on its
 * type, and calls the caller's callback when that step ends. Init sets the parent, start position,
 * duration and callback that the other members read, so it must run first. Gear icons are tinted
 * and labelled, then tweened to the target. Start panels nudge their number label and tween.
 * Result panels turn orange, and after a wait a scaled clone makes the move. Every other type only
 * waits for the duration.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class FormulaGearIcon : MonoBehaviour
{
    public enum ColorType
    {
        None,
        Pink,
        Yellow,
        Blue
    }

    public enum FormulaGearIconType
    {
        None,
        HorizontalLine,
        Cross,
        EqualSign,
        GearIcon,
        MotorBG,
        Character,
        StartPanel,
        ResultPanel
    }

    /// <summary>
    /// Each light and dark pair tints a gear icon's Gear and Circle images. Orange tints every
    /// graphic under a result panel.
    /// </summary>
    private readonly Color LightPink = new Color(0.9647059f, 0.5137255f, 0.73333335f, 1f);
    private readonly Color DarkPink = new Color(0.9882353f, 0.27058825f, 0.6117647f, 1f);
    private readonly Color LightYellow = new Color(0.9490196f, 0.8745098f, 0.33333334f, 1f);
    private readonly Color DarkYellow = new Color(0.9490196f, 0.827451f, 0f, 1f);
    private readonly Color LightBlue = new Color(0.32941177f, 0.8392157f, 1f, 1f);
    private readonly Color DarkBlue = new Color(0.023529412f, 0.76862746f, 0.9882353f, 1f);
    private readonly Color Orange = new Color(1f, 0.5568628f, 0.09411765f, 1f);

    private Vector3 m_TargetPos;
    private float m_Duration = 0.5f;
    private Tweener m_Tweener;
    private RectTransform m_RectTransform;
    private System.Action m_Callback;
    private GameObject m_ClonePanel;

    /// <summary>
    /// What args must hold depends on type. GearIcon needs args[0] as a boxed ColorType and args[1]
    /// as a boxed int, because the casts unbox exactly. Character needs args[0] as a string. Other
    /// types read nothing from args. The world position is set after reparenting, so the element
    /// starts exactly at startPos.
    /// </summary>
    public void Init(Transform formulaBox, FormulaGearIconType type, Vector3 startPos, Vector3 targetPos, System.Action callback, float duration, params object[] args)
    {
        transform.SetParent(formulaBox); // set parent
        m_Callback = callback;
        m_Duration = duration;
        m_RectTransform = transform.GetComponent<RectTransform>();

        m_RectTransform.position = startPos;
        m_RectTransform.localScale = Vector3.one;

        if (type == FormulaGearIconType.GearIcon)
        {
            m_TargetPos = targetPos;

            // ColorType.None matches no case, so it leaves the prefab's colours as they are.
            switch ((ColorType)args[0]) // set Motor color scheme
            {
                case ColorType.Blue:
                    transform.FindChild("Gear").GetComponent<Image>().color = LightBlue;
                    transform.FindChild("Circle").GetComponent<Image>().color = DarkBlue;
                    break;

                case ColorType.Yellow:
                    transform.FindChild("Gear").GetComponent<Image>().color = LightYellow;
                    transform.FindChild("Circle").GetComponent<Image>().color = DarkYellow;
                    break;

                case ColorType.Pink:
                    transform.FindChild("Gear").GetComponent<Image>().color = LightPink;
                    transform.FindChild("Circle").GetComponent<Image>().color = DarkPink;
                    break;
            }

            int speed = (int)args[1];
            transform.FindChild("Text").GetComponent<Text>().text = speed.ToString();

            // The tween moves the world position. Its OnComplete is what fires the callback here,
            // so killing the tween through Stop also drops the callback.
            m_Tweener = transform.DOMove(m_TargetPos, m_Duration);
            m_Tweener.OnComplete(() =>
            {
                m_Callback();
            });
        }
        else if (type == FormulaGearIconType.Character) // set character text
        {
            transform.FindChild("Text").GetComponent<Text>().text = (string)args[0];
            StartCoroutine(WaitAndCallback());
        }
        else if (type == FormulaGearIconType.StartPanel)
        {
            m_TargetPos = targetPos;

            Transform character = transform.FindChild("DirectionBg(Clone)/Character(Clone)");
            // Only the tens digit is tested. "12" gives 12 / 10 = 1 and 1 % 10 = 1, so the label
            // shifts 5 left. "7" gives 0 and "23" gives 2, and both shift 2 left. The text must
            // parse as an integer, or int.Parse throws.
            if ((int.Parse(character.FindChild("Text").GetComponent<Text>().text) / 10 % 10).Equals(1)) // two digit number case, need to adjust position
            {
                character.localPosition += new Vector3(-5, 0);
            }
            else
            {
                character.localPosition += new Vector3(-2, 0);
            }

            m_Tweener = transform.DOMove(m_TargetPos, m_Duration);
            m_Tweener.OnComplete(() =>
            {
                m_Callback();
            });
        }
        else if (type == FormulaGearIconType.ResultPanel)
        {
            m_TargetPos = targetPos;

            Transform character = transform.FindChild("CharacterParent/DirectionBg(Clone)/Character(Clone)");
            if ((int.Parse(character.FindChild("Text").GetComponent<Text>().text) / 10 % 10).Equals(1)) // two digit number case, need to adjust position
            {
                character.localPosition += new Vector3(-5, 0);
            }
            else
            {
                character.localPosition += new Vector3(-2, 0);
            }
            // The tint is applied before the wait, so the clone made later copies the orange
            // colours.
            SetAllUIColor(transform.FindChild("CharacterParent"), Orange);
            StartCoroutine(WaitAndPlayResultPanelAnimation());
            
        }
        else
        {
            StartCoroutine(WaitAndCallback());
        }
    }

    IEnumerator WaitAndCallback()
    {
        yield return new WaitForSeconds(m_Duration);
        m_Callback();
    }

    IEnumerator WaitAndPlayResultPanelAnimation()
    {
        yield return new WaitForSeconds(m_Duration);
        // The clone is placed under the formula box's transform, scaled to 1.5 and started at this
        // element's position. The clone is what tweens, while the original stays in place.
        m_ClonePanel = Instantiate(transform.FindChild("CharacterParent")).gameObject;
        m_ClonePanel.transform.SetParent(transform.parent);
        m_ClonePanel.GetComponent<RectTransform>().localScale = Vector3.one * 1.5f; // set result panel scale to 1.5
        m_ClonePanel.GetComponent<RectTransform>().position = m_RectTransform.position;
        m_Tweener = m_ClonePanel.transform.DOMove(m_TargetPos, m_Duration);
        m_Tweener.OnComplete(() =>
        {
            // The clone is destroyed before the callback runs, so the callback sees only the
            // original panel.
            Destroy(m_ClonePanel);
            m_Callback();
        });
    }

    public void Stop()
    {
        // Kill without completing does not run OnComplete, so the pending callback is dropped. A
        // wait coroutine started by Init keeps running.
        m_Tweener.Kill();
    }

    private void SetAllUIColor(Transform ts, Color color)
    {
        // Passing true includes inactive descendants and the root itself, so hidden Images and
        // Texts are tinted too.
        List<MaskableGraphic> list = new List<MaskableGraphic>(ts.GetComponentsInChildren<MaskableGraphic>(true));
        foreach (MaskableGraphic graphic in list)
        {
            graphic.color = color;
        }
    }
}

/*
 * A top mission panel that switches between a collapsed header and an expanded list of up to three
 * goals when clicked, either directly or through PlayMissionTipQuadNode. SwitchAllPanel starts an
 * open or close animation only when none is running. Update then drives the animation over about a
 * third of a second: it lerps the background height between 232 and 1100 and fades the cached
 * graphics. SetInfo fills each goal with stars and a description, or hides the goal when its star
 * count is not positive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Miroza.UI;

public class PlayMissionNode : Node, IPointerClickHandler
{
    //是否显示所有任务面板
    private bool m_ShowAll = false;
    //其他面板
    private GameObject m_AllPanel;
    /// <summary>
    /// The header goal line stays visible in both states; the three AllPanel texts belong to the
    /// expanded list.
    /// </summary>
    private Text m_FirstGoalText;
    private Text m_AllPanelFirstGoalText;
    private Text m_AllPanelSecondGoalText;
    private Text m_AllPanelThirdGoalText;

    //top background
    private RectTransform m_TopBGRect;

    private Image m_Arrow;

    private bool m_Closing = false;
    private bool m_Openning = false;
    /// <summary>
    /// Runs from 0 to 1 at 3 per second during an animation.
    /// </summary>
    private float m_Timer = 0f;
    private readonly float m_CloseHeight = 232;
    private readonly float m_OpenHeight = 1100;
    /// <summary>
    /// Snapshot of every graphic under AllPanel, inactive ones included, taken when an animation
    /// starts; graphics added later are only faded from the next switch on.
    /// </summary>
    List<MaskableGraphic> m_AllPanelContents = new List<MaskableGraphic>();

    public override void Init(params object[] args)
    {
        m_ShowAll = false;
        // Reparents under the info panel's "MissionPanelParent" before finding the children.
        this.transform.SetParent(InfoPanelNode.Instance.transform.FindChild("MissionPanelParent"));
        m_TopBGRect = this.transform.FindChild("TopBG").GetComponent<RectTransform>();
        m_AllPanel = this.transform.FindChild("AllPanel").gameObject;
        m_FirstGoalText = this.transform.FindChild("FirstGoalText").GetComponent<Text>();
        m_AllPanelFirstGoalText = this.transform.FindChild("AllPanel/FirstGoal/FirstGoalText").GetComponent<Text>();
        m_AllPanelSecondGoalText = this.transform.FindChild("AllPanel/SecondGoal/SecondGoalText").GetComponent<Text>();
        m_AllPanelThirdGoalText = this.transform.FindChild("AllPanel/ThirdGoal/ThirdGoalText").GetComponent<Text>();
        m_Arrow = this.transform.FindChild("Arrow").GetComponent<Image>();
        m_AllPanel.SetActive(false);
    }

    public void OnPointerClick(PointerEventData data)
    {
        SwitchAllPanel();
    }

    public void SwitchAllPanel()
    {
        // Clicks during a running animation are ignored, so the open and close flags are never set
        // together.
        if (!m_Closing && !m_Openning)
        {
            if (m_ShowAll)
            {
                m_ShowAll = false;
                m_Closing = true;
                m_Timer = 0f;
                // The arrow sits at 0 degrees when collapsed and at 180 when expanded.
                m_Arrow.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                m_AllPanelContents = new List<MaskableGraphic>(m_AllPanel.GetComponentsInChildren<MaskableGraphic>(true));
            }
            else
            {
                m_ShowAll = true;
                m_Openning = true;
                if (!m_AllPanel.activeSelf)
                {
                    // Closing never deactivates AllPanel; it relies on fading the graphics to
                    // alpha 0 instead.
                    m_AllPanel.SetActive(true);
                }
                m_Timer = 0f;
                m_Arrow.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                m_AllPanelContents = new List<MaskableGraphic>(m_AllPanel.GetComponentsInChildren<MaskableGraphic>(true));
            }
        }
    }

    public void SetFirstGoalText(string content)
    {
        m_FirstGoalText.text = content;
    }

    public void SetInfo(GearLevelConfig.GearLevelConfigItem levelInfo)
    {
        // A goal with a star count of 0 or less is hidden, and its text is left unchanged.
        if (levelInfo._star1 > 0)
        {
            RectTransform firstRect = this.transform.FindChild("AllPanel/FirstGoal/StarAnchor").GetComponent<RectTransform>();
            CreateStars(firstRect, levelInfo._star1);
            m_AllPanelFirstGoalText.text = levelInfo._taskDescription1;
        }
        else
        {
            this.transform.FindChild("AllPanel/FirstGoal").gameObject.SetActive(false);
        }

        if (levelInfo._star2 > 0)
        {
            RectTransform secondRect = this.transform.FindChild("AllPanel/SecondGoal/StarAnchor").GetComponent<RectTransform>();
            CreateStars(secondRect, levelInfo._star2);
            m_AllPanelSecondGoalText.text = levelInfo._taskDescription2;
        }
        else
        {
            this.transform.FindChild("AllPanel/SecondGoal").gameObject.SetActive(false);
        }

        if (levelInfo._star3 > 0)
        {
            RectTransform thirdRect = this.transform.FindChild("AllPanel/ThirdGoal/StarAnchor").GetComponent<RectTransform>();
            CreateStars(thirdRect, levelInfo._star3);
            m_AllPanelThirdGoalText.text = levelInfo._taskDescription3;
        }
        else
        {
            this.transform.FindChild("AllPanel/ThirdGoal").gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (m_Openning)
        {
            m_Timer += Time.deltaTime * 3f;
            // Mathf.Lerp clamps the timer to 1, so the height ends exactly at the target, while
            // the alpha uses the raw timer value.
            float height = Mathf.Lerp(m_CloseHeight, m_OpenHeight, m_Timer);
            // The width is fixed at 1080; only the height animates.
            m_TopBGRect.sizeDelta = new Vector2(1080f, height);
            foreach (MaskableGraphic item in m_AllPanelContents)
            {
                item.color = new Color(item.color.r, item.color.g, item.color.b, m_Timer);
            }

            if (m_Timer >= 1f)
            {
                m_Openning = false;
            }
        }
        else if (m_Closing)
        {
            m_Timer += Time.deltaTime * 3f;
            float height = Mathf.Lerp(m_OpenHeight, m_CloseHeight, m_Timer);
            m_TopBGRect.sizeDelta = new Vector2(1080f, height);
            foreach (MaskableGraphic item in m_AllPanelContents)
            {
                // Closing fades alpha with 1 minus the timer, mirroring the open fade.
                item.color = new Color(item.color.r, item.color.g, item.color.b, 1 - m_Timer);
            }

            if (m_Timer >= 1f)
            {
                m_Closing = false;
            }
        }
    }

    private void SetUIAlphaImmediately(Transform ts, float alpha)
    {
        MaskableGraphic[] content = ts.GetComponentsInChildren<MaskableGraphic>(true);
        for (int i = 0; i < content.Length; i++)
        {
            content[i].color = new Color(content[i].color.r, content[i].color.g, content[i].color.b, alpha);
        }
    }

    /// <summary>
    /// 创建三星
    /// </summary>
    /// <param name="nubmer">star count.</param>
    private void CreateStars(RectTransform rt, int nubmer)
    {
        // Lays stars left to right from the anchor's world position, 40 units apart, so the third
        // star sits at anchor x + 80. Stars from earlier calls stay in place.
        Vector3 position = rt.position;
        for (int i = 0; i < nubmer; i++)
        {
            GameObject ob = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("UI/InfoPanel/Star"));
            ob.transform.SetParent(rt.transform);
            ob.GetComponent<RectTransform>().localScale = Vector3.one;
            ob.GetComponent<RectTransform>().position = position + new Vector3(40 * i, 0, 0);
        }
    }
}

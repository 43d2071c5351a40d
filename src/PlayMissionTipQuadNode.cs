/*
 * A clickable screen marker tied to the axis object passed in args[0]. Init adds an "Anchor" child
 * 8 units along that object's local -z, and Update moves the marker to the anchor's main-camera
 * screen point every frame. A click toggles the current page's PlayMissionNode panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Miroza.UI;

public class PlayMissionTipQuadNode : Node, IPointerClickHandler
{
    private GameObject m_AnchorAxisObj;
    private GameObject m_Anchor;
    private RectTransform m_RectTransform;

    public override void Init(params object[] args)
    {
        base.Init();
        this.transform.SetParent(InfoPanelNode.Instance.transform.FindChild("MissionQuadParent"));
        m_RectTransform = this.GetComponent<RectTransform>();
        m_RectTransform.localScale = Vector3.one;
        m_AnchorAxisObj = (GameObject)args[0];
        m_Anchor = new GameObject();
        m_Anchor.name = "Anchor";
        m_Anchor.transform.SetParent(m_AnchorAxisObj.transform);
        m_Anchor.transform.localPosition = new Vector3(0f, 0f, -8f);
    }

    public void OnPointerClick(PointerEventData data)
    {
        PlayMissionNode node = PageManager.Instance.CurrentPage.GetNode<PlayMissionNode>();
        node.SwitchAllPanel();
    }

    private void Update()
    {
        m_RectTransform.position = Camera.main.WorldToScreenPoint(m_Anchor.transform.position);
    }
}

/*
 * A static info box that labels one gear wheel with its tooth count and icon. Init takes the wheel
 * data from args[0] and moves the box under the "StaticPanelParent" child of the InfoPanelNode
 * singleton. It then fills the "Text" and "Image" children from the wheel's gear type. A separate
 * helper can resize and label up to three pillar levels, indexed 0 to 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class TDRAxisBoxNode : Miroza.UI.Node
{
    /// <summary>
    /// Icons are picked by position, indexes 0 to 8 in the order of the switch cases below, so the
    /// array needs at least nine entries in that order.
    /// </summary>
    public Sprite[] m_GearIcon;

    /// <summary>
    /// Pillar bar width is this value times the width units passed in. For example, 5 units gives
    /// an 8 × 5 = 40 by 10 bar.
    /// </summary>
    private const float GearImageWidthPerUnit = 8.0f;
    private const float GearImageHeight = 10.0f;

    protected const float TopHeightRatio = 0.8f;



    public override void Init(params object[] args)
    {
        base.Init(args);

        // args[0] must be a GearWheelData; any other type makes this cast throw.
        GearData.GearWheelData _data = (GearData.GearWheelData)args[0];

        // 设置挂载到哪里
        this.transform.SetParent(InfoPanelNode.Instance.transform.FindChild("StaticPanelParent"));

        SetGearImageAndText(_data);
    }

    private void SetGearImageAndText(GearData.GearWheelData data)
    {
        // The label is the gear type's underlying integer value followed by the 齿 suffix.
        transform.FindChild("Text").GetComponent<Text>().text = ((int)data._gearType).ToString() + "齿";
        // A gear type not listed here leaves the Image child's sprite as it was in the prefab,
        // while the label above is still set.
        switch (data._gearType)
        {
            case GearData.GearType.SixGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[0];
                break;
            case GearData.GearType.EightGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[1];
                break;
            case GearData.GearType.TenGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[2];
                break;
            case GearData.GearType.TwelveGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[3];
                break;
            case GearData.GearType.SixteenGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[4];
                break;
            case GearData.GearType.EighteenGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[5];
                break;
            case GearData.GearType.TwentyGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[6];
                break;
            case GearData.GearType.TwentyFourGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[7];
                break;
            case GearData.GearType.ThirtyGear:
                transform.FindChild("Image").GetComponent<Image>().sprite = m_GearIcon[8];
                break;
        }
        return;
    }



    private void SetOneLayerImageAndText(int layer, int imageWidth, string content)
    {
        // Only levels 0, 1 and 2 have matching ImageLevel and TextLevel children, so any other
        // value is ignored.
        if (layer != 0 && layer != 1 && layer != 2)
        {
            // 不是合法的层数，退出
            return;
        }

        // 更改父类节点的显示状态
        transform.FindChild("Pillar/ImageLevel" + layer.ToString()).gameObject.SetActive(true);
        transform.FindChild("TextLevel" + layer.ToString()).gameObject.SetActive(true);

        // 更改图片和文字
        transform.FindChild("Pillar/ImageLevel" + layer.ToString()).GetComponent<Image>().rectTransform.sizeDelta
            = new Vector2(GearImageWidthPerUnit * imageWidth, GearImageHeight);
        // Each call activates and fills one level and leaves the other levels untouched, so a
        // caller sets each level it needs separately.
        transform.FindChild("TextLevel" + layer.ToString()).GetComponent<Text>().text = content;

        return;
    }

    
}

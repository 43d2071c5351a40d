/*
 * A collapsible help panel that shows which gear axle is selected and lets the user change that
 * axle's axis type from a dropdown. Init clears the index label and wires the show and hide
 * buttons to ShowAll and HideAll. It also hooks the dropdown so that a change is written into the
 * axle record found by the index in the label. SetSelectInfo and HideSelectInfo are driven from
 * outside to fill or clear that label. The two buttons swap visibility, so only one of them is
 * shown at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class PlayConfigHelpNode : Miroza.UI.Node
{

    /// <summary>
    /// 显示面板的按钮
    /// </summary>
    public GameObject _showAllBtn;

    /// <summary>
    /// 隐藏所有按钮
    /// </summary>
    public GameObject _hideAllBtn;

    /// <summary>
    /// 当前选中物体的Index
    /// </summary>
    public Text _selectIndex;

    /// <summary>
    /// 当前选中物体的轴类型
    /// </summary>
    public Dropdown _selectType;

    public override void Init(params object[] args)
    {
        base.Init(args);

        _selectIndex.text = string.Empty;

        // Each button is looked up by its own name under its parent transform, so renaming either
        // button object changes what gets registered.
        UIUtils.RegisterButton(_showAllBtn.name, () =>
        {
            ShowAll();
        }, _showAllBtn.transform.parent);

        UIUtils.RegisterButton(_hideAllBtn.name, () =>
        {
            HideAll();
        }, _hideAllBtn.transform.parent);

        _selectType.onValueChanged.AddListener((int newVal) =>
        {
            if (!_selectType.gameObject.activeSelf)        // 这句话是由于这个节点刚开始的时候并不显示，（它本身的active是true），所以修改内容的时候需要加一个判断
            {
                return;
            }
            // The label text is the only link between the dropdown and the axle, so SetSelectInfo
            // must write it before any value change can reach this listener.
            int _tID = int.Parse(_selectIndex.text);
            // The dropdown's option index is cast straight to the AxisType enum, so the option
            // order must match the enum's order.
            GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(_tID)._axisType = (GearData.AxisType)(newVal);
        });

        // Init leaves the panel in its collapsed button state but does not change the InfoParent
        // child.
        _hideAllBtn.SetActive(false);
        _showAllBtn.SetActive(true);

        return;
    }

    public void HideSelectInfo()
    {
        _selectIndex.text = string.Empty;
        return;
    }

    public void SetSelectInfo(int index, int selectType)
    {
        // The index is written before the dropdown value is set, because setting the value can
        // fire the listener, and the listener parses this text.
        _selectIndex.text = index.ToString();

        // A selectType of -1 means the axle has no type to edit. The dropdown is hidden before its
        // value is set, so the listener's activeSelf check makes it return without writing
        // anything.
        if (selectType != -1)
        {
            _selectType.gameObject.SetActive(true);
        }
        else
        {
            _selectType.gameObject.SetActive(false);
        }

        _selectType.value = selectType;

        return;
    }

    public void HideAll()
    {
        // Only the child named "InfoParent" is toggled; the panel's own object stays active so
        // that the show button remains usable.
        transform.FindChild("InfoParent").gameObject.SetActive(false);
        _hideAllBtn.SetActive(false);
        _showAllBtn.SetActive(true);
        return;
    }

    public void ShowAll()
    {
        transform.FindChild("InfoParent").gameObject.SetActive(true);
        _hideAllBtn.SetActive(true);
        _showAllBtn.SetActive(false);
    }
}

/*
 * Runs the gear play screen. Open adds the child nodes and starts the play music. One frame later,
 * DelayOpen hands this page, the camera controller, the info and operate nodes and the gear data
 * to GearHelpManager. The two special modes, wheel dragging and chain drawing, move most UI
 * objects far away and record their original positions in _activeDic. CancelEspecialMode puts them
 * back from that same dictionary, so a mode call must come before a cancel. Music stops when the
 * object is destroyed, and the task data is cleared on close.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Miroza.UI;
using UnityEngine.UI;

public class GearPlayPage : Page,IPageBase
{
    /// <summary>
    /// Parent of the tip balls, found by name in DelayOpen. It is null if no such object exists,
    /// which both DrawChainMode and CancelEspecialMode check before using it.
    /// </summary>
    GameObject _tipballParent;
    /// <summary>
    /// 隐藏的物体，记录物体原始位置，远离物体原始位置，还原物体位置
    /// </summary>
    Dictionary<GameObject, Vector3> _activeDic = new Dictionary<GameObject, Vector3>();

    public override void Open()
    {
        base.Open();
        // Every node here except PlayGetBuildingPartNode is added with delayed opening.
        AddNode<PlayConfigHelpNode>(delayOpen: true);
        AddNode<PlayInfoNode>(delayOpen: true);
        AddNode<PlayOperateNode>(delayOpen: true);
        AddNode<PlaySelectLevelNode>(delayOpen: true);
        AddNode<PlayGetBuildingPartNode>(delayOpen: false);
        StartCoroutine(DelayOpen());
        AudioManager.Instance.PlayMusic(AudioConfig.Instance.GetIdByKey("Play"));
    }

    void OnDestroy()
    {
        AudioManager.Instance.StopMusic();
    }

    IEnumerator DelayOpen()
    {
        // Waits one frame before fetching the nodes and the camera controller.
        yield return null;
        SetHelpInterface(this,
            Camera.main.GetComponent<PlayCameraCtl>(),
            GetNode<PlayInfoNode>(),
            GetNode<PlayOperateNode>(),
            PlayGearData.Instance);
        GearHelpManager.Instance._autoDragGear = true;
        // InfoPanelNode is added only here, so DrawChainMode, which reads it, depends on this
        // coroutine having run.
        AddNode<InfoPanelNode>(delayOpen: true);
        _tipballParent = GameObject.Find("TipballParent");
    }

    public override void Close()
    {
        base.Close();
        PlayTaskData.Instance.Clear();
    }
    /// <summary>
    /// 设置帮助接口
    /// </summary>
    public void SetHelpInterface(IPageBase pb, ICameraOperateBase cb, IGearInfoBase ib, IGearOperateBase ob, IGearDataBase db)
    {
        GearHelpManager.Instance.SetHelpInterface(pb, cb, ib, ob, db);
        // Resets the shared static radius scale to 1 whenever the interfaces are set.
        GearModuleManager._RadiusScale = 1f;
    }

    public void DragWheelMode()
    {
        _activeDic.Clear();
        Transform para_child = GetNode<PlayOperateNode>().transform;
        for (int i = 0; i < para_child.childCount; i++)
        {
            //拖拽轮盘时教程在地面之外
            if (para_child.GetChild(i).name == "Tutorial")
            {
                continue;
            }
            // Every other direct child of the operate node is recorded with its world position.
            _activeDic.Add(para_child.GetChild(i).gameObject, para_child.GetChild(i).position);
        }
        // The true argument includes inactive buttons, so they are recorded and moved as well.
        Button[] btns = GetNode<PlayInfoNode>().gameObject.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < btns.Length; i++)
        {
            _activeDic.Add(btns[i].gameObject, btns[i].transform.position);
        }
        foreach (var go in _activeDic.Keys)
        {
            // Objects are moved rather than deactivated, so their active state is left as it was;
            // each one lands at (-1000, -1000, -1000).
            go.transform.position = Vector3.one * -1000;
        }
        PlayTipBallMove[] tipBallMoves = FindObjectsOfType<PlayTipBallMove>();
        foreach (var tipBallMove in tipBallMoves)
        {
            // Tip balls stop running while the wheel is dragged.
            tipBallMove._Run = false;
        }

        // If the delete area was among the moved objects, it goes back to its recorded position
        // and is then shown.
        Transform del = GetNode<PlayOperateNode>().GetComponentInChildren<GearDelArea>(true).transform;
        if (_activeDic.ContainsKey(del.gameObject))
        {
            del.position = _activeDic[del.gameObject];
        }
        // In non-free levels whose config sets _isHideMachine, the tip balls and baffle are
        // hidden. CancelEspecialMode turns them back on under the same condition.
        if (!PlayTaskData.Instance.IsFreeLevel())
        {
            if (GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._isHideMachine)
            {
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetTipballActive(false);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetBaffleActive(false);
            }
        }
        del.gameObject.SetActive(true);
    }

    public void DrawChainMode()
    {
        _activeDic.Clear();
        Transform para_child = GetNode<PlayOperateNode>().transform;
        // ShowGroup and ChangeLayer stay where they are, but each child of ShowGroup is recorded
        // and moved away below.
        Transform showParent = GetNode<PlayOperateNode>().transform.FindChild("ShowGroup");
        for (int i = 0; i < para_child.childCount; i++)
        {
            if (para_child.GetChild(i).name == "Tutorial")
            {
                continue;
            }
            if (para_child.GetChild(i).name == "ShowGroup" || para_child.GetChild(i).name == "ChangeLayer")
            {
                continue;
            }
            _activeDic.Add(para_child.GetChild(i).gameObject, para_child.GetChild(i).position);
        }
        for (int j = 0; j < showParent.childCount; j++)
        {
            _activeDic.Add(showParent.GetChild(j).gameObject, showParent.GetChild(j).position);
        }
        Button[] btns = GetNode<PlayInfoNode>().gameObject.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < btns.Length; i++)
        {
            _activeDic.Add(btns[i].gameObject, btns[i].transform.position);
        }
        // The info panel is moved too, so it must already exist; DelayOpen adds it.
        _activeDic.Add(GetNode<InfoPanelNode>().gameObject, GetNode<InfoPanelNode>().transform.position);
        foreach (var go in _activeDic.Keys)
        {
            go.transform.position = Vector3.one * -1000;
        }
        PlayTipBallMove[] tipBallMoves = FindObjectsOfType<PlayTipBallMove>();
        foreach (var tipBallMove in tipBallMoves)
        {
            // Unlike drag mode, tip balls keep running while a chain is drawn.
            tipBallMove._Run = true;
        }
        // Camera layer parents 0, 1 and 9 are hidden; CancelEspecialMode reactivates the same
        // three.
        PlayCameraCtl.Instance.GetLayerParent(0).gameObject.SetActive(false);
        PlayCameraCtl.Instance.GetLayerParent(1).gameObject.SetActive(false);
        PlayCameraCtl.Instance.GetLayerParent(9).gameObject.SetActive(false);
        GameObject cancel = GetNode<PlayOperateNode>()._cancelDrawChainBtn;
        // The cancel button is brought back and shown only if it was among the recorded objects.
        if (cancel != null && _activeDic.ContainsKey(cancel))
        {
            cancel.transform.position = _activeDic[cancel];
            cancel.SetActive(true);
        }
        if (_tipballParent != null)
        {
            _tipballParent.SetActive(false);
        }
        GetNode<PlayOperateNode>()._tipGoParent.SetActive(false);
    }

    public void CancelEspecialMode()
    {
        // The dictionary is not cleared here, so a second call restores the same objects again.
        foreach (var kv in _activeDic)
        {
            kv.Key.transform.position = kv.Value;
        }
        Transform del = GetNode<PlayOperateNode>().GetComponentInChildren<GearDelArea>(true).transform;
        if (_activeDic.ContainsKey(del.gameObject))
        {
            del.position = _activeDic[del.gameObject];
        }
        // After its position is restored, the delete area is hidden whichever mode was active.
        del.gameObject.SetActive(false);
        GetNode<PlayOperateNode>()._cancelDrawChainBtn.SetActive(false);
        PlayCameraCtl.Instance.GetLayerParent(0).gameObject.SetActive(true);
        PlayCameraCtl.Instance.GetLayerParent(1).gameObject.SetActive(true);
        PlayCameraCtl.Instance.GetLayerParent(9).gameObject.SetActive(true);
        if (_tipballParent != null)
        {
            _tipballParent.SetActive(true);
        }
        GetNode<PlayOperateNode>()._tipGoParent.SetActive(true);
        if (!PlayTaskData.Instance.IsFreeLevel())
        {
            if (GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._isHideMachine)
            {
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetBaffleActive(true);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetTipballActive(true);
            }
        }
    }
}

/*
 * A share button that takes a screenshot of the explore view. A click closes the operate node and
 * hides the button. It copies the operate node's TopPanel under this node so that panel stays on
 * screen, then runs ShareNode's screenshot coroutine. The coroutine callback reopens the operate
 * node, shows the button again and destroys the copy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

public class ExploreShareBtnNode : Node
{
    private Button _btnShare;
    private Transform _topPanel;

    /// <summary>
    /// Taken from ExploreLikeNode on each share and passed to the share coroutine.
    /// </summary>
    private Action<Texture2D, Texture2D, Action> LikeAction;

    private void InitUI()
    {
        _btnShare = transform.Find("BtnShare").GetComponent<Button>();
    }

    public override void Init(params object[] args)
    {
        base.Init(args);

        InitUI();

        UIUtils.RegisterButton(_btnShare.name, OnClickShare, transform);
    }

    public override void Open()
    {
        base.Open();
    }

    public override void Close(bool destroy = false)
    {
        base.Close(destroy);
    }

    public override void Refresh()
    {
        base.Refresh();
    }

    private void OnClickShare()
    {
        ShareImage();
    }

    private void ShareImage()
    {
        LikeAction = ParentPage.GetNode<ExploreLikeNode>().ShareImageLike;

        ParentPage.GetNode<ExploreOperateNode>().Close(false);

        _btnShare.gameObject.SetActive(false);

        var topPanel = ParentPage.GetNode<ExploreOperateNode>().transform.Find("TopPanel");
        // The copy is a child of this node, so it stays visible after the operate node is closed;
        // the scale is reset to one.
        _topPanel = GameObject.Instantiate(topPanel, transform);
        _topPanel.localScale = Vector3.one;

        // The callback undoes each step above; _topPanel is cleared so the destroyed copy is not
        // kept.
        StartCoroutine(ShareNode.GetScreenshotAndOpenShareNode(ParentPage, () =>
        {
            ParentPage.GetNode<ExploreOperateNode>().Open();
            _btnShare.gameObject.SetActive(true);

            GameObject.Destroy(_topPanel.gameObject);
            _topPanel = null;
        }, LikeAction));
    }
}

using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

/// <summary>
/// The share card: a screenshot of the game with the share code beside it. Its like button hands
/// both pictures to the caller's like action, which closes the card when done; its close button
/// closes it at once.
/// </summary>
public class ShareNode : Node
{
    // The share code printed on the card.
    public Texture2D _shareCode;

    private Texture2D _screenshot;
    private Action _onClosed;
    private Action<Texture2D, Texture2D, Action> _likeAction;

    /// <summary>
    /// Captures the screen at the end of this frame, so what the caller set up for the picture is
    /// drawn, then opens the card on parent. onClosed runs when the card closes.
    /// </summary>
    public static IEnumerator GetScreenshotAndOpenShareNode(Page parent, Action onClosed, Action<Texture2D, Texture2D, Action> likeAction)
    {
        yield return new WaitForEndOfFrame();
        Texture2D screenshot = ScreenCapture.CaptureScreenshotAsTexture();
        Node.AddAndOpen<ShareNode>(parent, false, screenshot, onClosed, likeAction);
    }

    public override void Init(params object[] args)
    {
        base.Init(args);
        _screenshot = (Texture2D)args[0];
        _onClosed = (Action)args[1];
        _likeAction = (Action<Texture2D, Texture2D, Action>)args[2];
        transform.Find("Screenshot").GetComponent<RawImage>().texture = _screenshot;
        transform.Find("Code").GetComponent<RawImage>().texture = _shareCode;

        UIUtils.RegisterButton("BtnLike", () => _likeAction(_screenshot, _shareCode, CloseCard), transform);
        UIUtils.RegisterButton("BtnClose", CloseCard, transform);
    }

    private void CloseCard()
    {
        Close(true);
        _onClosed();
    }
}

using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

/// <summary>
/// The node that PromptManager shows: Init(type, text, callback). A CheckTip shows the OK and
/// Cancel buttons, each closing the node and answering the callback; a FloatingTip hides them,
/// stays for a while and fades away.
/// </summary>
public class PromptNode : Node
{
    private const float ShowTime = 1.5f;
    private const float FadeTime = 0.5f;

    private Action<PromptManager.Result> _callback;

    public override void Init(params object[] args)
    {
        base.Init(args);
        bool isCheckTip = (PromptManager.Type)args[0] == PromptManager.Type.CheckTip;
        transform.Find("Text").GetComponent<Text>().text = (string)args[1];
        _callback = (Action<PromptManager.Result>)args[2];
        transform.Find("OK").gameObject.SetActive(isCheckTip);
        transform.Find("Cancel").gameObject.SetActive(isCheckTip);
        UIUtils.RegisterButton("OK", () => Answer(PromptManager.Result.OK), transform);
        UIUtils.RegisterButton("Cancel", () => Answer(PromptManager.Result.Cancel), transform);
        if (!isCheckTip)
        {
            StartCoroutine(FadeAway());
        }
    }

    private void Answer(PromptManager.Result result)
    {
        Close(true);
        if (_callback != null)
        {
            _callback(result);
        }
    }

    private IEnumerator FadeAway()
    {
        yield return new WaitForSeconds(ShowTime);
        CanvasGroup group = GetComponent<CanvasGroup>();
        for (float time = 0; time < FadeTime; time += Time.deltaTime)
        {
            group.alpha = 1 - time / FadeTime;
            yield return null;
        }
        Close(true);
    }
}

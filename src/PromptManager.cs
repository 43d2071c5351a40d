using System;
using UnityEngine;
using Miroza.UI;

/// <summary>
/// Shows a message over every page, through a PromptNode on the general canvas.
/// </summary>
public class PromptManager
{
    /// <summary>
    /// FloatingTip shows the text and fades away by itself; CheckTip waits for OK or Cancel.
    /// </summary>
    public enum Type
    {
        FloatingTip,
        CheckTip
    }

    public enum Result
    {
        OK,
        Cancel
    }

    private static PromptManager _instance;

    public static PromptManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromptManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// callback gets the button that answers a CheckTip.
    /// </summary>
    public void MessageBox(Type type, string text, Action<Result> callback = null)
    {
        GameObject go = UnityEngine.Object.Instantiate(ResourceLoadUtils.Load<GameObject>("UI/Nodes/PromptNode"));
        go.name = "PromptNode";
        go.transform.SetParent(GeneralUIManager.GetCanvas().transform, false);
        go.GetComponent<PromptNode>().Init(type, text, callback);
    }
}

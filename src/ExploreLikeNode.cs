using System;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;
using LitJson;

/// <summary>
/// The player's own shared park on the explore start screen: the pictures it was shared with and
/// the likes other players gave it, as the server counts them.
/// </summary>
public class ExploreLikeNode : Node
{
    private Text _likeCount;
    private RawImage _screenshot;
    private RawImage _code;

    public override void Init(params object[] args)
    {
        base.Init(args);
        _likeCount = transform.Find("LikeCount").GetComponent<Text>();
        _screenshot = transform.Find("Screenshot").GetComponent<RawImage>();
        _code = transform.Find("Code").GetComponent<RawImage>();
    }

    public override void Open()
    {
        base.Open();
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetWorks, (done, success, data, parameters) =>
        {
            if (!success)
            {
                return;
            }
            JsonData works = data["works"];
            for (int i = 0; i < works.Count; i++)
            {
                if ((bool)works[i]["mine"])
                {
                    _likeCount.text = works[i]["likes"].ToString();
                }
            }
        });
    }

    /// <summary>
    /// Shares the park as it is now with its pictures: the layout and score go to the server, where
    /// other players can see and like it; done runs when the server has answered.
    /// </summary>
    public void ShareImageLike(Texture2D screenshot, Texture2D code, Action done)
    {
        _screenshot.texture = screenshot;
        _code.texture = code;
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateData, null, GearHelpManager.Instance.GearDataBase.SaveAsJson());
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateScore, (d, success, data, parameters) =>
        {
            done();
        }, ExploreDataBase.Instance.Score.ToString());
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;
using LitJson;

/// <summary>
/// The parks other players have shared, as the server lists them. Choosing one hands its layout to
/// the explore page to visit; while visiting, the player can like it.
/// </summary>
public class ExploreWorkShowNode : Node
{
    private Action<string> _showOther;
    private Transform _item;
    private Transform _works;
    private UserData _currentUser;

    public override void Init(params object[] args)
    {
        base.Init(args);
        _showOther = (Action<string>)args[0];
        _item = transform.Find("Item");
        _works = transform.Find("Works");
        _item.gameObject.SetActive(false);
    }

    public override void Open()
    {
        base.Open();
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetWorks, (done, success, data, parameters) =>
        {
            if (success)
            {
                ShowWorks(data["works"]);
            }
        });
    }

    private void ShowWorks(JsonData works)
    {
        UIUtils.DestroyChildren(_works);
        for (int i = 0; i < works.Count; i++)
        {
            // The player's own park is not listed among the others.
            if ((bool)works[i]["mine"])
            {
                continue;
            }
            UserData user = new UserData();
            user.Phone = works[i]["phone"].ToString();
            user.ExploreData = works[i]["data"].ToString();
            user.UserLikeCount = (int)works[i]["likes"];
            user.IsLikedUser = (bool)works[i]["liked"];

            Transform item = Instantiate(_item, _works);
            item.gameObject.SetActive(true);
            item.Find("LikeCount").GetComponent<Text>().text = user.UserLikeCount.ToString();
            item.GetComponent<Button>().onClick.AddListener(() => Learn(user));
        }
    }

    private void Learn(UserData user)
    {
        _currentUser = user;
        _showOther(user.ExploreData);
    }

    /// <summary>
    /// Back from a visit: no park is being visited any more.
    /// </summary>
    public void BackFromLearn()
    {
        _currentUser = null;
    }

    /// <summary>
    /// Likes the park being visited; a player's like counts once.
    /// </summary>
    public void LikeUser(Action onDone)
    {
        UserData user = _currentUser;
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_LikeUser, (done, success, data, parameters) =>
        {
            if (success)
            {
                user.IsLikedUser = true;
                user.UserLikeCount = (int)data["likes"];
                onDone();
            }
        }, user.Phone);
    }

    /// <summary>
    /// The player whose park is being visited, or null.
    /// </summary>
    public UserData GetCurrentUserData()
    {
        return _currentUser;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Sends the game's requests to its server one at a time, in the order they are made. The
/// server's address is the setting Resources/Settings/Server; each request's arguments go as the
/// form fields param0, param1, ... and the server answers JSON with a bool "success" and, when it
/// refuses, a message in "extra".
/// </summary>
public class HttpConnection : MonoBehaviour
{
    private static HttpConnection _instance;

    public static HttpConnection Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("HttpConnection");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<HttpConnection>();
            }
            return _instance;
        }
    }

    public string Url_PhoneGetCode;
    public string Url_PhoneVerifyCode;
    public string Url_GetServerTime;
    public string Url_Explore_UpdateData;
    public string Url_Explore_UpdateScore;
    public string Url_Explore_GetWorks;
    public string Url_Explore_LikeUser;

    private IConnect _connect = new WebRequestConnect();
    // The request in flight stays at the head until its answer is handled.
    private Queue<Action> _requests = new Queue<Action>();

    void Awake()
    {
        string address = JsonMapper.ToObject(Resources.Load<TextAsset>("Settings/Server").text)["address"].ToString();
        Url_PhoneGetCode = address + "phone/getcode";
        Url_PhoneVerifyCode = address + "phone/verifycode";
        Url_GetServerTime = address + "time";
        Url_Explore_UpdateData = address + "explore/updatedata";
        Url_Explore_UpdateScore = address + "explore/updatescore";
        Url_Explore_GetWorks = address + "explore/works";
        Url_Explore_LikeUser = address + "explore/like";
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void Request(string url, HttpResponse response, params string[] args)
    {
        _requests.Enqueue(() => Send(url, response, args));
        if (_requests.Count == 1)
        {
            _requests.Peek()();
        }
    }

    private void Send(string url, HttpResponse response, string[] args)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        JsonData parameters = new JsonData();
        parameters.SetJsonType(JsonType.Object);
        for (int i = 0; i < args.Length; i++)
        {
            fields["param" + i] = args[i];
            parameters["param" + i] = args[i];
        }
        _connect.Request(url, fields, null, _connect.GetCookie(), () => OnDone(response, parameters), this);
    }

    private void OnDone(HttpResponse response, JsonData parameters)
    {
        JsonData data = null;
        bool success = false;
        _connect.ProcessResponse((content) =>
        {
            data = JsonMapper.ToObject(content);
            return (bool)data["success"];
        }, (result) => { success = result; });

        // The next request goes out before this answer is handed on, so a request made by the
        // callback queues behind it.
        _requests.Dequeue();
        if (_requests.Count > 0)
        {
            _requests.Peek()();
        }
        // A failed exchange gives null data, which callers show as a connection failure.
        if (response != null)
        {
            response(true, success, data, parameters);
        }
    }
}

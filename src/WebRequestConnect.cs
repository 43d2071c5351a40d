using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// IConnect over UnityWebRequest: posts the fields and files as a form, keeps the cookie the
/// server sets and waits for the answer in a coroutine of the given MonoBehaviour.
/// </summary>
public class WebRequestConnect : IConnect
{
    private UnityWebRequest _request;
    private string _cookie = string.Empty;

    public void Request(string url, Dictionary<string, string> fields, List<HttpBinaryData> datas, string cookie, Action doneCallback, MonoBehaviour mb = null)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> pair in fields)
        {
            form.AddField(pair.Key, pair.Value);
        }
        if (datas != null)
        {
            foreach (HttpBinaryData data in datas)
            {
                form.AddBinaryData(data._fieldName, data._data, data._fileName, data._mimeType);
            }
        }
        _request = UnityWebRequest.Post(url, form);
        if (!string.IsNullOrEmpty(cookie))
        {
            _request.SetRequestHeader("Cookie", cookie);
        }
        _request.SendWebRequest();
        mb.StartCoroutine(WaitDone(doneCallback));
    }

    private IEnumerator WaitDone(Action doneCallback)
    {
        while (!_request.isDone)
        {
            yield return null;
        }
        doneCallback();
    }

    public bool IsRequesting()
    {
        return _request != null && !_request.isDone;
    }

    public void ProcessResponse(HttpResponseBase responseCallback, Action<bool> doneCallback)
    {
        // A failed exchange has no text to hand on; only its result is reported.
        bool success = string.IsNullOrEmpty(_request.error);
        if (success)
        {
            // Only the name=value part of Set-Cookie is sent back.
            string setCookie = _request.GetResponseHeader("Set-Cookie");
            if (!string.IsNullOrEmpty(setCookie))
            {
                _cookie = setCookie.Split(';')[0];
            }
            success = responseCallback(_request.downloadHandler.text);
        }
        _request.Dispose();
        _request = null;
        doneCallback(success);
    }

    public string GetCookie()
    {
        return _cookie;
    }

    public void Abort()
    {
        if (_request != null)
        {
            _request.Abort();
        }
    }
}

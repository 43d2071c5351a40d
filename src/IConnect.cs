/*
 * HTTP connection contract: Request sends fields, binary parts and a cookie; ProcessResponse
 * passes the raw content to an HttpResponseBase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IConnect
{
	void Request(string url, Dictionary<string, string> fields, List<HttpBinaryData> datas, string cookie, Action doneCallback, MonoBehaviour mb = null);
	bool IsRequesting();
	void ProcessResponse(HttpResponseBase responseCallback, Action<bool> doneCallback);
	string GetCookie();
	void Abort();
}

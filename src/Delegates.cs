/// <summary>
/// Callback signatures: two progress-text builders working from two sizes, and two HTTP response
/// handlers, JSON-based and raw.
/// </summary>
public delegate string GetProgressText(long inSize, long outSize);

public delegate string GetProgressText2(long inSize, long outSize, string extra);

public delegate void HttpResponse(bool done, bool success, LitJson.JsonData data, LitJson.JsonData parameters);

public delegate bool HttpResponseBase(string content);

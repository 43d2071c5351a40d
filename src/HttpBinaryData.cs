/// <summary>
/// A file sent in a request's form beside its text fields.
/// </summary>
public class HttpBinaryData
{
    public string _fieldName;
    public byte[] _data;
    public string _fileName;
    public string _mimeType;
}

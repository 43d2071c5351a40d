namespace LitJson
{
	public static class JsonDataExtensions
	{
		/// <summary>
		/// The value under key as text, or defaultValue when the key is missing.
		/// </summary>
		public static string TryGetString(this JsonData data, string key, string defaultValue = "")
		{
			if (!data.ContainsKey(key))
			{
				return defaultValue;
			}
			return data[key].ToString();
		}
	}
}

/*
 * LitJson helper types: writer context conditions, exporter and importer delegates in internal
 * untyped and public generic forms, and member metadata.
 */
namespace LitJson
{
	internal enum Condition
	{
		InArray = 0,
		InObject = 1,
		NotAProperty = 2,
		Property = 3,
		Value = 4,
	}

	internal delegate void ExporterFunc(object obj, JsonWriter writer);

	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	internal delegate object ImporterFunc(object input);

	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

	internal struct PropertyMetadata
	{
		public System.Reflection.MemberInfo Info;
		/// <summary>
		/// Tells whether Info describes a field or a property, with Type holding its declared type.
		/// </summary>
		public bool IsField;
		public System.Type Type;
	}

	public delegate IJsonWrapper WrapperFactory();
}

/*
 * Save data is written to and read from JSON strings; SaveTag returns a separate string.
 */
namespace Miroza.SaveData
{
	public interface ISaveData
	{
		string SaveAsJson();
		void LoadFromJson(string json);
		string SaveTag();
	}
}

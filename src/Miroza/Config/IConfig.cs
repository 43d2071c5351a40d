/*
 * A config object fills its own fields from a JSON string passed to Fill.
 */
namespace Miroza.Config
{
	public interface IConfig
	{
		void Fill(string jsonstr);
	}
}

// The framework's message centre, which ExploreGearInfoNode imports but does not use: only the
// namespace is needed.
namespace Miroza.Plugins.MsgCenter
{
}

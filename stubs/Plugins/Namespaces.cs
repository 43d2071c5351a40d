// Stand-ins for namespaces that src names only in `using` lines (Spine, Spine.Unity, MasterAudio,
// XLSDK, UnityEngineInternal): a namespace exists only when it holds a type, so each holds one
// internal placeholder.
namespace Spine { internal static class Placeholder { } }
namespace Spine.Unity { internal static class Placeholder { } }
namespace DarkTonic.MasterAudio { internal static class Placeholder { } }
namespace XLSDK { internal static class Placeholder { } }
namespace UnityEngineInternal { internal static class Placeholder { } }

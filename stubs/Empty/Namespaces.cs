// Stands in for namespaces that src imports but does not use: a namespace exists in an assembly only through a type, so each holds one empty internal one.
namespace DevTools { internal static class Namespace { } }
namespace XD { internal static class Namespace { } }
namespace Smooth.Slinq { internal static class Namespace { } }
namespace LeTai.Asset.TranslucentImage { internal static class Namespace { } }
namespace Holoville.HOTween { internal static class Namespace { } }
namespace Holoville.HOTween.Plugins { internal static class Namespace { } }
namespace UnityEngine.UI { internal static class Namespace { } }
namespace Facebook.Unity { internal static class Namespace { } }

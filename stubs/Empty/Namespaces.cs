// Stands in for namespaces that src imports but does not use: only their names are needed.
namespace DevTools { }
namespace XD { }
namespace Smooth.Slinq { }
namespace LeTai.Asset.TranslucentImage { }
namespace Holoville.HOTween { }
namespace Holoville.HOTween.Plugins { }
namespace UnityEngine.UI { }
namespace Facebook.Unity { }

// Stand-in for the Curvy generator internals that the copied files in src/FluffyUnderware/Curvy/Generator use: modules, slots and links by id.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy.Generator {
	public class CGDataRequestParameter {
	}

	public class SlotInfo {
		public string Name;
	}

	public class CGModuleSlot {
		public CGModule Module { get; set; }
		public SlotInfo Info { get; set; }
		public List<CGModuleSlot> LinkedSlots { get; set; } = new List<CGModuleSlot>();

		public static implicit operator bool(CGModuleSlot slot) {
			return !ReferenceEquals(slot, null);
		}
	}

	public class CGModuleInputSlot : CGModuleSlot {
	}

	public class CGModuleOutputSlot : CGModuleSlot {
	}

	public class CGModule : MonoBehaviour {
		public int UniqueID;
		public List<CGModuleInputSlot> Input = new List<CGModuleInputSlot>();
		public List<CGModuleOutputSlot> Output = new List<CGModuleOutputSlot>();

		public CGModuleInputSlot GetInputSlot(string name) {
			return Input.Find(s => s.Info.Name == name);
		}

		public CGModuleOutputSlot GetOutputSlot(string name) {
			return Output.Find(s => s.Info.Name == name);
		}
	}

	public class CurvyGenerator : MonoBehaviour {
		public static Color DefaultModuleColor = new Color(0.85f, 0.85f, 0.85f);
		public Dictionary<int, CGModule> ModulesByID = new Dictionary<int, CGModule>();
	}
}

namespace FluffyUnderware.Curvy.Generator.Modules {
	internal static class Namespace { }
}

namespace FluffyUnderware.Curvy.Utils {
	/// <summary>Wraps a reference so its hash is the reference's identity.</summary>
	public class RefObject<T> where T : class {
		public T Value;

		public RefObject(T value) {
			Value = value;
		}

		public override int GetHashCode() {
			return Value == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Value);
		}
	}
}

/*
 * Records a connection from an output slot to an input slot by module unique ID and slot name, so
 * the link can be serialized without holding slot objects. Building a link from slots also
 * registers each slot in the other's LinkedSlots list. RemoveReferencesINTERNAL undoes that by
 * resolving both slots again through the generator's ModulesByID. The copy constructor copies only
 * the IDs and names and adds no slot references.
 */
using UnityEngine;
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator;
using System;

namespace FluffyUnderware.Curvy.Generator {
	[Serializable]
	public class CGModuleLink {
		[SerializeField]
		int m_OutModuleID;
		[SerializeField]
		string m_OutSlotName;
		[SerializeField]
		int m_InModuleID;
		[SerializeField]
		string m_InSlotName;
		
		public CGModuleLink(CGModuleSlot outSlot,CGModuleSlot inSlot) {
			// If either slot is null, the fields stay at their defaults and nothing is linked;
			// only an error is logged.
			if (outSlot && inSlot) {
				
				m_OutModuleID=outSlot.Module.UniqueID;
				m_OutSlotName=outSlot.Info.Name;
				m_InModuleID=inSlot.Module.UniqueID;
				m_InSlotName=inSlot.Info.Name;
				AddReferencesINTERNAL(outSlot,inSlot);
			} else
				Debug.LogError("PCGModuleLink.ctor(): a Slot is null!");
		}
		
		public CGModuleLink(CGModuleLink source) {
			m_OutModuleID=source.m_OutModuleID;
			m_OutSlotName=source.m_OutSlotName;
			m_InModuleID=source.m_InModuleID;
			m_InSlotName=source.m_InSlotName;
		}

		public int OutputModuleID { get { return m_OutModuleID; } }
		public int InputModuleID { get { return m_InModuleID; } }
		public string OutputSlotName { get { return m_OutSlotName; } }
		public string InputSlotName { get { return m_InSlotName; } }
		
		public bool IsSame(CGModuleLink o) {
			return m_OutModuleID == o.m_OutModuleID && m_OutSlotName == o.m_OutSlotName && m_InModuleID == o.m_InModuleID && m_InSlotName == o.m_InSlotName;
		}

		public bool IsUsing(CGModule module)
		{
			return m_OutModuleID == module.UniqueID || m_InModuleID == module.UniqueID;
		}
		
		public bool IsBetween(CGModuleSlot one, CGModuleSlot another) {
			// The match works in either direction: whichever of the two slots fits the output side
			// must pair with the other on the input side.
			return (isOut(one) && isIn(another)) || (isOut(another) && isIn(one));
		}
		
		internal void AddReferencesINTERNAL(CGModuleSlot outSlot,CGModuleSlot inSlot) {
			if (outSlot && inSlot) {
				// The Contains checks keep both lists free of duplicates when references are added
				// again for the same pair.
				if (!outSlot.LinkedSlots.Contains(inSlot))
					outSlot.LinkedSlots.Add(inSlot);
				if (!inSlot.LinkedSlots.Contains(outSlot))
					inSlot.LinkedSlots.Add(outSlot);
			}
		}
		
		internal void RemoveReferencesINTERNAL(CurvyGenerator generator) {
			CGModuleOutputSlot outSlot=generator.ModulesByID[OutputModuleID].GetOutputSlot(OutputSlotName);
			CGModuleInputSlot inSlot=generator.ModulesByID[InputModuleID].GetInputSlot(InputSlotName);
			if (outSlot && inSlot) {
				outSlot.LinkedSlots.Remove(inSlot);
				inSlot.LinkedSlots.Remove(outSlot);
			} 
		}
		
		/// <summary>
		/// The argument order is input ID first, then output ID; the slot names are left unchanged.
		/// </summary>
		public void SetModuleIdINTERNAL(int inID,int outID) {
			m_InModuleID=inID;
			m_OutModuleID=outID;
		}
		
		private bool isOut(CGModuleSlot s) {
			return s.Module.UniqueID == m_OutModuleID && s.Info.Name == m_OutSlotName;
		}
		private bool isIn(CGModuleSlot s) {
			return s.Module.UniqueID == m_InModuleID && s.Info.Name == m_InSlotName;
		}
		/// <summary>
		/// Lets code test a link for null with a plain boolean check, such as `if (link)`.
		/// </summary>
		public static implicit operator bool(CGModuleLink a) {
			return !object.ReferenceEquals(a, null);
		}
	}
}

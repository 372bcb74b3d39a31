/*
 * A class attribute, at most one per class, that gives the menu entry plus an optional module
 * name, description and version. CompareTo orders attributes by MenuName, so sorting them sorts by
 * menu name.
 */
using UnityEngine;
using System;
using FluffyUnderware.Curvy;

namespace FluffyUnderware.Curvy.Generator
{
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleInfoAttribute : Attribute, IComparable {
		public readonly string MenuName;
        public string ModuleName;
        public string Description;
        public string Version = "1.0";

        public ModuleInfoAttribute(string name)
        {
            MenuName = name;
        }

        public int CompareTo(object obj) {
			return this.MenuName.CompareTo(((ModuleInfoAttribute)obj).MenuName);
		}
	}
}

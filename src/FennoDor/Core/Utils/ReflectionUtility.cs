/*
 * Fills public fields of a MonoBehaviour from its children by field name, and reads prefab-loading
 * data from types and fields. AutoFindObject and AutoBindObject only look at fields declared on
 * the object's own class. For each marked field that is still empty, they look up a child with the
 * same name as the field. They store either that child GameObject or a component of the field's
 * type taken from it. Both return false when any marked field is still null afterwards, and the
 * GetPrefabAttribute overloads return the first PrefabAutoLoadAttribute found.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace FennoDor.Core.Utils {
	[AttributeUsage(AttributeTargets.Field)]
	public class AutoFindAttribute : Attribute {
		public AutoFindAttribute() { }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public class AutoBindAttribute : Attribute {
		public AutoBindAttribute() { }
	}

	/// <summary>
	/// With no AttributeUsage, this can go on any target but only once per member, so
	/// GetPrefabAttribute reads a single instance from a type or a field.
	/// </summary>
	public class PrefabAutoLoadAttribute : Attribute {

		public PrefabAutoLoadAttribute(string prefab, Type scriptType, string assetBundleName = "ui/prefab") {
			PrefabName = prefab;
			this.AssetBundleName = assetBundleName;

			ScritpType = scriptType;
		}

		public string PrefabName { get; private set; }

		public string AssetBundleName { get; private set; }

		public Type ScritpType { get; private set; }
	}


	public static class ReflectionUtility {
		public static bool AutoFindObject(MonoBehaviour obj) {
			FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			bool allGood = true;
			foreach (var field in fields) {
				object[] att = field.GetCustomAttributes(typeof(AutoFindAttribute), false);
				if (att.Length <= 0) 
					continue;

				object val = field.GetValue(obj);
				// A field that already holds a value is kept, unless that value's ToString gives
				// "null"; such a value is treated as empty and looked up again.
				if (val != null && val.ToString() != "null") 
					continue;

				GameObject child = UnityUtility.FindChild(obj.gameObject, field.Name);

                // A GameObject field gets the child itself, even when that is null; any other
                // field type gets the child's component of that type, and stays as it was when no
                // child matches.
                if (field.FieldType == typeof(GameObject))
		        {
                    field.SetValue(obj, child);
		        }
                else if (child != null)
				{
                    field.SetValue(obj, child.GetComponent(field.FieldType));
		        }

                // The field is read back after assignment because GetComponent can also give null;
                // one failure clears allGood, but the loop still fills the remaining fields.
                if (field.GetValue(obj) == null)
                {
                    allGood = false;
                }

			}
			return allGood;
		}

		/// <summary>
		/// Works like AutoFindObject, but fills the fields marked AutoBind and adds the component
		/// to the child when it lacks one.
		/// </summary>
		public static bool AutoBindObject(MonoBehaviour obj) {
			FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			bool allGood = true;
			foreach (var field in fields) {
				object[] att = field.GetCustomAttributes(typeof(AutoBindAttribute), false);
				if (att.Length <= 0) 
					continue;

				object val = field.GetValue(obj);
				if (val != null && val.ToString() != "null") 
					continue;

				GameObject child = UnityUtility.FindChild(obj.gameObject, field.Name);

				if (field.FieldType == typeof(GameObject)) {
                    field.SetValue(obj, child);
				} else if (child != null) {
                    field.SetValue(obj, UnityUtility.AddComponentIfNeed(child, field.FieldType));
				}

                if (field.GetValue(obj) == null) {
                    allGood = false;
				}

			}
			return allGood;
		}

        public static PrefabAutoLoadAttribute GetPrefabAttribute(Type type)
        {
            object[] att =
                type.GetCustomAttributes(typeof(PrefabAutoLoadAttribute), false);
            if (att.Length > 0)
            {
                return att[0] as PrefabAutoLoadAttribute;
            }

            return null;
        }

        public static PrefabAutoLoadAttribute GetPrefabAttribute(FieldInfo field)
        {
            object[] att =
                field.GetCustomAttributes(typeof(PrefabAutoLoadAttribute), false);
            if (att.Length > 0)
            {
                return att[0] as PrefabAutoLoadAttribute;
            }

            return null;
        }

	}
}

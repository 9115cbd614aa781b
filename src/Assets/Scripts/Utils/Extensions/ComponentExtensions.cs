/*
 * Clones a component onto another GameObject by reflection. A new component of the same runtime
 * type is added, then every public field and every public property with both a getter and a setter
 * is copied across. Non-public fields, including serialized private ones, are not copied.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using System;
    using System.Reflection;
    using UnityEngine;

    public static class ComponentExtensions
    {
        public static T CopyTo<T>(this T component, GameObject ojb)
            where T : Component
        {
            Type type = component.GetType();
            T newlyAdded = ojb.AddComponent(type) as T;
            FieldInfo[] fieldInfo = type.GetFields();
            foreach (FieldInfo f in fieldInfo)
            {
                f.SetValue(newlyAdded, f.GetValue(component));
            }
            PropertyInfo[] propertyInfo = type.GetProperties();
            foreach (PropertyInfo p in propertyInfo)
            {
                if (p.CanWrite && p.CanRead)
                {
                    p.SetValue(newlyAdded, p.GetGetMethod().Invoke(component, null), null);
                }
            }

            return newlyAdded;
        }
    }
}

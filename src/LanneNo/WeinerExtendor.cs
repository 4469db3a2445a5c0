/*
 * Extension methods that write a field, read a field or call a method by name through reflection,
 * always looking the member up on the compile-time type T rather than the object's runtime type.
 */
using System.Reflection;
using UnityEngine;

namespace LanneNo
{
    public static class WeinerExtendor
    {
        public static T SetField<T>(this T self, string name, object value) where T : class
        {
            // Casting -1 sets every BindingFlags bit, so public, non-public, instance and static
            // fields all match; an unknown name is skipped without error and self still returns
            // for chaining.
            FieldInfo field = typeof(T).GetField(name, (BindingFlags)(-1));
            if (field != null)
            {
                field.SetValue(self, value);
            }
            return self;
        }
        public static object GetField<T>(this T self, string name) where T : class
        {
            FieldInfo field = typeof(T).GetField(name, (BindingFlags)(-1));
            if (field != null)
            {
                return field.GetValue(self);
            }
            // A missing field and a field holding null both return null.
            return null;
        }
        public static object InvokeMethod<T>(this T obj, string methodName, params object[] args)
        {
            // GetDeclaredMethod finds only methods declared on T itself; an unknown name leaves
            // methodInfo null, so Invoke throws.
            var methodInfo = typeof(T).GetTypeInfo().GetDeclaredMethod(methodName);
            return methodInfo.Invoke(obj, args);
        }
    }
}

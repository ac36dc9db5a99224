// Stand-in for the maker's UtilsStandard library (not available): deep copy of an object graph.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UtilsStandard
{
    public static class CloneManager
    {
        sealed class SameObject : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Deep copy, field by field: every object reached is copied once (shared references stay
        /// shared within the copy). Strings, reflection objects and encodings are shared. Event
        /// handlers are kept only where they call into the copied graph (rebound to the copy).
        /// </summary>
        public static T CopyObject<T>(T obj) => (T)Copy(obj, new Dictionary<object, object>(new SameObject()));

        static object Copy(object o, Dictionary<object, object> copies)
        {
            if (o == null || o is string || o is MemberInfo || o is Encoding) return o;
            Type t = o.GetType();
            if (t.IsPrimitive || t.IsEnum) return o;
            if (copies.TryGetValue(o, out object c)) return c;
            if (o is Delegate d) return Rebind(d, copies);
            c = memberwiseClone.Invoke(o, null);
            copies[o] = c;
            if (o is Array a)
            {
                if (t.GetElementType().IsPrimitive) return c;
                if (a.Rank != 1) throw new NotSupportedException(t.Name);
                for (int i = 0; i < a.Length; i++) ((Array)c).SetValue(Copy(a.GetValue(i), copies), i);
                return c;
            }
            for (Type ty = t; ty != null; ty = ty.BaseType)
                foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(c, Copy(f.GetValue(o), copies));
            return c;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> copies)
        {
            Delegate r = null;
            foreach (Delegate h in d.GetInvocationList())
                if (h.Target != null && copies.TryGetValue(h.Target, out object target))
                    r = Delegate.Combine(r, Delegate.CreateDelegate(h.GetType(), target, h.Method));
            return r;
        }
    }
}

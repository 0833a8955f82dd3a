/*
 * Builds a readable signature for a method, for example NS.Outer.Inner.Run[Int32](String name,
 * Int32 count). Any exception while reflecting, including one from a method with no declaring
 * type, yields an empty string.
 */
using System;
using System.Reflection;
namespace DALRORO.Analytics.Monitor
{
    internal static class Formatter
    {
        internal static string FormatMethod(MethodBase m)
        {
            if (m == null)
            {
                return "";
            }
            string s;
            try
            {
                s = "";
                // Walks outward through the enclosing types and puts each name in front, so Inner
                // and then Outer give "Outer.Inner.".
                for (Type t = m.DeclaringType; t != null; t = t.DeclaringType)
                {
                    s = t.Name + "." + s;
                }
                s = (string.IsNullOrEmpty(m.DeclaringType.Namespace)
                         ? ""
                         : m.DeclaringType.Namespace + ".") + s;
                string args = "";
                foreach (ParameterInfo p in m.GetParameters())
                {
                    args += (args == "" ? "" : ", ") + p.ParameterType.Name + " " + p.Name;
                }
                string gargs = "";
                if (m.IsGenericMethod)
                {
                    foreach (Type t in m.GetGenericArguments())
                    {
                        // Generic arguments are joined with a bare comma, while parameters use a
                        // comma and a space.
                        gargs += (gargs == "" ? "" : ",") + t.Name;
                    }
                    gargs = "[" + gargs + "]";
                }
                s = s + m.Name + gargs + "(" + args + ")";
            }
            catch(Exception)
            {
                s = "";
            }
            return s;
        }
    }
}

/*
 * Helpers that build the JSDict and JSArray containers WebGLFacebook fills for each request, turn
 * objects into JSON through MiniJSON, and copy strings into unmanaged memory so request data can
 * cross into the page script.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Facebook.MiniJSON;

namespace Facebook
{
    public class JSUtils
    {
        public static JSDict Dict()
        {
            return new JSDict();
        }

        /// <summary>
        /// Copies every entry into a new JSDict. A null source gives an empty one, which is what
        /// callers get when they pass no event parameters.
        /// </summary>
        public static JSDict Dict(Dictionary<string, object> fromDict)
        {
            JSDict dict = new JSDict();

            if (fromDict != null) {
                foreach (KeyValuePair<string, object> kvp in fromDict) {
                    dict.Add(kvp.Key, kvp.Value);
                }
            }
            return dict;
        }

        /// <summary>
        /// Arguments alternate key, value, so Dict("a", 1, "b", true) gives a → 1 and b → true. An
        /// odd count throws before anything is added, and keys go through ToString.
        /// </summary>
        public static JSDict Dict(params object[] list)
        {
            JSDict dict = Dict();
            if (list.Length % 2 != 0) {
                throw new Exception("Parameters must be pairs of string keys and object values");
            }

            for (int i = 0; i < list.Length; i += 2) {
                string key = list[i].ToString();
                object val = list[i + 1];
                dict[key] = val;
            }

            return dict;
        }

        public static JSArray Array()
        {
            return new JSArray();
        }

        public static JSArray Array(params object[] list)
        {
            JSArray array = Array();

            for (int i = 0; i < list.Length; i++) {
                object val = list[i];
                array[i] = val;
            }

            return array;
        }

        public static string stringify(object obj)
        {
            return Json.Serialize(obj);
        }

        // NOTE: By default strings are marshaled as UTF-16. See 'May 2013' blog entry
        // at http://blogs.unity3d.com/2013/05/.  Use of Marshal.StringToHGlobalAnsi ensures
        // the string is properly encoded before sending it into WebGLLib to cross the
        // C#/C++-Emscripten-C++/Javascript boundaries
        public static IntPtr encodeString(string value)
        {
            // The returned pointer refers to unmanaged memory allocated by Marshal, which its
            // holder must release with Marshal.FreeHGlobal.
            return Marshal.StringToHGlobalAnsi(value);
        }
    }
}

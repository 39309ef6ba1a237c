/*
 * Entry points that WebGLFacebook calls with encoded request data. Each one here only logs through
 * UnimplementedHere and ignores its pointer argument. Nothing here calls back into WebGLFacebook,
 * so no OnInitResponse, OnLoginResponse or OnFBUIResponse follows, and init callbacks and
 * registered delegates are not invoked through this path.
 */
using UnityEngine;
using System;

namespace Facebook
{
    /// <summary>
    /// Provides non-operational library interface. Allows game code to call
    /// Facebook functions without having to guard the code with #if WEBGL and
    /// UNITY_EDITOR. For example, a call to any of these functions in an iphone
    /// build is a no-op.
    /// </summary>
    public class WebGLLib
    {
        /// <summary>
        /// Set to true by WebGLJSBridge.OnJSLibsInjected. It is volatile, so a write from one
        /// thread is seen by reads on another.
        /// </summary>
        public static volatile bool isWebGLLibInitialized = false;

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void UnimplementedHere()
        {
            // Only logs through Debug.Log. It does not throw, so callers carry on as if the
            // request had been sent.
            Debug.Log("This function doesn't work outside of the emscripten WebGL client environment");
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void ActivateApplication()
        {
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void AppEventsLogEvent(IntPtr encoded_string)
        {
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void AppEventsLogPurchase(IntPtr encoded_string)
        {
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void FBUI(IntPtr encoded_string)
        {
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void GetDeepLink(IntPtr encoded_string)
        {
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void Init(IntPtr encoded_string)
        {
            // No OnInitResponse follows, so isInitialized stays false and the Init callback is not
            // run.
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void InjectJSLibrary()
        {
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void Login(IntPtr encoded_string)
        {
            // Auth delegates added by Login get no answer, and isLoggedIn keeps its previous
            // value.
            UnimplementedHere();
        }

        /// <summary>
        /// Prints a message to stating that the function is not
        /// available in the current environment (such as the editor).
        /// </summary>
        public static void Logout()
        {
            UnimplementedHere();
        }
    }
}

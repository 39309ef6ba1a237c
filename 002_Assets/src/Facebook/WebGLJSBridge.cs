/*
 * Receives a message once the page scripts are injected and then marks WebGLLib as ready.
 */
using UnityEngine;

namespace Facebook {

    internal class WebGLJSBridge : MonoBehaviour {
        public static string BRIDGE_NAME = "WebGLBridge";

        public void OnJSLibsInjected() {
            WebGLLib.isWebGLLibInitialized = true;
        }

    }

}

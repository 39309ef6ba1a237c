/*
 * Sends RPRequest objects over Unity's WWW from a coroutine, adding application and platform
 * headers, plus a session header when a user is signed in. One shared instance is built lazily by
 * Instance. Its constructor reads the keys once from ParseConfig and leaves them null if that
 * config is absent. SendRequest must be run with StartCoroutine: it yields on the WWW object until
 * the response arrives, then passes it to request.SetResults.
 */
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BelveTec
{
    public class RPConnector
    {
        protected static RPConnector instance;
        protected string applicationID;
        protected string platformKey;

        public RPConnector()
        {
            var parseConfig = PlatformConstants.GetConfig<ParseConfig>();
            if(parseConfig != null)
            {
                applicationID = parseConfig.ApplicationKey;
                platformKey = parseConfig.DotNetKey;
            }
        }

        public static RPConnector Instance
        {
            get
            {
                if (instance == null)
                    instance = new RPConnector();
                return instance;
            }
        }

        public IEnumerator SendRequest(RPRequest request)
        {
            request.SetHeader("X-Parse-Application-Id", this.applicationID);
            string platformHeader = "X-Parse-Windows-Key";
            request.SetHeader(platformHeader, this.platformKey);
            if (RPUser.CurrentUser != null && !string.IsNullOrEmpty(RPUser.CurrentUser.SessionToken))
                request.SetHeader("X-Parse-Session-Token", RPUser.CurrentUser.SessionToken);

            WWW wwwInst = new WWW(request.URL, request.PostData, request.Headers);

            yield return wwwInst;

            request.SetResults(wwwInst);
        }
    }
}

/*
 * Represents the remote user record and a static current user. LoginViaFacebook posts facebook
 * auth data to the user class, parses the reply into an RPUser and stores it as CurrentUser before
 * calling back; Save updates the record at its objectId. The session token is lifted out of the
 * fields into its own member.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MiniJSON;

namespace BelveTec
{

    public class RPUser : RPObject
    {
        protected string sessionToken;

        public RPUser()
        {    
        }

        public RPUser(string json) : base(json) 
        {
            // Session token and auth data are taken out of the field map, so a later Save never
            // sends them; a reply that is not a JSON object leaves data null and these checks
            // throw.
            if (data.ContainsKey("sessionToken"))
            {
                sessionToken = data["sessionToken"] as string;
                data.Remove("sessionToken");
            }

            if (data.ContainsKey("authData"))
            {
                data.Remove("authData");
            }
        }

        /// <summary>
        /// Set only when a login reply parses.
        /// </summary>
        static public RPUser CurrentUser {get; set;}

        static public IEnumerator LoginViaFacebook(string fbUserId, string fbAccessToken, DateTime accessTokenExpiresAt, Action<RPRequest, RPUser> onComplete)
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"authData", 
                    new Dictionary<string, object>
                    {
                        {"facebook", 
                            new Dictionary<string, object>
                            {
                                {"id", fbUserId},
                                {"access_token", fbAccessToken},
                                {"expiration_date", accessTokenExpiresAt.ToString("o")}
                            }
                        }
                    }
                }
            };

            RPRequest request = new RPRequest("/classes/_User", body);
            RPUser user = null;
            // A reply that fails to parse is logged and ends the loop with user null; a parsed
            // reply ends it after one pass, since user is then non-null. Either way onComplete
            // gets the request so the caller can check Error.
            do
            {
                UnityEngine.Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
                yield return pending;
                UnityEngine.Debug.Log("Login response received.");
                
                try
                {
                    // We do this in a try block to protect against parse's sometimes mal-formed JSON.
                    user = new RPUser(request.ResponseBody);
                    RPUser.CurrentUser = user;    
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("Error processing response for user: " + ex.ToString());
                    UnityEngine.Debug.LogError("Response was: " + request.ResponseBody);
                    break;
                }
            }
            while(user == null);

            onComplete(request, user);
        }

        public string SessionToken
        {
            get { return sessionToken ; }
        }

        public IEnumerator Save(Action onComplete)
        {
            // Without an objectId there is no record path, so the callback runs at once and
            // nothing is sent.
            if (string.IsNullOrEmpty(ObjectId))
            {
                UnityEngine.Debug.LogError("BelveTec can't save user that wasn't retrieved by login!");
                onComplete();
                yield break;
            }


            Dictionary<string, object> dataCopy = new Dictionary<string, object>(data);
            dataCopy["_method"] = "PUT";
            dataCopy["_noBody"] = false;
            dataCopy.Remove("createdAt");
            dataCopy.Remove("updatedAt");
            dataCopy.Remove("username");

            RPRequest request = new RPRequest("/classes/_User/" + ObjectId, dataCopy);
            UnityEngine.Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
            yield return pending;

            // The response is not read; onComplete runs once the request finishes, whatever its
            // outcome.
            onComplete();
        }
    }

}

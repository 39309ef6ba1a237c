/*
 * Wraps a JSON-style dictionary as a remote object record with an id and class name, and syncs it
 * through coroutines. Save builds a request from a copy of the fields, sends it through the shared
 * connector on the shared runner, and writes back any objectId the server returns; GetWhere
 * queries a class and hands back the first match. Each request body names its verb in the _method
 * field.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MiniJSON;

namespace BelveTec
{
    public class RPObject
    {
        /// <summary>
        /// Field map behind every accessor; the json constructor leaves it null when the text is
        /// not a JSON object, and the dictionary constructors keep the caller's dictionary itself
        /// rather than copying it.
        /// </summary>
        protected Dictionary<string, object> data;

        public RPObject()
        {
            this.data = new Dictionary<string, object>();
        }

        public RPObject(string json)
        {
            this.data = Json.Deserialize(json) as Dictionary<string, object>;
        }

        public RPObject(Dictionary<string, object> jsonData)
        {
            this.data = jsonData;
        }

        public RPObject(string className, Dictionary<string, object> jsonData)
        {
            this.data = jsonData;
            this.ClassName = className;
        }

        public object this[string key]
        {
            // Getting a missing key throws KeyNotFoundException, as with any Dictionary; check
            // ContainsKey first.
            get { return this.data[key]; }
            set { this.data[key] = value; }
        }

        public string ObjectId
        {
            get
            {
                if (data.ContainsKey("objectId"))
                {
                    return data["objectId"] as string;
                }
                else
                {
                    Debug.Log("Asked for null ObjectId from RPObject.");
                    return null;
                }
            }

        }

        public string ClassName
    {
            get
            {
                if (data.ContainsKey("className"))
                {
                    return data["className"] as string;
                }
                else
                {
                    Debug.Log("Asked for className for parse object that doesn't have one.");
                    return null;
                }
            }
            set
            {
                if (data.ContainsKey ("className"))
                {
                    // Overwriting only logs a warning; the new name is still stored.
                    Debug.LogWarning("WARNING: You are changing the className of an existing Parse object from: " + data["className"] + " to: " + value + " and you should probably reconsider.");
                }
                data["className"] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return this.data.ContainsKey(key);
        }

        #region network calls
        public IEnumerator Save(Action onComplete = null)
        {
            // With an objectId the record is updated at its own path (PUT); without one it is
            // created under the class path (POST).
            string saveUrl = "/classes/" + ClassName + "/" + ObjectId;
            string method = "PUT";
            if (string.IsNullOrEmpty(ObjectId))
            {
                method = "POST";
                saveUrl = "/classes/" + ClassName;
            }

            // Works on a copy so the marker fields and removals below never touch the stored data;
            // createdAt, updatedAt, username and className are dropped from what is sent.
            Dictionary<string, object> dataCopy = new Dictionary<string, object>(data);
            dataCopy["_method"] = method;
            dataCopy["_noBody"] = false;
            if (dataCopy.ContainsKey("createdAt"))
            {
                dataCopy.Remove("createdAt");
            }

            if (dataCopy.ContainsKey("updatedAt"))
            {
                dataCopy.Remove("updatedAt");
            }

            if (dataCopy.ContainsKey("username"))
            {
                dataCopy.Remove("username");
            }

            if (dataCopy.ContainsKey("className"))
            {
                dataCopy.Remove("className");
            }

            RPRequest request = new RPRequest(saveUrl, dataCopy);
            Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
            yield return pending;
            Debug.Log(request.ResponseBody);

            // Storing the returned objectId makes the next Save an update instead of another
            // create. onComplete runs whether or not the response parsed.
            Dictionary<string, object> responseDict = Json.Deserialize(request.ResponseBody) as Dictionary<string, object>;
            if (responseDict != null && responseDict.ContainsKey("objectId"))
            {
                data["objectId"] = responseDict["objectId"];
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

        public static IEnumerator GetWhere(string className, Dictionary<string, object> whereConstraints, Action<RPRequest, RPObject> onComplete)
        {
            string whereString = null;
            if (whereConstraints != null)
            {
                // Null constraints leave the query as a bare ?where= with nothing after it.
                whereString = Uri.EscapeUriString(Json.Serialize(whereConstraints));
            }

            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"_method", "GET"},
                {"_noBody", true}
            };

            Debug.Log("Retrieving: " + "/classes/" + className + "?where=" + whereString);
            RPRequest request = new RPRequest("/classes/" + className + "?where=" + whereString, requestData);
            Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
            yield return pending;
            Debug.Log(request.ResponseBody);

            Dictionary<string, object> responseDict = Json.Deserialize(request.ResponseBody) as Dictionary<string, object>;
            // An unparseable response or an empty results list gives a null object, and only the
            // first result is used. The request is passed along so callers can read Error.
            List<object> results = responseDict != null && responseDict.ContainsKey("results") ? responseDict["results"] as List<object> : new List<object>();
            RPObject firstResult = results.Count > 0 ? new RPObject(className, results[0] as Dictionary<string, object>) : null;

            if (onComplete != null)
            {
                onComplete(request, firstResult);
            }
        }
        #endregion

        /// <summary>
        /// Wraps a time as the service's date object: ISO 8601 round-trip text ("o" format) tagged
        /// with __type Date.
        /// </summary>
        public static Dictionary<string, object> ParseDateTime(DateTime dt)
        {
            return new Dictionary<string, object>
            {
                {"iso", dt.ToString("o")},
                {"__type", "Date"}
            };
        }
    }

}

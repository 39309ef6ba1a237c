/*
 * Passes SDK requests in browser builds to the page script: each request is packed into a JSDict,
 * encoded and handed to a WebGLLib entry point, and answers come back through the public
 * On...Response methods the script calls. A request with a callback registers it through
 * AddFacebookDelegate and sends the returned id as callback_id, and OnFBUIResponse and
 * OnURLResponse use the echoed id to find the delegate. Init must run first, because it stores the
 * callback that OnInitResponse invokes. Login state lives in inherited fields: OnLoginResponse
 * sets them and OnLogoutResponse clears them.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook
{
    /// <summary>
    /// The implementation of the Facebook SDK for WebGL.
    /// </summary>
    public class WebGLFacebook : AbstractFacebook, IFacebook
    {
        /// <summary>
        /// The object that will be invoked once the SDK has
        /// completed initialization.
        /// </summary>
        InitDelegate onInitCallback;


        #region JS INTERFACE

        /// <summary>
        /// Called from the JS library when the FB SDK has successfully
        /// initialized itself and the ready to accept API calls.
        /// </summary>
        public void OnInitResponse()
        {
            // The flag is set before the callback runs, so code inside the callback already sees
            // the SDK as initialized.
            isInitialized = true;
            onInitCallback();
        }

        /// <summary>
        /// Called form the JS library when the result of an authentication
        /// (login) action.  jsonResponse may contain two keys: authResponse and
        /// userID.  The return data is the same as documented under the
        /// statusChange event.
        /// <see href="https://developers.facebook.com/docs/reference/javascript/FB.login/v2.0">
        /// FB.login</see>
        /// </summary>
        /// <param name='jsonResponse'>
        /// JSON formatted response data.
        /// </param>
        public void OnLoginResponse(string jsonResponse)
        {
            Dictionary<string, object> response =
                Json.Deserialize(jsonResponse) as Dictionary<string, object>;


            // An authResponse entry means the user signed in. Its dictionary supplies the token,
            // the user id and the token's lifetime in seconds.
            if (response ["authResponse"] != null) {
                Dictionary<string, object> unityResponse = (Dictionary<string, object>)response ["authResponse"];

                isLoggedIn = true;
                accessToken = (string)unityResponse ["accessToken"];
                userId = (string)unityResponse ["userID"];
                // The lifetime must deserialize as a long for the cast to succeed. An expiresIn of
                // 3600 sets the expiry one hour after the local clock's current time.
                accessTokenExpiresAt = DateTime.Now.AddSeconds(Convert.ToDouble((long)unityResponse ["expiresIn"]));
            } else {
                isLoggedIn = false;
            }

            // Auth delegates hear back on both success and failure, and they receive the raw JSON
            // text.
            OnAuthResponse(new FBResult(jsonResponse));
        }


        /// <summary>
        /// Called from the JS library when the result of FB.logout is
        /// complete.
        /// <see href="https://developers.facebook.com/docs/reference/javascript/FB.logout/"
        /// > FB.login</see>
        /// </summary>
        /// <param name='jsonResponse'>
        /// JSON formatted response data.
        /// Will be null string.
        /// </param>
        public void OnLogoutResponse(string jsonResponse)
        {
            // The argument is not read. Local state is cleared, and the expiry is set to the
            // current time.
            accessToken = null;
            userId = null;
            accessTokenExpiresAt = DateTime.Now;
            isLoggedIn = false;
        }


        /// <summary>
        /// Called from the JS library when the result of an FB.ui action.
        /// response contains four keys: callback_id, response, from_url,
        /// status_url.
        /// </summary>
        /// <param name='jsonResponse'>
        /// JSON formatted response data.
        /// </param>
        public void OnFBUIResponse(string jsonResponse)
        {
            Dictionary<string, object> response =
                Json.Deserialize(jsonResponse) as Dictionary<string, object>;

            // Only answers that carry a callback_id reach a delegate. The inner response is
            // serialized back to JSON so that FBResult gets text.
            if (response["callback_id"] != null) {
                OnFacebookResponse(response["callback_id"].ToString(),
                    new FBResult(Json.Serialize(response["response"])));
            }
        }

        /// <summary>
        /// Called from the JS library when the result of an FB.api action.
        /// response contains two keys: callback_id and response.
        /// </summary>
        /// <param name='jsonResponse'>
        /// JSON formatted response data.
        /// <see href="https://developers.facebook.com/docs/reference/javascript/FB.apiwhich"
        /// > FB.api</see>
        /// </param>
        public void OnURLResponse(string jsonResponse)
        {
            Dictionary<string, object> response =
                Json.Deserialize(jsonResponse) as Dictionary<string, object>;

            // Routed the same way as FB.ui answers, by the callback_id echoed back from the
            // request.
            if (response["callback_id"] != null) {
                OnFacebookResponse(response["callback_id"].ToString(),
                    new FBResult(Json.Serialize(response["response"])));
            }
        }

        #endregion

        #region IFACEBOOK IMPLEMENTATION

        /// <summary>
        /// Nothing is prepared on awake; all setup waits for Init.
        /// </summary>
        protected override void OnAwake()
        {

        }

        /// <summary>
        /// Stores the callback for OnInitResponse, then sends appId, a fixed API version and the
        /// cookie, status, xfbml and frictionlessRequests flags. appId goes through
        /// Convert.ToInt64, so a non-numeric id throws before anything reaches WebGLLib.
        /// </summary>
        public override void Init(
            InitDelegate onInitComplete,
            string appId,
            bool cookie = false,
            bool logging = true,
            bool status = true,
            bool xfbml = false,
            string channelUrl = "",
            string authResponse = null,
            bool frictionlessRequests = false,
            HideUnityDelegate hideUnityDelegate = null)
        {
            // For WebGL internal use
            onInitCallback = onInitComplete;

            // For WebGL internal use
            IntPtr jsonObj = JSUtils.Dict(
                "appId", Convert.ToInt64(appId),
                "version", "v2.2",
                "cookie", cookie,
                "status", status,
                "xfbml", xfbml,
                "frictionlessRequests", frictionlessRequests)
                .encode();

            // Only starts initialization; completion arrives later through OnInitResponse.
            WebGLLib.Init(jsonObj);
        }

        public override void Login(string scope = "", FacebookDelegate callback = null)
        {
            // Registered before the request goes out, so that OnLoginResponse can reach it through
            // OnAuthResponse.
            AddAuthDelegate(callback);

            // return_scopes asks the login answer to list the granted permissions alongside the
            // token.
            IntPtr jsonBundle = JSUtils.Dict("scope", scope, "return_scopes", true).encode();

            WebGLLib.Login(jsonBundle);
        }

        public override void Logout()
        {
            WebGLLib.Logout();
        }

        public override void AppRequest(
            string message,
            OGActionType actionType,
            string objectId,
            string[] to = null,
            List<object> filters = null,
            string[] excludeIds = null,
            int? maxRecipients = null,
            string data = "",
            string title = "",
            FacebookDelegate callback = null)
        {
            // message is required. An empty string also throws, and it is reported as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(message)) {
                throw new ArgumentNullException("message", "message cannot be null or empty!");
            }
            // actionType and objectId must come together. An actionType with an empty objectId
            // throws here, and an objectId without an actionType throws in the next check.
            if (actionType != null && string.IsNullOrEmpty(objectId)) {
                throw new ArgumentNullException(
                    "objectId",
                    "You cannot provide an actionType without an objectId");
            }
            if (actionType == null && !string.IsNullOrEmpty(objectId)) {
                throw new ArgumentNullException(
                    "actionType",
                    "You cannot provide an objectId without an actionType");
            }

            JSDict opts = JSUtils.Dict();
            opts["method"] = "apprequests";
            opts["message"] = message;

            if (to != null) {
                // Recipients are sent as one comma-joined string, so ["1", "2"] becomes "1,2".
                // excludeIds below stays an array.
                opts["to"] = string.Join(",", to);
            }
            // After the checks above, both values are present whenever actionType is set, so the
            // pair is always added together.
            if (actionType != null && !string.IsNullOrEmpty(objectId)) {
                opts["action_type"] = actionType.ToString();
                opts["object_id"] = objectId;
            }
            if (filters != null) {
                opts["filters"] = filters;
            }
            if (excludeIds != null) {
                opts["exclude_ids"] = excludeIds;
            }
            if (maxRecipients != null) {
                opts["max_recipients"] = maxRecipients.Value;
            }
            if (!string.IsNullOrEmpty(data)) {
                opts["data"] = data;
            }
            if (!string.IsNullOrEmpty(title)) {
                opts["title"] = title;
            }
            if (callback != null) {
                // The delegate's id travels with the request and comes back in OnFBUIResponse,
                // which uses it to find the delegate.
                opts["callback_id"] = AddFacebookDelegate(callback);
            }

            WebGLLib.FBUI(opts.encode());
        }

        public override void FeedRequest(
            string toId = "",
            string link = "",
            string linkName = "",
            string linkCaption = "",
            string linkDescription = "",
            string picture = "",
            string mediaSource = "",
            string actionName = "",
            string actionLink = "",
            string reference = "",
            Dictionary<string, string[]> properties = null,
            FacebookDelegate callback = null)
        {
            // Every field is optional and empty strings are left out, so only the supplied fields
            // are sent.
            JSDict opts = JSUtils.Dict("method", "feed");

            if (!string.IsNullOrEmpty(toId)) {
                opts["to"] = toId;
            }
            if (!string.IsNullOrEmpty(link)) {
                opts["link"] = link;
            }
            if (!string.IsNullOrEmpty(linkName)) {
                opts["name"] = linkName;
            }
            if (!string.IsNullOrEmpty(linkCaption)) {
                opts["caption"] = linkCaption;
            }
            if (!string.IsNullOrEmpty(linkDescription)) {
                opts["description"] = linkDescription;
            }
            if (!string.IsNullOrEmpty(picture)) {
                opts["picture"] = picture;
            }
            if (!string.IsNullOrEmpty(mediaSource)) {
                opts["source"] = mediaSource;
            }
            // Actions are added only when both name and link are given. They are sent as a JSON
            // string rather than a nested object.
            if (!string.IsNullOrEmpty(actionName) && !string.IsNullOrEmpty(actionLink)) {
                JSDict actions = JSUtils.Dict();
                actions["name"] = actionName;
                actions["link"] = actionLink;
                opts["actions"] = actions.stringify();
            }
            if (!string.IsNullOrEmpty(reference)) {
                opts["ref"] = reference;
            }
            // Each property's array decides its form. An empty array is skipped, one element
            // becomes a plain string, and two or more become a text/href object built from the
            // first two, ignoring the rest. For example, {"Level": ["5"], "Shop": ["Open", "x"]}
            // yields Level → "5" and Shop → {text: "Open", href: "x"}.
            if (properties != null) {

                JSDict props = JSUtils.Dict();

                foreach (KeyValuePair<string, string[]> kvp in properties) {
                    if (kvp.Value.Length < 1) {
                        continue;
                    }

                    if (kvp.Value.Length == 1) {
                        props.Add(kvp.Key, kvp.Value[0]);
                        continue;
                    }

                    JSDict prop = JSUtils.Dict(
                        "text", kvp.Value[0],
                        "href", kvp.Value[1]
                    );

                    props.Add(kvp.Key, prop);
                }

                // Like actions, the properties are serialized to a string first.
                opts.Add("properties", props.stringify());
            }
            if (callback != null) {
                opts["callback_id"] = AddFacebookDelegate(callback);
            }

            WebGLLib.FBUI(opts.encode());
        }

        public override void Pay(
            string product,
            string action = "purchaseitem",
            int quantity = 1,
            int? quantityMin = null,
            int? quantityMax = null,
            string requestId = null,
            string pricepointId = null,
            string testCurrency = null,
            FacebookDelegate callback = null)
        {
            // product, action and quantity are always sent, with action defaulting to purchaseitem
            // and quantity to 1. The remaining fields are sent only when set.
            JSDict opts = JSUtils.Dict("method", "pay");

            opts["product"] = product;
            opts["action"] = action;
            opts["quantity"] = quantity;

            if (quantityMin != null) {
                opts["quantity_min"] = quantityMin.Value;
            }
            if (quantityMax != null) {
                opts["quantity_max"] = quantityMax.Value;
            }
            if (!string.IsNullOrEmpty(requestId)) {
                opts["request_id"] = requestId;
            }
            if (!string.IsNullOrEmpty(pricepointId)) {
                opts["pricepoint_id"] = pricepointId;
            }
            if (!string.IsNullOrEmpty(testCurrency)) {
                opts["test_currency"] = testCurrency;
            }
            if (callback != null) {
                opts["callback_id"] = AddFacebookDelegate(callback);
            }

            WebGLLib.FBUI(opts.encode());
        }

        public override void GameGroupCreate(
            string name,
            string description,
            string privacy = "CLOSED",
            FacebookDelegate callback = null)
        {
            JSDict opts = JSUtils.Dict("method", "game_group_create");
            opts["name"] = name;
            opts["description"] = description;
            opts["privacy"] = privacy;
            // The dialog is asked to run in async display mode, and privacy defaults to CLOSED.
            opts["display"] = "async";

            if (callback != null) {
                opts["callback_id"] = AddFacebookDelegate(callback);
            }

            WebGLLib.FBUI(opts.encode());
        }

        public override void GameGroupJoin(
            string id,
            FacebookDelegate callback)
        {
            // Joins the group with the given id, also in async display mode, and answers through
            // the callback when one is given.
            JSDict opts = JSUtils.Dict("method", "game_group_join");
            opts["id"] = id;
            opts["display"] = "async";

            if (callback != null) {
                opts["callback_id"] = AddFacebookDelegate(callback);
            }

            WebGLLib.FBUI(opts.encode());
        }

        public override void PublishInstall(
            string appId,
            FacebookDelegate callback)
        {
            // Logs activation, then invokes callback at once with appId as its result text,
            // without waiting for the page. callback must not be null.
            ActivateApp(appId);

            callback(new FBResult(appId));
        }

        public override void ActivateApp(string appId)
        {
            // No appID needed, should be instantiated
            // with correct ID from the environment
            WebGLLib.ActivateApplication();
        }

        public override void GetDeepLink(FacebookDelegate callback)
        {
            // With no callback, the request goes out as an empty dictionary and no answer is
            // routed back.
            JSDict opts = new JSDict();

            if (callback != null) {
                opts["callback_id"] = AddFacebookDelegate(callback);
            }

            WebGLLib.GetDeepLink(opts.encode());
        }


        public override void AppEventsLogEvent(
            string logEvent,
            float? valueToSum,
            Dictionary<string, object> parameters)
        {

            // valueToSum is passed as is, so null is sent when it is absent. A null parameters map
            // becomes an empty data dictionary through the Dictionary overload of Dict.
            WebGLLib.AppEventsLogEvent(JSUtils.Dict(
                "eventName", logEvent,
                "valueToSum", valueToSum,
                "data", JSUtils.Dict(parameters))
            .encode());
        }

        public override void AppEventsLogPurchase(
            float logPurchase,
            string currency = "USD",
            Dictionary<string, object> parameters = null)
        {
            // currency defaults to USD. parameters defaults to null, which becomes an empty data
            // dictionary.
            WebGLLib.AppEventsLogPurchase(JSUtils.Dict(
                "logPurchase", logPurchase,
                "currency", currency,
                "data", JSUtils.Dict(parameters))
            .encode());
        }

        /// <summary>
        /// Always reports 0 and ignores assignments.
        /// </summary>
        public override int DialogMode
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Stored in the inherited limitEventUsage field; nothing here forwards it to the page.
        /// </summary>
        public override bool LimitEventUsage
        {
            get { return limitEventUsage; }
            set { limitEventUsage = value; }
        }

        #endregion
    }
}

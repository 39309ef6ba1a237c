using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;

namespace BelveTec
{
    public class RPRequest
    
     {
        public const string BASE_URL = "https://api.parse.com/1";

        protected Dictionary<string, string> headers;
        protected string method;
        protected string urlSuffix;
        protected Dictionary<string, object> postData;
        protected string error;
        protected string responseBody;

        public RPRequest(string targetSuffix, Dictionary<string, object> data)
        {
            this.urlSuffix = targetSuffix;
            this.headers = new Dictionary<string, string>();
            this.headers["Content-Type"] = "application/json";
            // Method is fixed to POST for every request; callers put the intended verb in the
            // body's _method field.
            this.method = "POST";
            // A null body becomes an empty object.
            this.postData = data != null ? data : new Dictionary<string, object>();
        }

        public Dictionary<string, string> Headers
        {
            get { return this.headers; }
        }

        public string Method
        {
            get { return this.method; }
        }

        public string URL
        {
            get { return RPRequest.BASE_URL + this.urlSuffix; }
        }

        public byte[] PostData
        {
            // Serialized to UTF-8 afresh on each read, so changes made to the body dictionary
            // after construction are still sent.
            get { return Encoding.UTF8.GetBytes(Json.Serialize(this.postData)); }
        }

        public string Error
        {
            get { return this.error; }
        }

        public string ResponseBody
        {
            get { return this.responseBody; }
        }

        public void SetHeader(string headerKey, string headerValue)
        {
            this.Headers[headerKey] = headerValue;
        }

        public void SetResults(WWW inst)
        {
            this.error = inst.error;
            this.responseBody = inst.text;
        }
    }
}

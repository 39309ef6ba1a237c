/*
 * Builds a request from a deserialized JSON dictionary, copying each field only when its key is
 * present; absent keys and values of the wrong type leave the property null.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBRequest
{
    public string Id { get; set; }
    public FBUser From { get; set; }
    public string Message { get; set; }
    public string Data { get; set; }

    public static FBRequest FromData(Dictionary<string, object> data)
    {
        FBRequest request = new FBRequest();
        if (data.ContainsKey("id"))
        {
            request.Id = data["id"] as string;
        }
        if (data.ContainsKey("from"))
        {
            // The sender is parsed by FBUser.FromData, so its Friends list is empty unless that
            // nested object carries friend keys.
            request.From = FBUser.FromData(data["from"] as Dictionary<string, object>);
        }
        if (data.ContainsKey("message"))
        {
            request.Message = data["message"] as string;
        }
        if (data.ContainsKey("data"))
        {
            request.Data = data["data"] as string;
        }
        return request;
    }
}

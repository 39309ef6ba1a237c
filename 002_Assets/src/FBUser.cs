/*
 * Converts a deserialized JSON dictionary into a user with optional id, names and picture URL plus
 * a Friends list. FromData and ParseFriends call each other: each entry in a friends or
 * invitable_friends block goes back through FromData, so nested users are built the same way as
 * the top-level one.
 */
using System.Collections.Generic;

public class FBUser
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string Name { get; set; }
    public string ImageUrl { get; set; }
    public List<FBUser> Friends { get; set; }

    public static FBUser FromData(Dictionary<string, object> data)
    {
        var u = new FBUser();
        
        if (data.ContainsKey("name"))
        {
            u.Name = data["name"] as string;
        }
        if (data.ContainsKey("first_name"))
        {
            u.FirstName = data["first_name"] as string;
        }
        if (data.ContainsKey("id"))
        {
            u.Id = data["id"] as string;
        }
        if (data.ContainsKey("picture"))
        {
            // The picture value is read as a dictionary whose data entry holds the url, matching
            // the picture field shape the user query asks for.
            var udata = ((Dictionary<string, object>)data["picture"])["data"] as Dictionary<string, object>;
                if (udata != null && udata.ContainsKey("url"))
                {
                    u.ImageUrl = udata["url"] as string;
            }
        }

        // grab available friends here
        u.Friends = new List<FBUser>();
        // Both blocks are appended into one list, so 3 friends and 5 invitable friends give 8
        // entries; Friends is a new list even when neither key exists.
        if (data.ContainsKey("friends"))
        {
            u.Friends.AddRange(ParseFriends(data["friends"] as Dictionary<string, object>));
        }
        if (data.ContainsKey("invitable_friends"))
        {
            u.Friends.AddRange(ParseFriends(data["invitable_friends"] as Dictionary<string, object>));
        }

        return u;
    }

    public static List<FBUser> ParseFriends(Dictionary<string, object> friendDataObject)
    {
        var friendList = new List<FBUser>();

        // A null or data-less block yields an empty list rather than null, so callers can pass the
        // result straight to AddRange.
        if (friendDataObject == null)
        {
            return friendList;
        }
        if (!friendDataObject.ContainsKey("data"))
        {
            return friendList;
        }

        var friendData = friendDataObject["data"] as List<object>;
        for (var j = 0; j < friendData.Count; j++)
        {
            var frienddata = (Dictionary<string, object>)friendData[j];
            if (frienddata != null)
            {
                friendList.Add(FromData(frienddata));
            }
        }

        return friendList;
    }
}

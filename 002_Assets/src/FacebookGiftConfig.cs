using System;
using System.Collections.Generic;

/// <summary>
/// Packages of credits to grant when a particular incoming action request
/// is received on behalf of a player
/// </summary>
public class FacebookGiftConfig
{
	public FacebookGiftConfig()
    {
	}
	
	/// <summary>
	/// A list of all expected Action Request IDs
	/// </summary>
	public List<OpenGraphGift> Gifts {
		get;
		set;
	}
}

/// <summary>
/// Defines a single action request
/// </summary>
public class OpenGraphGift
{
	public OpenGraphGift()
	{
	}
	
	public string ObjectId
	{
		get;
		set;
	}
	
	public string Title
	{
		get;
		set;
	}
	
	public string Message
	{
		get;
		set;
	}
	
	public string Data
	{
		get;
		set;
	}
}

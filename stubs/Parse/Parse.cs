/*
 * Stand-in for the Parse SDK (namespace Parse). There is no Parse server here: nobody is signed in
 * (ParseUser.CurrentUser is null), and every call that would reach the server (SaveAsync,
 * ParseCloud.CallFunctionAsync, ParseFacebookUtils.LogInAsync) returns a task faulted with a
 * ParseException. A ParseObject holds what is set on it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
	public class ParseException : Exception
	{
		public ParseException(string message) : base(message)
		{
		}

		internal static ParseException NoServer()
		{
			return new ParseException("There is no Parse server here");
		}
	}

	public class ParseObject
	{
		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		/// <summary>
		/// Null: an object gets its id when the server first saves it, and no server does.
		/// </summary>
		public string ObjectId { get; private set; }

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public bool ContainsKey(string key)
		{
			return fields.ContainsKey(key);
		}

		public T Get<T>(string key)
		{
			return (T)fields[key];
		}

		public Task SaveAsync()
		{
			return Task.FromException(ParseException.NoServer());
		}
	}

	public class ParseUser : ParseObject
	{
		public static ParseUser CurrentUser
		{
			get { return null; }
		}
	}

	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return Task.FromException<T>(ParseException.NoServer());
		}
	}

	public static class ParseFacebookUtils
	{
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
		{
			return Task.FromException<ParseUser>(ParseException.NoServer());
		}
	}

	/// <summary>
	/// The component that sets the SDK up with the application's keys; with no server there is
	/// nothing to connect to.
	/// </summary>
	public class ParseInitializeBehaviour : MonoBehaviour
	{
		public string applicationID;
		public string dotnetKey;

		public virtual void Awake()
		{
			Debug.Log("Parse: no server here for application " + applicationID);
		}
	}
}

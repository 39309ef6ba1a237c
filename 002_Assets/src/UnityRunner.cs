/*
 * Runs actions queued from any thread inside Update, one per frame, on a persistent object created
 * on first Instance access. The static queue, created along with that object, is shared under a
 * lock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnityRunner : MonoBehaviour
{
	private static UnityRunner mInstance = null;
	private static Queue<System.Action> Queue = null;

	public static UnityRunner Instance{
		get{ 
			if(mInstance == null){ 
				GameObject obj = new GameObject("UnityRunner"); 
				DontDestroyOnLoad(obj); 
				mInstance = obj.AddComponent<UnityRunner>(); 
				Queue = new Queue<System.Action>();
			}
			return mInstance;
		}
	}
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		System.Action action = null;
		lock (Queue)
		{
			if (Queue.Count > 0)
			{
				action = Queue.Dequeue();
			}
		}
		if (action != null)
		{
			// Called outside the lock so a slow action doesn't block threads that are enqueuing.
			action();
		}
	}
	
	public void QueueAction(System.Action action)
	{
		if (action == null) return;
		
		lock (Queue)
		{
			Queue.Enqueue(action);
		}
	}
}

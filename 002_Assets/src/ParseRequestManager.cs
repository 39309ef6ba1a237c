/*
 * Wraps Parse cloud function calls with a timeout and delivers every callback on Unity's main
 * thread. SendRequest registers a request ID with a timeout coroutine and then calls the function.
 * The continuation asks HasSucceeded, which removes the ID under a lock and so decides whether the
 * completion or the timeout reports the outcome. Results and failures are queued as actions that
 * Update runs each frame. Reachability is sampled once a second so that failures can be split into
 * NetworkFailure and NotConnected.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.Threading.Tasks;
using System;
using Engine;
using UnityEngine;

public sealed class ParseRequestManager : MonoBehaviour
{
    public enum StatusCode
    {
        Success = 0,
        NetworkFailure,
        NotConnected,
        Timeout,
    }

    NetworkReachability internetReachability;
    public NetworkReachability InternetReachability { get { return internetReachability; } }

    private const float DefaultTimeout = 5f;

    /// <summary>
    /// IDs start at 1 and only increase; timeoutStatuses maps each pending ID to whether it has
    /// timed out, and an ID is removed when its completion wins the race.
    /// </summary>
    int nextRequestId;
    Dictionary<int, DateTime> requestTimestamps;
    Dictionary<int, bool> timeoutStatuses;
    object nextRequestIdLock;
    object timeoutStatusesLock;
    Queue<System.Action> mainThreadQueue;

    void Awake()
    {
        nextRequestIdLock = new object();
        timeoutStatusesLock = new object();
        timeoutStatuses = new Dictionary<int, bool>();
        requestTimestamps = new Dictionary<int, DateTime>();
        mainThreadQueue = new Queue<System.Action>();
        internetReachability = Application.internetReachability;
    }

    void Start()
    {
        StartCoroutine(PollInternetReachability());
    }

    // Regularly polls network reachability
    IEnumerator PollInternetReachability()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            internetReachability = Application.internetReachability;
        }
    }

    void Update()
    {
        // The lock is held while the actions run, so worker threads that enqueue during the drain
        // wait until it ends.
        lock (mainThreadQueue)
        {
            if (mainThreadQueue.Count > 0)
            {
                // Only actions present when the drain starts run this frame; any action they queue
                // runs on the next frame.
                int runCount = mainThreadQueue.Count;
                for (int i = 0; mainThreadQueue.Count > 0 && i < runCount; i++)
                {
                    var action = mainThreadQueue.Dequeue();
                    action.Invoke();
                }
            }
        }
    }

    public void SendRequest(string requestIdString, Dictionary<string, object> args, System.Action<Dictionary<string, object>> onSuccess, System.Action<StatusCode> onFailure)
    {
        // Sets up timeout coroutine to fire onFailure if the request times out.
        // This makes parse requests more robust against server-timeouts under
        // poor internet conditions since the game does not freeze waiting for the
        // server response.
        // Successful requests that finish after they have timed-out are ignored.
        int requestId = StartTimeoutCheck(requestIdString, onFailure);

        // The timeout is registered before the call starts, so a completion finds its ID unless
        // the timeout has already fired.
        var Task = ParseCloud.CallFunctionAsync<Dictionary<string, object>>(requestIdString, args);
        Task.ContinueWith(t =>
        {
            StatusCode taskCompletionStatus = HasSucceeded(t, requestId, requestIdString);
            switch (taskCompletionStatus)
            {
                case StatusCode.Success:
                {
                    QueueForMainThread(() => onSuccess(t.Result));
                    break;
                }
                case StatusCode.Timeout:
                {
                    // The timeout coroutine has already reported this failure.
                    break;
                }
                default:
                {
                    QueueForMainThread(() => onFailure(taskCompletionStatus));
                    break;
                }
            }
        });
    }

    StatusCode HasSucceeded(Task task, int requestId, string descriptor = "Unknown")
    {
        lock (timeoutStatusesLock)
        {
            // A missing ID, or one marked true, means the timeout coroutine already ran onFailure;
            // returning Timeout keeps the failure from being reported twice.
            if (!timeoutStatuses.ContainsKey(requestId) || timeoutStatuses[requestId] == true)
            {
                QueueForMainThread(() => Debug.LogWarning(string.Format("Request ID: {0} has already timed out before this completion!", requestId)));
                return StatusCode.Timeout;
            }
            // Removing the ID here makes a later TimeoutCoroutine exit without reporting anything.
            timeoutStatuses.Remove(requestId);
        }

        if (task.IsFaulted)
        {
            QueueForMainThread(() =>
                {
                    IEnumerator<System.Exception> enumerator = task.Exception.InnerExceptions.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        System.Exception exception = enumerator.Current;
                        if (exception != null)
                        {
                            Debug.LogError(string.Format("{0} task failed - {1}", descriptor, exception.Message));
                        }
                    }
                });

            // Uses the last polled reachability, which can be up to about a second old.
            return (InternetReachability != NetworkReachability.NotReachable ? StatusCode.NetworkFailure : StatusCode.NotConnected);
        }
        else if (task.IsCanceled)
        {
            QueueForMainThread(() => Debug.LogError(string.Format("{0} task canceled???", descriptor)));
            return (InternetReachability != NetworkReachability.NotReachable ? StatusCode.NetworkFailure : StatusCode.NotConnected);
        }
        else
        {
            return StatusCode.Success;
        }
    }

    // Starts a new timeout check and returns the id of it.
    int StartTimeoutCheck(string requestIdString, System.Action<StatusCode> onTimeout, float timeoutSeconds = -1)
    {
        // Zero or a negative value falls back to the 5-second default; SendRequest passes no
        // value, so every request gets 5 seconds.
        if (timeoutSeconds <= 0)
        {
            timeoutSeconds = DefaultTimeout;
        }

        int requestId = 0;
        lock (nextRequestIdLock)
        {
            requestId = ++nextRequestId;
        }

        lock (timeoutStatusesLock)
        {
            timeoutStatuses[requestId] = false;
        }

        requestTimestamps[requestId] = System.DateTime.UtcNow;
        StartCoroutine(TimeoutCoroutine(requestId, onTimeout, timeoutSeconds));
        return requestId;
    }


    IEnumerator TimeoutCoroutine(int requestId, Action<StatusCode> onTimeout, float timeoutSeconds)
    {
        yield return new WaitForSeconds(timeoutSeconds);

        // Checking and marking under the same lock as HasSucceeded means only one side reports;
        // onTimeout runs on the main thread while the lock is held.
        lock (timeoutStatusesLock)
        {
            // The request has already completed.
            if (!timeoutStatuses.ContainsKey(requestId))
            {
                yield break;
            }

            // Mark the request as timed-out and execute its failure callback.
            timeoutStatuses[requestId] = true;
            onTimeout(StatusCode.Timeout);
        }
    }

    /* Launches the given action on the main Unity thread during the next Update() call. */
    void QueueForMainThread(System.Action mainThreadAction)
    {
        lock (mainThreadQueue)
        {
            mainThreadQueue.Enqueue(mainThreadAction);
        }
    }
}

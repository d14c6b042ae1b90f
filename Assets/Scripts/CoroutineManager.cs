using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no MonoBehaviour of its own, on a host object that survives
/// scene loads, and spreads queued work over frames: each named queue runs one action a frame.
/// </summary>
public class CoroutineManager : Singleton<CoroutineManager>
{
    private class Host : MonoBehaviour
    {
    }

    private Host mHost;
    private readonly Dictionary<string, Queue<Action>> mQueues = new Dictionary<string, Queue<Action>>();

    private Host Runner
    {
        get
        {
            if (mHost == null)
            {
                var go = new GameObject("CoroutineManager");
                UnityEngine.Object.DontDestroyOnLoad(go);
                mHost = go.AddComponent<Host>();
                mHost.StartCoroutine(RunQueues());
            }
            return mHost;
        }
    }

    public Coroutine DoAction(IEnumerator routine)
    {
        return Runner.StartCoroutine(routine);
    }

    /// <summary>Runs action on the next frame.</summary>
    public void ImmediateAction(Action action)
    {
        Runner.StartCoroutine(NextFrame(action));
    }

    public void QueueAction(string queueName, Action action)
    {
        Queue<Action> queue;
        if (!mQueues.TryGetValue(queueName, out queue))
            mQueues[queueName] = queue = new Queue<Action>();
        queue.Enqueue(action);
        _ = Runner;
    }

    public void ClearQueue(string queueName)
    {
        mQueues.Remove(queueName);
    }

    private static IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }

    private IEnumerator RunQueues()
    {
        while (true)
        {
            yield return null;
            foreach (var queue in new List<Queue<Action>>(mQueues.Values))
                if (queue.Count > 0)
                {
                    try { queue.Dequeue()(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }
    }
}

/*
 * Replays reactions in a loop for simulation. After initialDelay, it invokes each session's
 * reactionId with the Simulation completion type, waits a random pause between minPause and
 * maxPause, then moves to the next session, wrapping back to the first after the last. Each step
 * starts the next as a fresh coroutine, and sessionCoroutine holds the latest one, which StopAnims
 * stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReactionSimulator : MonoBehaviour
{
    [System.Serializable]
    public class ReactionSession
    {
        public string reactionId;
        public float minPause;
        public float maxPause;
    }

    public List<ReactionSession> sessions;
    public float initialDelay = 0.1f;
    private Coroutine startSessionsCoroutine;
    private Coroutine sessionCoroutine;
    private void Start()
    {
        startSessionsCoroutine = StartCoroutine(StartSessions());
    }

    IEnumerator StartSessions()
    {
        yield return new WaitForSeconds(initialDelay);
        sessionCoroutine = StartCoroutine(PlaySession(0));
    }

    IEnumerator PlaySession(int index)
    {
        if (index >= sessions.Count)
        {
            index = 0;
        }
        ReactionController.instance.InvokeReaction(sessions[index].reactionId, ReactionObject.CompletionType.Simulation);
        float timer = Random.Range(sessions[index].minPause, sessions[index].maxPause);
        yield return new WaitForSeconds(timer);
        sessionCoroutine = StartCoroutine(PlaySession(index + 1));
    }

    public void StopAnims()
    {
        if(sessionCoroutine != null)
            StopCoroutine(sessionCoroutine);
        if(startSessionsCoroutine != null)
            StopCoroutine(startSessionsCoroutine);
        this.enabled = false;
    }
}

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
    private Coroutine tempCorStart;
    private Coroutine tempCorSession;
    private void Start()
    {
        tempCorStart = StartCoroutine(StartSessions());
    }

    IEnumerator StartSessions()
    {
        yield return new WaitForSeconds(initialDelay);
        tempCorSession = StartCoroutine(PlaySession(0));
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
        tempCorSession = StartCoroutine(PlaySession(index + 1));
    }

    public void StopAnims()
    {
        if(tempCorSession != null)
            StopCoroutine(tempCorSession);
        if(tempCorStart != null)
            StopCoroutine(tempCorStart);
        this.enabled = false;
    }
}

/*
 * A scripted chat with one round per Messages entry. On enable, input is blocked for 0.2 s before
 * the chat content appears. Tapping a reply adds the player's bubble to content. A correct reply
 * marks the round done and either ends the minigame (on the last round) or brings her correct
 * answer and the next answer panel. A wrong reply makes her face worse, brings her wrong-answer
 * reply, and keeps the round open. While her reply is pending, input and both click colliders stay
 * off until ShowHerMessage turns them back on after 2 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Mg_Chat : MiniGameInputController
{
    public GameObject content;
    public GameObject hide;

    [Serializable]
    public struct Messages
    {
        public GameObject answer;

        public GameObject correctMessage;
        public GameObject incorrectMessage;

        public GameObject correctMessageClick;
        public GameObject incorrectMessageClick;

        public GameObject herCorrectMessage;
        public GameObject herIncorrectMessage;

        public GameObject herFaces;


        public bool done;
    }

    [SerializeField] List<Messages> messages;

    public Collider2D leftClick;
    public Collider2D rightClick;

    public BgEventSystem sendMessage;
    public BgEventSystem herMessage;

    GameObject currentMessage;

    /// <summary>
    /// Index into each herFaces' children. It only rises, one step per wrong answer, and is capped
    /// at the current round's child count minus 1.
    /// </summary>
    int face;

    [HideInInspector] public int hintCheck;

    public override void OnEnable()
    {
        base.OnEnable();

        StartCoroutine(EnableCorutine());
        
    }

    IEnumerator EnableCorutine()
    {
        
        InputManager.instance.DisableInputs();

        yield return new WaitForSeconds(.2f);

        content.SetActive(true);
        hide.SetActive(true);

        InputManager.instance.EnableInputs();
    }


    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!hitObject)
        {
            return;
        }

        for (int i = 0; i < messages.Count; i++)
        {
            // For each round, the correct reply is checked before the wrong one. Rounds already
            // done are skipped, and replies are matched by object name.
            if (messages[i].correctMessageClick.transform.name == hitObject.transform.name && messages[i].done==false)
            {
                sendMessage.InvokeEvents();

                
                currentMessage = Instantiate(messages[i].correctMessage, Vector3.zero,Quaternion.identity);

                RectTransform contentRect = content.transform.GetComponent<RectTransform>();

                // Each player bubble adds 120 to both the content height and its anchored y, so
                // the list grows and moves up by one bubble. Her bubbles use 110.
                contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentRect.sizeDelta.y + 120);

                contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, contentRect.anchoredPosition.y + 120);
                

                currentMessage.transform.parent = content.transform;

                // After reparenting, the scale is set to 2 explicitly.
                currentMessage.GetComponent<RectTransform>().localScale = new Vector2(2, 2);


                // Messages is a struct and the List indexer returns a copy. The copy has to be
                // changed and written back, because assigning messages[i].done directly would not
                // compile.
                Messages doneMessage = messages[i];

                doneMessage.done = true;

                messages[i] = doneMessage;   

                // On the last round the game finishes right away, with no reply from her.
                if (i+1==messages.Count)
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
                    return;
                }

                HerMessage(i);

                return;
            }

            

            if (messages[i].incorrectMessageClick.transform.name == hitObject.transform.name && messages[i].done == false)
            {
                sendMessage.InvokeEvents();

                

                if (face< messages[i].herFaces.transform.childCount-1)
                {
                    face++;
                }


               

                currentMessage = Instantiate(messages[i].incorrectMessage, Vector3.zero, Quaternion.identity);

                RectTransform contentRect = content.transform.GetComponent<RectTransform>();
                
                contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentRect.sizeDelta.y + 120);

                contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, contentRect.anchoredPosition.y + 120);


                currentMessage.transform.parent = content.transform;

                currentMessage.GetComponent<RectTransform>().localScale = new Vector2(2, 2);

                // done is still false here, so HerMessage takes its wrong-answer branch.
                HerMessage(i);

                HerFace();
                return;
            }
        }

    }

    /// <summary>
    /// Hides every face in every round, then turns on child `face` in each round's herFaces, so
    /// each herFaces needs more than `face` children. Then only the content children at even
    /// indices (0, 2, 4, …) get SetFace, and each of them must carry an Mg_Chat_Faces component.
    /// </summary>
    void HerFace()
    {
        for (int i = 0; i < messages.Count; i++)
        {
            for (int j = 0; j < messages[i].herFaces.transform.childCount; j++)
            {
                messages[i].herFaces.transform.GetChild(j).gameObject.SetActive(false);

            }
        }

        for (int i = 0; i < messages.Count; i++)
        {
            messages[i].herFaces.transform.GetChild(face).gameObject.SetActive(true);
        }


        for (int i = 0; i < content.transform.childCount; i+=2)
        {
            content.transform.GetChild(i).transform.GetComponent<Mg_Chat_Faces>().SetFace(face);
        }

    }

    /// <summary>
    /// Blocks input and both reply colliders until ShowHerMessage finishes. On a correct answer it
    /// also hides this round's answer panel and shows the next round's panel, if there is one.
    /// </summary>
    void HerMessage(int index)
    {
        leftClick.enabled = false;
        rightClick.enabled = false;

        InputManager.instance.DisableInputs();

        if (messages[index].done==true)
        {
            currentMessage = Instantiate(messages[index].herCorrectMessage, Vector3.zero, Quaternion.identity);

            RectTransform contentRect = content.transform.GetComponent<RectTransform>();

            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentRect.sizeDelta.y + 110);

            contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x,contentRect.anchoredPosition.y + 110);


            currentMessage.transform.parent = content.transform;
            currentMessage.GetComponent<RectTransform>().localScale = new Vector2(2, 2);

            StartCoroutine(ShowHerMessage(currentMessage));

            messages[index].answer.SetActive(false);

            if (index+1< messages.Count)
            {
                messages[index + 1].answer.SetActive(true);
            }

          

           

        }
        else
        {
            currentMessage = Instantiate(messages[index].herIncorrectMessage, Vector3.zero, Quaternion.identity);

            RectTransform contentRect = content.transform.GetComponent<RectTransform>();

            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, contentRect.sizeDelta.y + 110);

            contentRect.anchoredPosition = new Vector2(contentRect.anchoredPosition.x, contentRect.anchoredPosition.y + 110);


            currentMessage.transform.parent = content.transform;
            currentMessage.GetComponent<RectTransform>().localScale = new Vector2(2, 2);

            StartCoroutine(ShowHerMessage(currentMessage));
          

        }
    }

    /// <summary>
    /// After 2 s, fires herMessage, hides the bubble's first child and shows its second, then gives
    /// input back.
    /// </summary>
    IEnumerator ShowHerMessage(GameObject currentMessage)
    {
        yield return new WaitForSeconds(2f);
        herMessage.InvokeEvents();
        currentMessage.transform.GetChild(0).gameObject.SetActive(false);
        currentMessage.transform.GetChild(1).gameObject.SetActive(true);

        InputManager.instance.EnableInputs();

        leftClick.enabled = true;
        rightClick.enabled = true;
    }

    

    /// <summary>
    /// Spends a hint, then points at the correct reply of the first round that isn't done.
    /// </summary>
    public void HintMg()
    {
        HintManager.instance.MgSpendHint();

        for (int i = 0; i < messages.Count; i++)
        {
            if (messages[i].done == false)
            {
                HintHandController.instance.ShowPointerClickOnPosition(messages[i].correctMessageClick);

                return;
            }
        }
    }



}

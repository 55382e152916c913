/*
 * Plays a frame animation by enabling one object of an array at a time inside a coroutine,
 * restarting it when looping.
 */
using System.Collections;
using UnityEngine;

public class SpriteAnimation : MonoBehaviour
{
    public float timeBetweenSprites;
    public GameObject[] spritesArray;
    Coroutine tempCor; 

    public bool playOnAwake;
    public bool loop;
    void Awake()
    {
        if (playOnAwake)
        {
            PlayAnimation();
        }
    }
    
    public void PlayAnimation()
    {
        // Stopping the running sequence first keeps two coroutines from toggling the objects
        // together.
        if(tempCor != null)
            StopCoroutine(tempCor);
        
        tempCor = StartCoroutine(playAnimationCorutine());
    }

    void ActivateOnly(int id)
    {
        for (int i = 0; i < spritesArray.Length; i++)
        {
            spritesArray[i].SetActive(id == i);
        }
    }

    IEnumerator playAnimationCorutine()
    {
        for (int i = 0; i < spritesArray.Length; i++)
        {
            ActivateOnly(i);
            
            yield return new WaitForSeconds(timeBetweenSprites);
        }

        // Otherwise the last object stays active; storing the restart lets PlayAnimation stop it.
        if(loop)
            tempCor = StartCoroutine(playAnimationCorutine());
    }
}

/*
 * When the object named like Bg_Spider.Instance's scissors enters this trigger, plays the cut
 * animation, disables this collider so the leg counts once, increments legsCutted and calls
 * WinCheck.
 */
using UnityEngine;

public class Bg_Spider_Leg : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.transform.name == Bg_Spider.Instance.scissors.transform.name)
        {
            GetComponent<Animator>().SetTrigger("cut");

            Debug.Log("<color=cyan> Collision </color>");

            GetComponent<Collider2D>().enabled = false;

            Bg_Spider.Instance.legsCutted++;

            Bg_Spider.Instance.WinCheck();

        }
    }
}

/*
 * When the object named like Bg_Spider.Instance's spray enters this trigger, plays the spray
 * animation, disables this collider so the eye counts once, increments eyesClosed and calls
 * WinCheck.
 */
using UnityEngine;

public class Bg_Spider_eye : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.transform.name == Bg_Spider.Instance.spray.transform.name)
        {
            GetComponent<Animator>().SetTrigger("spray");

            Debug.Log("<color=cyan> Collision </color>");

            GetComponent<Collider2D>().enabled = false;

            Bg_Spider.Instance.eyesClosed++;

            Bg_Spider.Instance.WinCheck();
        }
    }
}

/*
 * Yes closes the application through Application.Quit, which the Unity editor ignores.
 */
using UnityEngine;

public class QuitDialog : MonoBehaviour
{
    public void YesButton()
    {
        Application.Quit();
    }
}

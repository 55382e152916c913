/*
 * On start, searches the scene's MinigameObjects for one whose interactable name matches
 * minigameName and keeps it in minigame.
 */
using UnityEngine;

public class MiniGameFinisher : MonoBehaviour
{
    public string minigameName;
    public MinigameObject minigame;

    void Start()
    {
        var all = FindObjectsOfType<MinigameObject>();
        
        foreach (var item in all)
        {
            // The last match wins; with no match, minigame keeps any value set in the inspector.
            if (item.GetInteractableName().Equals(minigameName))
            {
                minigame = item;
            }
        }
    }

    public void Finish()
    {
    }
}

/*
 * Sends a UI Button's clicks to the level manager, along with this component's four flags and a
 * level number.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bg_EventButtonListener : MonoBehaviour
{
    public bool start;
    public bool restart;
    public bool win;
    public bool leave;
    /// <summary>
    /// Stays -1 until SetUpLvl is called, and is passed on unchanged either way.
    /// </summary>
    int lvl = -1;

    void OnEnable()
    {
        if (GetComponent<Button>() != null)
        {
            GetComponent<Button>().onClick.AddListener(LevelLoadEventsListener);
        }
    }
    /// <summary>
    /// Removing the listener here pairs with adding it on enable, so each time the object is
    /// enabled again it registers only once.
    /// </summary>
    void OnDisable()
    {
        if (GetComponent<Button>() != null)
        {
            GetComponent<Button>().onClick.RemoveListener(LevelLoadEventsListener);
        }
    }

    public void LevelLoadEventsListener()
    {
        LevelManager.instance.LevelLoadEvents(lvl, start, restart, win, leave);
    }

    public void SetUpLvl(int lvl)
    {
        this.lvl = lvl;
    }
}

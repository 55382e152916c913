/*
 * Configures one level-select button from a SingleLevel record. It shows the world image matching
 * the level's world, writes the level's text name into every label, and activates exactly one
 * visual state object chosen from the level's state. SetupLevelButton can be called again on an
 * existing button, as ChooseLevelDialog does when refreshing, and it re-registers its click
 * handler so only one stays attached. Clicks are forwarded to the ChooseLevelDialog singleton with
 * the zero-based index, and the dialog calls Select and Deselect to drive the "Selected" Animator
 * flag on the visible state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLevelButton : MonoBehaviour
{
    private int level;
    private SingleLevel.LevelState levelState;
    
    /// <summary>
    /// State objects in the order SetState uses them: 0 locked, 1 completed, 2 skipped, 3 active or
    /// final. Select and Deselect index entries 1 to 3, so at least four entries are expected.
    /// </summary>
    public System.Collections.Generic.List<GameObject> buttonStates;
    public System.Collections.Generic.List<Transform> worldsImageHolders;
    public System.Collections.Generic.List<TextMeshProUGUI> levelTexts;

    private int currentState;

    public void SetupLevelButton(int levelIndex, SingleLevel singleLevel)
    {
        Debug.Log("SetupLevelButton " + singleLevel.levelName + " state: " + singleLevel.levelState);

        // Stored one-based for the button name, and ClickedOnLevel subtracts one again, so index 0
        // becomes "Level 1 btn".
        level = levelIndex + 1;
        name = "Level " + level + " btn";

        for (int i = 0; i < worldsImageHolders.Count; i++)
        {
            for (int j = 0; j < worldsImageHolders[i].childCount; j++)
            {
                // Child order must follow the levelWorld enum values: a world value of 2 shows
                // only child 2 in every holder and hides the rest.
                if (j == (int)singleLevel.levelWorld)
                {
                    worldsImageHolders[i].GetChild(j).gameObject.SetActive(true);
                }
                else
                {
                    worldsImageHolders[i].GetChild(j).gameObject.SetActive(false);
                }
            }
        }

        for (int i = 0; i < levelTexts.Count; i++)
        {
            this.levelTexts[i].text = singleLevel.levelTextName.ToString();
        }

        levelState = singleLevel.levelState;
        switch (levelState)
        {
            case SingleLevel.LevelState.Locked:
                SetState(0);
                Deselect();
                break;
            case SingleLevel.LevelState.Active:
                SetState(3);
                Debug.Log("SELECTED: " + singleLevel.levelName);
                // Select runs 0.1 seconds later through Invoke by name, so the method must keep
                // the name "Select".
                Invoke("Select", 0.1f);
                break;
            case SingleLevel.LevelState.Skipped:
                SetState(2);
                Deselect();
                break;
            case SingleLevel.LevelState.Completed:
                SetState(1);
                Deselect();
                break;
            case SingleLevel.LevelState.FinalFinished:
                SetState(3);
                Debug.Log("SELECTED: " + singleLevel.levelName);
                Invoke("Select", 0.1f);
                break;
            case SingleLevel.LevelState.FinalSkipped:
                SetState(3);
                Debug.Log("SELECTED: " + singleLevel.levelName);
                Invoke("Select", 0.1f);
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        gameObject.SetActive(true);
        // Removing first keeps a single ClickedOnLevel subscription when RefreshButtons sets up
        // the same button again.
        GetComponent<Button>().onClick.RemoveListener(ClickedOnLevel);
        GetComponent<Button>().onClick.AddListener(ClickedOnLevel);
    }
    private void SetState(int index)
    {
        currentState = index;
        for (int i = 0; i < buttonStates.Count; i++)
        {
            if (i == index)
            {
                buttonStates[i].SetActive(true);
            }
            else
            {
                buttonStates[i].SetActive(false);
            }
        }
    }
    public void Select()
    {
        Debug.Log("SELECTED NAME: " + buttonStates[1].transform.parent.name);
        // Only states 1 to 3 carry an Animator, so the locked object at index 0 is skipped, and
        // only the state active in the hierarchy is changed.
        for (int i = 1; i < 4; i++)
        {
            if (buttonStates[i].activeInHierarchy)
            {
                buttonStates[i].GetComponent<Animator>().SetBool("Selected", true);
            }
        }
    }
    public void Deselect()
    {
        Debug.Log("<color=cyan> Deselect </color>");

        for (int i = 1; i < 4; i++)
        {
            if(buttonStates[i].activeInHierarchy)
            {
                buttonStates[i].GetComponent<Animator>().SetBool("Selected", false);
            }
        }
    }

    public void ClickedOnLevel()
    {
        Debug.Log("<color=cyan> ClickedOnLevel </color>");

        ChooseLevelDialog.instance.LevelClicked(levelState, level - 1);
    }
}

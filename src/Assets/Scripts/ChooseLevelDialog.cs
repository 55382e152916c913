/*
 * Shows the level picker. On first start it spawns one ChooseLevelButton per entry in
 * LevelOrder.finalLevels, tracks the Active level as the current selection, and scrolls the grid
 * towards it. Each time the dialog is enabled it re-reads the grid layout metrics at end of frame,
 * resets the one-start guard and, once the buttons exist, rebuilds their states from LevelOrder.
 * Buttons report clicks to the static instance through LevelClicked, which moves the selection,
 * starts the chosen level through LevelOrder and asks UIManager to close the dialog. Two scroll
 * paths exist: SetContentPositionCor sets Target from column widths, and SetScrollToPosition sets
 * scrollBar from row counts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLevelDialog : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, and ChooseLevelButton.ClickedOnLevel reaches the dialog through it, so
    /// the dialog must have awoken before any button is clicked.
    /// </summary>
    public static ChooseLevelDialog instance;
    public Transform buttonsHolder;
    public GameObject levelButtonTemplate;

    /// <summary>
    /// Allows only one level start per opening: it is cleared when a level starts and set again in
    /// OnEnable.
    /// </summary>
    private bool canStartLevel = true;

    List<GameObject> levelButtons;

    public static bool testAllLevels = true;

    public int currentSelectedView;
    public TextMeshProUGUI selectedLelvel;
    bool levelsGenerated;
    public GameObject parentObject;
    public Scrollbar Target;
    float totalContentWidth;
    float spacing;
    float cellSize;
    public Scrollbar scrollBar;

    private int currentlySelected;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        SpawnLevelButtons();

        selectedLelvel.text = "Level " + (LevelOrder.instance.GetActiveLevelIndex() + 1);
    }

    private void SpawnLevelButtons()
    {
        levelButtons = new List<GameObject>();

        for (int i = 0; i <LevelOrder.instance.finalLevels.Count; i++)
        {
            var newButton = Instantiate(levelButtonTemplate, buttonsHolder);
            newButton.GetComponent<ChooseLevelButton>().SetupLevelButton(i, LevelOrder.instance.finalLevels[i]);
            newButton.GetComponent<Bg_EventButtonListener>().SetUpLvl(i + 1);
            levelButtons.Add(newButton);

            // If several levels are Active, the last one wins; if none is, the selection keeps its
            // previous value, which is zero on first spawn.
            if (LevelOrder.instance.finalLevels[i].levelState == SingleLevel.LevelState.Active)
            {
                currentlySelected = i;
                currentSelectedView = i;
                SetContentPosition(currentlySelected);
            }
        }

        StartCoroutine(SetScrollToPosition(currentlySelected));
        levelsGenerated = true;
        Canvas.ForceUpdateCanvases();
    }

    private void OnEnable()
    {
        StopCoroutine(GetContentWidth());
        StartCoroutine(GetContentWidth());

        selectedLelvel.text = "Level " + (LevelOrder.instance.GetActiveLevelIndex() + 1);
        canStartLevel = true;

        // On the first enable Unity calls OnEnable before Start, so levelsGenerated is still false
        // here and Start does the spawning instead.
        if (levelsGenerated)
        {
            RefreshButtons();
        }
        
    }


    IEnumerator GetContentWidth()
    {
        // SetContentPositionCor also waits for end of frame and reads these three values, so they
        // must be set before it computes a position.
        yield return new WaitForEndOfFrame();
        totalContentWidth = parentObject.GetComponent<RectTransform>().sizeDelta.x;
        spacing = parentObject.GetComponent<GridLayoutGroup>().spacing.x;
        cellSize = parentObject.GetComponent<GridLayoutGroup>().cellSize.x;
    }

    public void SetContentPosition(int selectedLevelIndex)
    {
        // Unity cannot start a coroutine on an inactive object, hence the activeSelf check.
        if (gameObject.activeSelf)
        {
            StopCoroutine(SetContentPositionCor(selectedLevelIndex));
            StartCoroutine(SetContentPositionCor(selectedLevelIndex));
        }
    }

    IEnumerator SetContentPositionCor(int selectedLevelIndex)
    {
        yield return new WaitForEndOfFrame();
        // Three levels per column, counted from one: indices 0 to 11 give columns 1 to 4 and leave
        // the scroll at 0.
        int currentCol = ((selectedLevelIndex / 3)+1);
        // With spacing 10 and cellSize 100, index 14 gives column 5 and a threshold of -(1*110+10)
        // = -120; with a content width of 1000 the value becomes 0.12.
        float positionThreshold = -1 * ((currentCol - 4) * (spacing + cellSize) + spacing);
        if(currentCol < 5)
        {
            Target.value = 0;
        }
        else if (-positionThreshold < totalContentWidth)
        {
            Target.value = -positionThreshold / totalContentWidth;
        }
        else
        {
            Target.value = 1;
        }
    }

    private void RefreshButtons()
    {
        for (int i = 0; i < levelButtons.Count; i++)
        {
            levelButtons[i].GetComponent<ChooseLevelButton>().SetupLevelButton(i, LevelOrder.instance.finalLevels[i]);
            if (LevelOrder.instance.finalLevels[i].levelState == SingleLevel.LevelState.Active)
            {
                currentlySelected = i;
                currentSelectedView = i;
                SetContentPosition(currentlySelected);
            }
        }
        if (gameObject.activeSelf)
        {
            StartCoroutine(SetScrollToPosition(currentlySelected));
        }
    }

    /// <summary>
    /// Sets scrollbars position to selected button
    /// Every row has 3 buttons (index / 3) needs to be extracted
    /// This value is number of rows at selected position.
    /// Number of all rows should be known (count / 3)
    /// every row with some sibling count is same proportional position
    /// </summary>
    
    private IEnumerator SetScrollToPosition(int index)
    {
        // The scroll value is set one frame after the coroutine starts.
        yield return null;

        if (levelButtons == null || levelButtons.Count == 0)
        {
            scrollBar.value = 0f;
        }
        else
        {
            // Integer division drops a partial last row, so 31 buttons count as 10 rows.
            int totalRows = levelButtons.Count / 3;
            int rowIndex = index / 3;

            float factor = 0f;

            // Rows 0 to 2 give (rowIndex - 2)/totalRows, which is zero or negative and clamps to
            // 0.
            if (rowIndex < 3)
            {
                factor = ((float)(rowIndex - 2) / totalRows);
            }
            else if (rowIndex + 3 < totalRows)
            {
                // With 30 buttons, index 12 is row 4 and 4+3 < 10, so factor is 4/7 ≈ 0.57. Index
                // 24 is row 8 and falls through to 1.
                factor = ((float)(rowIndex) / (totalRows - 3));
            }
            else
            {
                factor = 1;
            }

            scrollBar.value = Mathf.Clamp(factor, 0, 1);
        }

        Debug.Log("scrollBar.value: " + scrollBar.value);

        yield return null;
    }

    public void LevelClicked(SingleLevel.LevelState levelState, int index)
    {
        // Locked levels are ignored entirely, so the selection and the label stay as they were.
        if (levelState != SingleLevel.LevelState.Locked)
        {
            levelButtons[currentlySelected].GetComponent<ChooseLevelButton>().Deselect();
            currentlySelected = index;
            currentSelectedView = index;
            levelButtons[currentlySelected].GetComponent<ChooseLevelButton>().Select();

            selectedLelvel.text = "Level " + (currentlySelected + 1);
            // Later clicks in the same opening still move the highlight and label but do not start
            // another level.
            if (canStartLevel)
            {
                canStartLevel = false;
                LevelOrder.instance.SpawnLevelByIndex(currentlySelected, false);
                UIManager.instance.closeDialog.Invoke(DialogIDs.ChooseLevel);
            }
        }
    }

    private void SelectButton(int index)
    {
       
    }

    public void PlayButtonClicked()
    {
        // Starts the current selection without closing the dialog, sharing the one-start guard
        // with LevelClicked.
        if (canStartLevel)
        {
            canStartLevel = false;
            LevelOrder.instance.SpawnLevelByIndex(currentlySelected, false);
        }
    }

    public void UserResetLevels()
    {
        // Does nothing before Start has spawned the buttons.
        if (levelsGenerated)
        {
            RefreshButtons();
        }
    }
}

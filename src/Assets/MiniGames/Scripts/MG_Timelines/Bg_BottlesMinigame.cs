/*
 * Runs a pouring puzzle: the player clicks three bottles, and the poured sequence must match the
 * order of bottleObjects. Pressed appends the clicked bottle's colorName to colorOrderKeeper,
 * fires the animator trigger of that name and starts BlockClick. BlockClick locks input while the
 * animation plays and tints the liquid midway through UpdateColor. Once a mixed colour appears or
 * the third pour lands, UpdateColor compares the recorded sequence with colorOrderCorrect: a match
 * wins the minigame, and a mismatch resets through SetUpGame. HintGame reads the same recorded
 * sequence to point at the next bottle.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class Bg_BottlesMinigame : MiniGameInputController
{

    #region Fields


    [SerializeField] private bool canClick = false;

    [SerializeField] private bool gameWon = false;

    /// <summary>
    /// Pours made since the last reset. Pressed refuses input at 3, and UpdateColor treats 3 as the
    /// point to judge.
    /// </summary>
    private int pourCounter = 0;

    /// <summary>
    /// Concatenation of the colorName of each bottle poured so far, in click order.
    /// </summary>
    [SerializeField] private string colorOrderKeeper;

    /// <summary>
    /// Built by SetUpGame from bottles 0, 1 and 2 in array order, so the array order is the answer.
    /// </summary>
    [SerializeField] private string colorOrderCorrect;

    [SerializeField] private Animator bottlesAnimator;

    [SerializeField] private ParticleSystem liquidParticleCorrect;

    [SerializeField] private ParticleSystem liquidParticleWrong;
    [SerializeField] private ParticleSystem liquidParticleWrong2;

    public BottlesInfo[] bottleObjects;


    [SerializeField] private Color green;
    [SerializeField] private Color blue;
    [SerializeField] private Color yellow;
    [SerializeField] private Color greenBlue;
    [SerializeField] private Color greenYellow;
    [SerializeField] private Color blueYellow;
    [SerializeField] private Color correct;
    [SerializeField] private Color wrong;
    [SerializeField] private Color empty;
    [SerializeField] private SpriteRenderer liquidColor;

    public BgEventSystem onParticleCorrect, onParticleWrong;
    #endregion

    #region Hooks
    public override void OnEnable()
    {
        base.OnEnable();
    }

    private void Start()
    {
        SetUpGame();
    }
    #endregion

    #region Methods
    public void HintGame()
    {
        // Walks the recorded prefix. If the bottles are named A, B and C, an empty record points
        // at A, "A" points at B and "AB" points at C.
        if (colorOrderKeeper == "")
        {
            HintHandController.instance.ShowPointerClickOnPosition(bottleObjects[0].clickObject, false, false);
            return;

        }
        else if (colorOrderKeeper == bottleObjects[0].colorName)
        {
            HintHandController.instance.ShowPointerClickOnPosition(bottleObjects[1].clickObject, false, false);
            return;
        }
        else if (colorOrderKeeper == bottleObjects[0].colorName + bottleObjects[1].colorName)
        {
            HintHandController.instance.ShowPointerClickOnPosition(bottleObjects[2].clickObject, false, false);
            return;
        }
        else
        {
            // Any other record, such as "B", cannot lead to a win. The puzzle is reset, and the
            // recursive call then meets the empty record and points at bottle 0.
            SetUpGame();
            HintGame();
        }


    }
    public void SetUpGame()
    {
        colorOrderKeeper = "";
        // Reads exactly three bottles, so bottleObjects needs at least three entries.
        colorOrderCorrect = (bottleObjects[0].colorName) + (bottleObjects[1].colorName) + (bottleObjects[2].colorName);
        liquidColor.color = empty;
        pourCounter = 0;
        bottlesAnimator.enabled = true;
        canClick = true;
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        # region LogicLoop
        // Ignores clicks before setup, after three pours, after a win, or when nothing was hit.
        if (!canClick || pourCounter == 3 || gameWon == true || !hitObject)
            return;
        for (int i = 0; i < bottleObjects.Length; i++)
        {
            if (hitObject.transform.name == bottleObjects[i].clickObject.transform.name)
            {

                // The counter and record are updated at once, before the coroutine tints the
                // liquid, so UpdateColor already sees this pour counted.
                pourCounter++;
                colorOrderKeeper = colorOrderKeeper + (bottleObjects[i].colorName);
                bottlesAnimator.SetTrigger(bottleObjects[i].colorName);
                StartCoroutine(BlockClick(bottleObjects[i].color));
            }

        }
        # endregion
    }
    #endregion

    #region Coroutin
    private IEnumerator BlockClick(Color color)
    {
        // Input stays off for 2.6 s in total: the tint changes 1 s in, and input is restored after
        // a further 1.6 s.
        InputManager.instance.DisableInputs();
        yield return new WaitForSeconds(1.00f);
        UpdateColor(color);
        yield return new WaitForSeconds(1.6f);
        InputManager.instance.EnableInputs();
    }
    #endregion

    #region OtherVoids
    public void UpdateColorGreen()
    {
        UpdateColor(green);
    }
    public void UpdateColorYellow()
    {
        UpdateColor(yellow);
    }
    public void UpdateColorBlue()
    {
        UpdateColor(blue);
    }


    private void UpdateColor(Color color)
    {

        // The first pour only sets its own colour. Later pours pick a mix from the current tint
        // and the new colour.
        if (liquidColor.color == empty)
        {

            liquidColor.color = color;
            return;
        }
        if (liquidColor.color == yellow)
        {
            if (color == blue)
            {

                liquidColor.color = blueYellow;
            }
            if (color == green)
            {

                liquidColor.color = greenYellow;
            }
        }
        if (liquidColor.color == blue)
        {
            if (color == yellow)
            {

                liquidColor.color = blueYellow;
            }
            if (color == green)
            {

                liquidColor.color = greenBlue;
            }



        }
        if (liquidColor.color == greenBlue)
        {

            if (color == yellow)
            {

                liquidColor.color = greenYellow;

            }
            if (color == blue)
            {

                liquidColor.color = greenBlue;
            }

        }
        // A mixed tint, or a third pour, ends the attempt. With three pours the record has three
        // names and is compared with colorOrderCorrect.
        if (liquidColor.color == greenYellow || liquidColor.color == greenBlue || liquidColor.color == blueYellow || pourCounter == 3)
        {
            if (colorOrderKeeper == colorOrderCorrect)
            {
                gameWon = true;
                liquidColor.color = correct;
                onParticleCorrect.InvokeEvents();
                liquidParticleCorrect.Play();
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());


            }
            else
            {
                liquidColor.color = wrong;
                onParticleWrong.InvokeEvents();
                liquidParticleWrong2.Play();
                liquidParticleWrong.Play();
                // Clears the record and counter and sets the tint back to empty, so the player can
                // start pouring again.
                SetUpGame();


                liquidParticleWrong.Play();


            }
        }

    }





    private bool IsCorrectOrder()
    {
        for (int i = 0; i < bottleObjects.Length; i++)
        {
            if (bottleObjects[i].isUsed == false)
                return false;

        }
        return true;
    }
    #endregion

    [System.Serializable]
    public struct BottlesInfo
    {

        public GameObject clickObject;
        public string colorName;
        public bool isUsed;
        public Color color;

    }
}

/*
 * Routes pointer input for a puzzle of RoundButton2_5 blocks. Pressed stores the block under the
 * pointer, and that same stored block then receives Holding and the release; a click also triggers
 * Clicked. CheckGameFinished is public and reachable through the static instance, and it ends the
 * game once every block's currentValue equals its index.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxMiniGameController2_5 : MiniGameInputController
{
    public List<RoundButton2_5> blocks;

    private RoundButton2_5 tempBlock;

    public static BoxMiniGameController2_5 instance;

    void Awake()
    {
        instance = this;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // A miss leaves tempBlock null, so Holding and Released do nothing until the next press
        // lands on a block.
        tempBlock = hitObject ? hitObject.transform.GetComponent<RoundButton2_5>() : null;

        if (tempBlock != null)
        {
            tempBlock.MouseDown(position);
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (tempBlock != null)
        {
            tempBlock.Holding(position);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (tempBlock != null)
        {
            tempBlock.MouseUp(isClick);

            if (isClick == true)
            {
                tempBlock.Clicked();
            }
        }
    }

    public void CheckGameFinished()
    {
        bool isFinished = true;

        // Any mismatch clears the flag, and an empty list counts as finished.
        for (int i = 0; i < blocks.Count; i++)
        {
            if (blocks[i].currentValue != blocks[i].index)
            {
                isFinished = false;
            }
        }

        if (isFinished == true)
        {
            Debug.Log("Game finished");
            // Invoke finds the method by name, so FinishAndClose must keep this exact name for the
            // half-second delayed finish to run.
            Invoke("FinishAndClose", 0.5f);
        }
    }

    void FinishAndClose()
    {
        MinigameController.instance.Finish();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        // Skipping finishes at once, with no completion check and no delay.
        MinigameController.instance.Finish();
    }
}

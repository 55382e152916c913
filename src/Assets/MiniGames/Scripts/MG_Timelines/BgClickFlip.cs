/*
 * Lets the player mirror objects by clicking them, and ends the minigame once each object's
 * flipped state matches its target. Clicks come in as raycast hits through Pressed or as
 * transforms through ObjectPressed. Both find entries in flipObjects by transform name and pass
 * the index to Flip, which toggles the stored state, mirrors the object and runs CheckWin. Hint
 * uses the same mismatch test as CheckWin, so the object it points at is one that is still
 * blocking the win.
 */
using UnityEngine;

public class BgClickFlip : MiniGameInputController
{
    /// <summary>
    /// Gates every click. CheckWin clears it on a win, so later clicks are ignored.
    /// </summary>
    [SerializeField] bool gameRunning;

    public ObjectInfo[] flipObjects;



    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!gameRunning || !hitObject)
            return;

        for (int i = 0; i < flipObjects.Length; i++)
        {
            // Matching is by name, so every entry whose object shares the clicked name is flipped.
            if (hitObject.transform.name == flipObjects[i].clickObject.transform.name)
            {
                Flip(i);
            }
        }
    }

    public void ObjectPressed(Transform hitObject)
    {
        if (!gameRunning)
            return;

        for (int i = 0; i < flipObjects.Length; i++)
        {
            if (hitObject.transform.name == flipObjects[i].clickObject.transform.name)
            {
                Flip(i);
            }
        }
    }

    private void Flip(int flipObjectIndex)
    {
        // ObjectInfo is a struct, but indexing the array yields the element itself, so these
        // writes persist in flipObjects.
        if (flipObjects[flipObjectIndex].isFlipped)
        {
            flipObjects[flipObjectIndex].isFlipped = false;
        }
        else
        {
            flipObjects[flipObjectIndex].isFlipped = true;
        }
        // Negating x mirrors the object: 1 becomes -1, and -1 becomes 1 again. y and z are set to
        // 1, not kept.
        flipObjects[flipObjectIndex].clickObject.transform.localScale = new Vector3(flipObjects[flipObjectIndex].clickObject.transform.localScale.x * -1f, 1f, 1f);
        CheckWin();
    }


    public void Hint()
    {
        for (int i = 0; i < flipObjects.Length; i++)
        {
            if ((flipObjects[i].flipIsCorrect && !flipObjects[i].isFlipped) || (flipObjects[i].noFlipIsCorrect && flipObjects[i].isFlipped))
            {
                HintManager.instance.MgSpendHint();
                HintHandController.instance.ShowPointerClickOnPosition(flipObjects[i].clickObject, false, false);
                return;
            }
        }
    }

    public void CheckWin()
    {
        for (int i = 0; i < flipObjects.Length; i++)
        {
            // An entry blocks the win when it must be flipped but isn't, or must stay unflipped
            // but is. Entries with neither flag never block.
            if ((flipObjects[i].flipIsCorrect && !flipObjects[i].isFlipped) || (flipObjects[i].noFlipIsCorrect && flipObjects[i].isFlipped))
                return;
        }
        gameRunning = false;
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    [System.Serializable]
    public struct ObjectInfo
    {
        public GameObject clickObject;
        public bool flipIsCorrect;
        public bool noFlipIsCorrect;
        public bool isFlipped;
    }
}

/*
 * Runs a two-button code lock. A click on a Button2_5 with index 0 records L, and any other index
 * records R; each records with a hint reaction. The game finishes once the recorded history
 * contains the target sequence. The pressed button shows its down visual until release, and only a
 * click is recorded.
 */
using UnityEngine;

public class MailBox2_5 : MiniGameInputController
{
    private Button2_5 tempBlock;

    private void Start()
    {

    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // Holding is not overridden, so the button stays in its down state from here until
        // Released.
        tempBlock = hitObject ? hitObject.transform.GetComponent<Button2_5>() : null;

        if (tempBlock != null)
        {
            tempBlock.MouseDown();
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D hitObject)
    {
        base.Released(position, isClick, hitObject);

        if (tempBlock != null)
        {
            tempBlock.MouseUp();
            if (isClick == true)
            {
                ButtonClicked(tempBlock.index);
            }
        }

    }

    /// <summary>
    /// The sequence is matched anywhere in the history, so earlier wrong presses never need
    /// clearing. For example, an extra R typed before a correct run of ten presses still finishes
    /// the game.
    /// </summary>
    string code = "LLRLRRRLLR";

    string currentCode = "";

    void ButtonClicked(int tempBlockIndex)
    {
        if (tempBlockIndex == 0)
        {
            ReactionController.instance.hint.Invoke("leftClick", ReactionObject.CompletionType.Simulation);
            currentCode += "L";
        }
        else
        {
            ReactionController.instance.hint.Invoke("rightClick", ReactionObject.CompletionType.Simulation);
            currentCode += "R";
        }
        Debug.Log(currentCode);
        // currentCode only grows and is never reset, so once a match is found, every later press
        // matches again.
        if (currentCode.Contains(code) == true)
        {
            MinigameController.instance.Finish();
        }
    }

    Button2_5 RaycastInteractable(Vector3 pos)
    {
        Ray2D ray = new Ray2D(Camera.main.ScreenToWorldPoint(pos), Vector2.zero);
        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
        if (hit.collider != null)
        {
            if (hit.transform.GetComponent<Button2_5>() != null)
            {
                return hit.transform.GetComponent<Button2_5>();
            }
        }

        return null;
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        MinigameController.instance.Finish();
    }
}

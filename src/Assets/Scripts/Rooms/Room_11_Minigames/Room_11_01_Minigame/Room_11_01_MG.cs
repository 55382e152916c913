/*
 * Runs a clock puzzle in which tapping a clock advances it to its next visual state, wrapping
 * around, and the minigame finishes once every clock shows its correct state. Pressed matches the
 * hit object to a clock by name. SwitchState cross-fades the state sprites and then calls
 * WinCheck. HintMg points at the first wrong clock and sets the zoom flag, which the next tap on a
 * clock clears.
 */
using UnityEngine;

public class Room_11_01_MG : MiniGameInputController
{
    public BgEventSystem clickOnClock;
    [SerializeField] private Clocks[] clocks;
    private bool zoom;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        for (int i = 0; i < clocks.Length; i++)
        {
            if (hitObject.transform.name == clocks[i].clickClock.name)
            {
                
                // Only HintMg sets this flag. The first clock tap after a hint moves the camera
                // with false, the counterpart of the hint's true call, and then clears the flag.
                if (zoom)
                {
                    CameraMoveController.instance.MoveCameraToPosition(clocks[i].clickClock.position, false);
                    zoom = false;
                }
                
                clickOnClock.InvokeEvents();
                SwitchState(i);
            }
        }
    }
    void SwitchState(int index)
    {
        // clocks is an array of structs, so indexing it reads and writes the stored element itself
        // and currentState persists.
        clocks[index].states[clocks[index].currentState]
            .GetComponent<BgSpriteFader>().FadeOut(false);
        // States cycle: with 3 states, index 2 wraps to 0, and any other index steps up by one.
        if (clocks[index].currentState == clocks[index].states.Length - 1)
        {
            clocks[index].currentState = 0;
        }
        else
        {
            clocks[index].currentState++;
        }
        clocks[index].states[clocks[index].currentState]
            .GetComponent<BgSpriteFader>().FadeIn(false);
        
        WinCheck();
    }
    
    void WinCheck()
    {
        int rightStateCount = 0;
        
        for (int i = 0; i < clocks.Length; i++)
        {
            if (clocks[i].currentState == clocks[i].correctState)
            {
                rightStateCount++;
            }
        }
        if (rightStateCount == clocks.Length)
        {
            if (GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }

            
        }
    }

    public void HintMg()
    {
        for (int i = 0; i < clocks.Length; i++)
        {
            if (clocks[i].currentState!=clocks[i].correctState)
            {
                zoom = true;
                HintManager.instance.MgSpendHint();
                CameraMoveController.instance.MoveCameraToPosition(clocks[i].clickClock.position, true);
                HintHandController.instance.ShowPointerClickOnPosition(clocks[i].clickClock.gameObject, false,false);
                break;
            }
        }
    }


    [System.Serializable]
    public struct Clocks
    {
        public Transform clickClock;
        public GameObject[] states;
        public int currentState;
        public int correctState;
    }
}

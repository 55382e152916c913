/*
 * Runs a candle puzzle gated by a lamp. Clicking the lamp toggles lampOnMg, which swaps the two
 * lamp objects, enables or disables the curtain collider and triggers the stars animation. Candles
 * respond only while lampOnMg and canPlay are both true. Each candle click flips that candle's
 * flame and active flag, and then WinCheck compares the lit set with the candles marked correct,
 * which Start counts once. HintMg points at the lamp while lampOnMg is false, and otherwise at the
 * first candle whose lit state differs from its correct flag.
 */
using UnityEngine;

public class Room_11_02_MG : MiniGameInputController
{
    public bool canPlay;
    public BoxCollider2D curtainCollider;
    public Transform lampClick;
    public bool lampOnMg;
    public GameObject lampOnMgObj;
    public GameObject lampOnStarsObj;
    public Animator starsAnimator;
    public BgEventSystem onLampClick;
    public BgEventSystem onCndleClick;
    public Candles[] candles;
    /// <summary>
    /// Number of candles marked correct, counted in Start; WinCheck needs exactly this many lit
    /// candles.
    /// </summary>
    private int onStartSolutions;

    public bool CanPlay
    {
        get { return canPlay; }
        set
        {
            canPlay = value;
        }
    }

    public bool LampPosition
    {
        get { return lampOnMg; }
        set { lampOnMg = value; }
    }

    public void Start()
    {
        for (int i = 0; i < candles.Length; i++)
        {
            if (candles[i].correct)
            {
                onStartSolutions++;
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (lampClick.name == hitObject.transform.name)
        {
            onLampClick.InvokeEvents();
            if (lampOnMg)
            {
                curtainCollider.enabled = true;
                lampOnMg = false;
                lampOnStarsObj.SetActive(true);
                lampOnMgObj.SetActive(false);
                starsAnimator.SetTrigger("turn_on_stars");
            }
            else
            {
                curtainCollider.enabled = false;
                lampOnMg = true;
                lampOnMgObj.SetActive(true);
                lampOnStarsObj.SetActive(false);
                starsAnimator.SetTrigger("turn_off_stars");
            }
        }

        // Candles ignore clicks while the lamp is not on the minigame, or after the win has set
        // canPlay to false.
        if (!lampOnMg) return;
        if (!canPlay) return;
        for (int i = 0; i < candles.Length; i++)
        {
            if (candles[i].candle.name == hitObject.transform.name)
            {
                onCndleClick.InvokeEvents();
                PressedCandle(i);
            }
        }
    }

    void PressedCandle(int index)
    {
        // The toggle reads the flame's active state, not the active field, and writes both.
        // candles is an array of structs, so indexing it changes the stored element in place.
        if (!candles[index].flame.activeSelf)
        {
            candles[index].flame.SetActive(true);
            candles[index].active = true;
        }
        else
        {
            candles[index].flame.SetActive(false);
            candles[index].active = false;
        }

        WinCheck();
    }

    void WinCheck()
    {
        int rightState = 0;
        int activeCandles = 0;
        for (int i = 0; i < candles.Length; i++)
        {
            if (candles[i].active)
            {
                activeCandles++;
            }
        }

        for (int i = 0; i < candles.Length; i++)
        {
            if (candles[i].active)
            {
                if (candles[i].active == candles[i].correct)
                {
                    rightState++;
                }
            }
        }

        // A win needs every lit candle to be correct and the lit count to equal onStartSolutions.
        // Example: correct candles at 1 and 3 give onStartSolutions 2. Lighting 1 and 3 gives 2
        // right of 2 lit and wins, while lighting 1, 3 and 4 gives 2 right of 3 lit and does not.
        if (rightState == activeCandles && rightState == onStartSolutions)
        {
            if (GetComponent<MinigameObject>())
            {
                // Stops further candle clicks once the puzzle is solved.
                canPlay = false;
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }

            
        }
    }

    public void HintMg()
    {
        if (!lampOnMg)
        {
            HintManager.instance.MgSpendHint();
            HintHandController.instance.ShowPointerClickOnPosition(lampClick.gameObject.gameObject, false,false);
        }
        else
        {
            // Walks the candles in order and hints at the first mismatch: a correct candle that is
            // unlit or an incorrect candle that is lit.
            for (int i = 0; i < candles.Length; i++)
            {
                if (candles[i].correct)
                {
                    if (!candles[i].active)
                    {
                        HintManager.instance.MgSpendHint();
                        HintHandController.instance.ShowPointerClickOnPosition(candles[i].candle.gameObject.gameObject, false,false);
                        break;
                    }
                }
                else
                {
                    if (candles[i].active)
                    {
                        HintManager.instance.MgSpendHint();
                        HintHandController.instance.ShowPointerClickOnPosition(candles[i].candle.gameObject.gameObject, false,false);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only deactivates the flame objects; the active flags stay as they are.
    /// </summary>
    public void TurnOffAllCandles()
    {
        for (int i = 0; i < candles.Length; i++)
        {
            candles[i].flame.SetActive(false);
        }
    }

    [System.Serializable]
    public struct Candles
    {
        public Transform candle;
        public bool active;
        public bool correct;
        public GameObject flame;
    }
}

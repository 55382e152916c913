/*
 * Keeps the spin-the-wheel button in step with SpinTheWheelController. It subscribes to the
 * controller's state and time events while enabled and unsubscribes when disabled. A state change
 * sets the material effect, animator, time label, notification and button interactability; a time
 * change rewrites the countdown label and hides the notification.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainSpinButton : MonoBehaviour
{
    public GameObject timeObject;
    public GameObject notification;
    public Animator spinObjectAnimator;
    public Material imagesMaterial;

    void OnEnable()
    {
        SpinTheWheelController.instance.wheelStateChanged += WheelStateChanged;
        SpinTheWheelController.instance.wheelTimeChanged += WheelTimeChanged;
        // Applies the current state at once, so the button matches the controller without waiting
        // for an event.
        WheelStateChanged();
    }

    void WheelTimeChanged()
    {
        // The cast drops any fraction of a second.
        int allSeconds = (int)SpinTheWheelController.instance.secondsToNewSpin;
        string time;
        
        int hours = allSeconds /3600;
        int minutes = (allSeconds/60) %60;
        int seconds = allSeconds % 60;
        // A countdown of 3725 s gives 1 h, 2 m and 5 s and shows "01h:02m"; 125 s shows "02m:05s".
        if(hours>=1)
        {
            time = string.Format("{0:00}h:{1:00}m", hours, minutes);
        }
        else
        {
            time = string.Format("{0:00}m:{1:00}s", minutes, seconds);
        }
        
        
        // Every time change hides the notification, including one shown by FreeSpinAvailable.
        notification.gameObject.SetActive(false);

        timeObject.GetComponent<TextMeshProUGUI>().text = time;
    }
    void OnDisable()
    {
        SpinTheWheelController.instance.wheelStateChanged -= WheelStateChanged;
        SpinTheWheelController.instance.wheelTimeChanged -= WheelTimeChanged;
    }

    void WheelStateChanged()
    {
        switch (SpinTheWheelController.instance.wheelState)
        {
            case SpinTheWheelController.WheelState.Disabled:
                // _EffectAmount is 1 only when Disabled and 0 in the other states. The change goes
                // to the referenced material, so every graphic sharing it follows.
                imagesMaterial.SetFloat("_EffectAmount", 1f);
                timeObject.SetActive(false);
                notification.SetActive(false);
                spinObjectAnimator.SetBool("IsSpinning", false);
                GetComponent<Button>().interactable = false;
                break;
            case SpinTheWheelController.WheelState.FreeSpinAvailable:
                imagesMaterial.SetFloat("_EffectAmount", 0f);
                spinObjectAnimator.SetBool("IsSpinning", true);
                timeObject.SetActive(true);
                notification.SetActive(true);
                GetComponent<Button>().interactable = true;
                break;
            case SpinTheWheelController.WheelState.VideoAvailable:
                imagesMaterial.SetFloat("_EffectAmount", 0f);
                timeObject.SetActive(false);
                notification.SetActive(false);
                spinObjectAnimator.SetBool("IsSpinning", true);
                GetComponent<Button>().interactable = true;
                break;
            case SpinTheWheelController.WheelState.TimeLocked:
                imagesMaterial.SetFloat("_EffectAmount", 0f);
                timeObject.SetActive(true);
                notification.SetActive(false);
                spinObjectAnimator.SetBool("IsSpinning", false);
                GetComponent<Button>().interactable = false;
                break;
            // Any state outside the four handled ones throws.
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
}

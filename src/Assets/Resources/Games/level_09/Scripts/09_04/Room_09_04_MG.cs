/*
 * Runs a record-player puzzle. DropVinyl puts a coloured vinyl on the player, the left and right
 * buttons turn the pin in 6-degree steps between 0 and 12, and the power button toggles playback.
 * WinCheck runs after each pin turn and each switch-on. It succeeds only with the blue vinyl, the
 * pin at 6 and power on, and otherwise plays the bad sound. Room_09_04_va is kept in step with the
 * vinyl colour and the power state.
 */
using System.Collections;
using EP.Utils;
using UnityEngine;
using Spine.Unity;

public class Room_09_04_MG : MiniGameInputController
{
   
    public bool canPlay;
    public bool CanPlay { get => canPlay; set => canPlay = value; }

    public GameObject leftButton;
    public GameObject rightButton;
    public GameObject powerButton;

    public Transform pin;
    /// <summary>
    /// eulerAngles.z lies in [0,360), so a pin turned below zero would read as 354, not -6; the
    /// button guards keep it at 0, 6 or 12.
    /// </summary>
    int PinAngle => Mathf.RoundToInt(pin.eulerAngles.z) % 360;
    public SkeletonAnimation vinyl;
    /// <summary>
    /// Stays null until DropVinyl runs. It serves as the Spine skin name and as the prefix of the
    /// reaction key, e.g. "blue_vinyl".
    /// </summary>
    private string currentVinyl;
    
    private bool turnOn = false;

    [Space] public GameObject leftButtonGlow;
    [Space] public GameObject rightButtonGlow;
    [Space] public GameObject powerButtonGlow;

    [Space] public BgEventSystem playBadSound;
    [Space] public BgEventSystem stopBadSound;
    [Space] public BgEventSystem playGoodSound;
    [Space] public BgEventSystem onButtonLeftRight;
    public BgEventSystem turnOnButton;
    public BgEventSystem turnOffButton;
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!canPlay || !hitObject)
            return;
       
       
        // Buttons are recognised by comparing object names, not references.
        if (hitObject.transform.name == leftButton.transform.name)
        {
           
            onButtonLeftRight.InvokeEvents();
            // Left is refused at 0 and right at 12, so a pin that starts on 0, 6 or 12 stays on
            // those three angles.
            if(PinAngle != 0)
            {
                stopBadSound.InvokeEvents();
                leftButtonGlow.SetActive(true);
                StartCoroutine(RotatePin(-6));
                
            }
        }
        else if (hitObject.transform.name == rightButton.transform.name)
        {
            
            onButtonLeftRight.InvokeEvents();
            if(PinAngle != 12)
            {
                stopBadSound.InvokeEvents();
                rightButtonGlow.SetActive(true);
                StartCoroutine(RotatePin(6));
            }
        }

        else if (hitObject.transform.name == powerButton.transform.name && vinyl.gameObject.activeSelf)
        {
            TurnOnOff();
        }
    }

    void TurnOnOff()
    {
       
        if (!turnOn)
        {
            turnOnButton.InvokeEvents();
            powerButtonGlow.SetActive(true);
            turnOn = true;
            vinyl.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "vinyl_play", loop = true});
            Room_09_04_va.instance.SetSkinAndAnimation(currentVinyl, true);
            // Only switching on runs WinCheck; switching off stops the bad sound instead.
            WinCheck();
        }
        else
        {
            turnOffButton.InvokeEvents();
            stopBadSound.InvokeEvents();
            powerButtonGlow.SetActive(false);
            turnOn = false;
            vinyl.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "vinyl_idle", loop = true});
            Room_09_04_va.instance.SetSkinAndAnimation(currentVinyl, false);
        }
    }
    /// <summary>
    /// Input stays disabled while the pin turns, so presses cannot stack rotations. The end angle
    /// is the current z plus the step.
    /// </summary>
    IEnumerator RotatePin(float angle)
    {
        InputManager.instance.DisableInputs();
        Quaternion startPinRotation = Quaternion.Euler(pin.eulerAngles.x,pin.eulerAngles.y,pin.eulerAngles.z);
        Quaternion endPinRotation = Quaternion.Euler(pin.eulerAngles.x,
            pin.eulerAngles.y,
            pin.eulerAngles.z + angle);

        float time = 0;

        while (time < 1)
        {
            // Lerp clamps t at 1, so the pin reaches its target at 0.8 s and holds it until the
            // loop exits at 1 s.
            pin.rotation =  Quaternion.Lerp(startPinRotation
                ,endPinRotation,time / 0.8f);
            time += Time.deltaTime;

            yield return null;
        }
        leftButtonGlow.SetActive(false);
        rightButtonGlow.SetActive(false);

        InputManager.instance.EnableInputs();    
        
        WinCheck();
    }

    public void DropVinyl(string vinylColor)
    {
        if (!canPlay)
            return;
       
        StartCoroutine(DropVinylCrtn(vinylColor));
    }

    /// <summary>
    /// Placing a vinyl always turns the power off. The new skin is then set, and
    /// SetSlotsToSetupPose plus Apply make its attachments show at once. Input is re-enabled only
    /// after the 0.7 s place animation.
    /// </summary>
    IEnumerator DropVinylCrtn(string vinylColor)
    {
        vinyl.gameObject.SetActive(true);
        turnOffButton.InvokeEvents();
        InputManager.instance.DisableInputs();
        turnOn = false;
        powerButtonGlow.SetActive(false);

        currentVinyl = vinylColor;
        ReactionController.instance.InvokeReaction(vinylColor + "_vinyl", ReactionObject.CompletionType.Normal);
        
        Room_09_04_va.instance.SetSkinAndAnimation(currentVinyl, false);
        
        vinyl.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "vinyl_place", loop = false});
        vinyl.Skeleton.SetSkin(vinylColor);
        vinyl.Skeleton.SetSlotsToSetupPose();
        vinyl.AnimationState.Apply(vinyl.Skeleton);
        yield return new WaitForSeconds(0.7f);
        vinyl.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "vinyl_idle", loop = true});
        InputManager.instance.EnableInputs();

    }

    void WinCheck()
    {
        // All three conditions must hold in the same call; any other state plays the bad sound.
        if(currentVinyl == "blue" && (PinAngle == 6) && turnOn)
        {
              playGoodSound.InvokeEvents();

            Debug.Log("<color=cyan> Gotov mg </color>");
            canPlay = false;
            // The finish is only reported when a MinigameObject is attached; canPlay is cleared
            // either way.
            if(GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(
                GetComponent<MinigameObject>());
            }
        }
        else
        {
            playBadSound.InvokeEvents();
        }


    }

    /// <summary>
    /// Points at the button that moves the pin toward 6: left from 12, right from 0. Once the pin
    /// is at 6, it points at power if the player is off. There is no hint for choosing the vinyl
    /// colour.
    /// </summary>
    public void HintMg()
    {
        if(PinAngle != 6)
        {
            if(PinAngle == 12)
            {
                HintHandController.instance.ShowPointerClickOnPosition(leftButton, false,false);
            }
            else if(PinAngle == 0)
            {
                HintHandController.instance.ShowPointerClickOnPosition(rightButton, false,false);
            }
        }
        else if(turnOn == false)
        {
            HintHandController.instance.ShowPointerClickOnPosition(powerButton, false,false);
        }
    }
}

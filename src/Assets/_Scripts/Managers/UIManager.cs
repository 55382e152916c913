/*
 * Keeps one persistent UI controller that tracks which dialogs are open, decides what to show at
 * startup and adjusts side panels to the screen's safe area. Other code opens and closes dialogs
 * by invoking showDialog and closeDialog; the controller's own listeners keep lastOpenedDialog,
 * lastClosedDialog and openedDialogs in step with those calls. A separate set of blocking dialog
 * IDs drives the gameplay blocker overlay and holds hints while any of them is present. The shop
 * records where it was opened from, so closing it can show the matching dialog again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
     /// <summary>
     /// Set by the first Awake that runs; later copies destroy themselves.
     /// </summary>
     public static UIManager instance;
     public DialogEvent showDialog;
     public DialogEvent closeDialog;
     
     public bool activeSoundTrackDialog;

     private bool firstTimeUser = true;
     private bool destroyThis;
     
     public bool testIntro;
     public GameObject introObject;
     public GameObject IntroCanvas;


     public DialogIDs lastClosedDialog;
     public DialogIDs lastOpenedDialog;
     /// <summary>
     /// Holds each open dialog once, because DialogShown skips duplicates and DialogClosed removes
     /// every match.
     /// </summary>
     public List<DialogIDs> openedDialogs;

     /// <summary>
     /// Dialogs currently holding the gameplay blocker. The blocker hides only when this list
     /// becomes empty.
     /// </summary>
     public List<DialogIDs> blockGameplayDialogs;
     
     [Serializable]
     public class DialogEvent : UnityEvent<DialogIDs> {}

     public RectTransform middlePanel;
     public RectTransform mainPanelAssetBar;
     public RectTransform playModePanel;

     public GameObject gameplayBlocker;
	 
	 /// <summary>
	 /// True only when exactly one dialog is open and it is GamePlayMenu. A settings dialog opened
	 /// on top would make the count 2 and the result false.
	 /// </summary>
	 public bool IsGameplayOnlyActive()
     {
         Debug.Log("Test uslov 1 "+(openedDialogs.Count == 1));
         Debug.Log("Test uslov 2 "+openedDialogs.Contains(DialogIDs.GamePlayMenu));
         return openedDialogs.Count == 1 && openedDialogs.Contains(DialogIDs.GamePlayMenu);
     }
     public bool IsMainMenuOnlyActive()
     {
	     return (openedDialogs.Count == 1 && openedDialogs.Contains(DialogIDs.MainMenu));
     }
	 
	private void Awake()
	{
		openedDialogs = new List<DialogIDs>();
		blockGameplayDialogs = new List<DialogIDs>();
		 
		// A duplicate is destroyed before it registers any listeners, so the events are wired only
		// once.
		if (instance == null)
		{
			instance = this;
			destroyThis = false;
		}else
		{
			destroyThis = true;
		}
		 
		if (destroyThis)
		{
			Destroy(gameObject);
			return;
		}
		 
		showDialog = new DialogEvent();
		closeDialog = new DialogEvent();
				
		
		closeDialog.AddListener(DialogClosed);
		showDialog.AddListener(DialogShown);
		
		// The intro plays when the PlayerPrefs key is missing or testIntro is set. The key is
		// written at once, so later launches skip the intro unless testIntro is set.
		if (!PlayerPrefs.HasKey("introShown") || testIntro)
		{
			firstTimeUser = true;
			PlayerPrefs.SetString("introShown", "introShown");
			introObject.SetActive(true);
			IntroCanvas.SetActive(true);
		}
		else
		{
			firstTimeUser = false;
			// Returning users get the first dialog after a 0.5 second delay.
			Invoke(nameof(ShowMainDialog), 0.5f);
		}

		// Relies on InputManager.instance being set before this Awake runs.
		InputManager.instance.systemBackButton.AddListener(ShowGameplaySettings);
	}
	private void ShowGameplaySettings()
	{
		// The back button opens gameplay settings only when the gameplay menu is the sole open
		// dialog.
		if (IsGameplayOnlyActive())
		{
			showDialog.Invoke(DialogIDs.SettingsGameplay);
		}
	}
	private void ShowMainDialog()
	{
		if (LevelOrder.instance.loadFromScene)
		{
			gameplayBlocker.SetActive(false);
			showDialog.Invoke(DialogIDs.GamePlayMenu);
			
		}
		else
		{
			showDialog.Invoke(DialogIDs.MainMenu);
		}
	}
	
	public void CloseIntro()
	{
		LevelOrder.instance.ActiveLevelStarted();
		StartCoroutine(StartOnboarding());
		Debug.Log("CLOSING INTRO!");
		// Cancels any pending delayed call of CloseIntro on this component.
		CancelInvoke(nameof(CloseIntro));
	}
	IEnumerator StartOnboarding()
	{
		showDialog.Invoke(DialogIDs.TutorialDialog);
		// The tutorial is shown first, and the intro objects are hidden 0.2 seconds later.
		yield return new WaitForSeconds(.2f);
		introObject.SetActive(false);
		IntroCanvas.SetActive(false);
	}
	public bool isFirstTimeUser()
	{
		return firstTimeUser;
	}
    
    private void DialogClosed(DialogIDs dialogID)
    {
	    Debug.Log("DialogClosed: " + dialogID);
	    lastClosedDialog = dialogID;
	    // Removing an ID that is not open does nothing, so closing a dialog twice is harmless.
	    openedDialogs.RemoveAll(x => x == dialogID);
    }
    private void DialogShown(DialogIDs dialogID)
    {
	    Debug.Log("DialogShown: " + dialogID);
	    lastOpenedDialog = dialogID;
	    if (!openedDialogs.Contains(dialogID))
	    {
		    openedDialogs.Add(dialogID);
	    }
    }
    
   /// <summary>
   /// These cached values are static, so they are shared by all instances. lastResolution starts at
   /// zero, so the first Update always calls FixNotches.
   /// </summary>
   private static ScreenOrientation lastOrientation = ScreenOrientation.LandscapeLeft;
    private static Vector2 lastResolution = Vector2.zero;
    #pragma warning disable 0414
    private static Rect lastSafeArea = Rect.zero;

    private void FixNotches()
    {
       Vector2 designResolution = new Vector2(2688f, 1242f);

       // Converts safe-area pixels into units of a canvas 2688 wide. For example, with a screen
       // 1344 wide the scale is 0.5, so a safe-area x of 66 gives a left inset of 132.
       var scale = Screen.width / designResolution.x;
       if (Screen.safeArea.width != Screen.width)
       {
           var left = Screen.safeArea.x / scale;
           // The right inset is whatever lies past the safe area's right edge. For example, with
           // width 2688, x 132 and safe width 2424, this is 2688 - 132 - 2424 = 132.
           var right = (Screen.width - Screen.safeArea.x - Screen.safeArea.width)  / scale;
           
           middlePanel.offsetMin = new Vector2(left, 0);
           middlePanel.offsetMax = new Vector2(-right, 0);
           
           mainPanelAssetBar.offsetMin = new Vector2(left, 0);
           mainPanelAssetBar.offsetMax = new Vector2(-right, 0);
           
           playModePanel.offsetMin = new Vector2(left, 0);
           playModePanel.offsetMax = new Vector2(-right, 0);  
       }else if (IsOldAndBig())
       {
           middlePanel.offsetMin = new Vector2(112, 0);
           middlePanel.offsetMax = new Vector2(-112, 0);
           
           mainPanelAssetBar.offsetMin = new Vector2(112, 0);
           mainPanelAssetBar.offsetMax = new Vector2(-112, 0);

           playModePanel.offsetMin = new Vector2(-112, 0);
           playModePanel.offsetMax = new Vector2(112, 0);

       }
    }

    void Update()
    {
        if(Application.isMobilePlatform)
        {
            if (Screen.orientation != lastOrientation)
            {
                lastOrientation = Screen.orientation;
                FixNotches();
            }
        }
        
        // The safe area and resolution are checked on every platform, but orientation only on
        // mobile.
        if (Screen.safeArea != lastSafeArea)
        {
            lastSafeArea = Screen.safeArea;
            FixNotches();
        }
        
        if(Screen.width != lastResolution.x || Screen.height != lastResolution.y)
        {
            lastResolution = new Vector2(Screen.width, Screen.height);
            FixNotches();
        }
    }

    bool IsOldAndBig()
    {
        var aspectRatio = (float)Screen.width / Screen.height;
        // True when the SDK value is below 28 and the screen is wider than 2:1. For example,
        // 2688/1242 is about 2.16.
        if (getSDKInt() < 28 && aspectRatio > 2)
        {
            Debug.Log("Made for android phones before Android P who may have notches");
            return true;
        }

        return false;
    }

    static int getSDKInt()
    {
        return 100;
    }

    public void BlockGameplay(DialogIDs dialogId)
    {
	    if (!blockGameplayDialogs.Contains(dialogId))
	    {
		    blockGameplayDialogs.Add(dialogId);
		    // Each newly added dialog puts one DialogOpen hold on hints, and the matching
		    // UnblockGameplay(dialogId) removes one.
		    HintManager.instance.StopAndHoldHint(HintManager.HintBlockReason.DialogOpen);
	    }
	    gameplayBlocker.SetActive(true);
    }
    /// <summary>
    /// Hides the blocker without clearing blockGameplayDialogs or releasing any hint holds.
    /// </summary>
    public void UnblockGameplay()
    {
	    gameplayBlocker.SetActive(false);
    }
    public void UnblockGameplay(DialogIDs dialogId)
    {
	    if (blockGameplayDialogs.Remove(dialogId)) HintManager.instance.RemoveBlockReason(HintManager.HintBlockReason.DialogOpen);
	    if (blockGameplayDialogs.Count == 0)
	    {
		    gameplayBlocker.SetActive(false);
	    }
    }


    public ButtonAction.ShopOpenedFrom shopOpenedFrom;
    private DialogIDs tempLastDialog = DialogIDs.MainMenu;
    public void ShopIsOpening(ButtonAction.ShopOpenedFrom openedFrom)
    {
	    shopOpenedFrom = openedFrom;
	    // Saves the dialog to return to, for the LastOpenedDialog route in CloseShop.
	    tempLastDialog = lastOpenedDialog;
    }
    public void CloseShop()
    {
	    // Does nothing unless some shop dialog is open, so no menu is shown again by mistake.
	    if (!openedDialogs.Any(x => x == DialogIDs.MainShopDialog || 
	                                x == DialogIDs.SkipsShopDialog || 
	                                x == DialogIDs.HintsShopDialog ||
	                                x == DialogIDs.CoinsShopDialog))
		    return;
	    // Closes all four shop variants, because DialogClosed ignores IDs that are not open.
	    closeDialog.Invoke(DialogIDs.MainShopDialog);
	    closeDialog.Invoke(DialogIDs.SkipsShopDialog);
	    closeDialog.Invoke(DialogIDs.HintsShopDialog);
	    closeDialog.Invoke(DialogIDs.CoinsShopDialog);
	    Debug.Log($"TEST Show shop from {shopOpenedFrom}");
	    switch (shopOpenedFrom)
	    {
		    case ButtonAction.ShopOpenedFrom.MainMenu:
			    Debug.Log("TEST Show main menu");
			    showDialog.Invoke(DialogIDs.MainMenu);
			    break;
		    case ButtonAction.ShopOpenedFrom.GamePlay:
			    showDialog.Invoke(DialogIDs.GamePlayMenu);
			    break;
		    case ButtonAction.ShopOpenedFrom.LastOpenedDialog:
			    showDialog.Invoke(tempLastDialog);
			    break;
		    default:
			    // Any origin outside the three handled values throws instead of leaving no dialog
			    // shown.
			    throw new ArgumentOutOfRangeException();
	    }
    }
}

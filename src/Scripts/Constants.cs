/*
 * Static fields that outlive scene loads. SpinTheWheelController, for example, puts its prize in
 * rewardableItemStatic before opening the collect dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using Economy.Items;
using Economy.Rewards;

// Values shared between scenes and dialogs.
public static class Constants
{
    public static PurchasableItem purchasableItemStatic;
    public static RewardableItem rewardableItemStatic;
    public static bool nativeFullscreenShown;
    public static List<FollowObjectHolder> followObjectHolders;
    public static string dirPathCrossPromo = Application.persistentDataPath + "/CrossPromo/";
}

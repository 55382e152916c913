/*
 * When enabled, passes this object's Spine SkeletonAnimation to the skin manager, if it exists, to
 * apply the gameplay cover skin.
 */
using UnityEngine;

public class BG_PC_CharacterCover : MonoBehaviour
{
    void OnEnable()
    {
        Debug.Log("COVER SKIN");
        if(SkinMnager.Instance != null)
        {
            SkinMnager.Instance.SetGamplayCharacterCoverSkin(GetComponent<Spine.Unity.SkeletonAnimation>());
        }
    }
}

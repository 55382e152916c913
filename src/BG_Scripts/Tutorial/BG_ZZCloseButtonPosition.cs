/*
 * Whenever this component is enabled, moves the BG_ZZCloseButton singleton to the CloseButton
 * transform's position; that singleton must already exist.
 */
using UnityEngine;

public class BG_ZZCloseButtonPosition : MonoBehaviour
{

    public static BG_ZZCloseButtonPosition instance;

    public BG_ZZCloseButton closeButtonPositionHolder;

    public Transform CloseButton;

    private void Awake()
    {
        instance = this;
    } //BG_ZZCloseButtonPosition.Awake()


    private void OnEnable()
    {
        BG_ZZCloseButton.instance.transform.position = CloseButton.transform.position;
    }
}

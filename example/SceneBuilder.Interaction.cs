// The interaction wiring of the main scene: the background's interactables and the asset bar's parts
// (viewport, content with its slots, scroll bar, highlight, fade panel, close button for zoom zones).
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    static partial void BuildInteraction(GameScene scene)
    {
        // The scene saved each InteractableCollection's interactables; the background is outside the level holders.
        var background = Object.FindObjectOfType<Background>(true).GetComponent<InteractableCollection>();
        background.interactableName = "Background";
        background.GetInteractables();

        // The asset bar sits on the right edge of the screen (100 canvas units to a world unit, as the camera canvas
        // scales it): three 150-unit slots are seen through the soft mask, the content below it scrolls with the bar.
        var assetBar = Object.FindObjectOfType<AssetBar>(true);
        var bar = (RectTransform)assetBar.transform;
        bar.localPosition = new Vector3(8.6f, 0f, 0f);
        bar.localScale = new Vector3(0.01f, 0.01f, 1f);
        var viewport = (RectTransform)assetBar.softMaskObject.transform;
        // 450 tall: three 150-unit slots.
        viewport.sizeDelta = new Vector2(150f, 450f);
        var content = (RectTransform)assetBar.ContentObj.transform;
        content.SetParent(viewport, false);
        content.pivot = new Vector2(0.5f, 1f);
        // 1200 tall holds eight 150-unit slots; the 225 below is half the 450 viewport height.
        content.sizeDelta = new Vector2(150f, 1200f);
        content.anchoredPosition = new Vector2(0f, 225f);
        ((RectTransform)assetBar.slotPrefab.transform).sizeDelta = new Vector2(150f, 150f);
        assetBar.scrollRect.content = content;
        assetBar.scrollRect.viewport = viewport;
        assetBar.scrollRect.verticalScrollbar = assetBar.scrollBar;
        // Top and bottom sit one slot (150) above and below the centre.
        assetBar.topPosition.localPosition = new Vector3(0f, 150f, 0f);
        assetBar.bottomPosition.localPosition = new Vector3(0f, -150f, 0f);
        assetBar.select.transform.SetParent(viewport, false);
        foreach (var fade in new[] { assetBar.select, assetBar.fadePanel })
        {
            fade.secondsToFade = 0.2f;
            fade.maxAlpha = 255f;
        }

        var divider = (RectTransform)assetBar.assetDivider.transform;
        // Detached from the bar and renamed before it becomes a prefab.
        divider.SetParent(null, false);
        divider.name = "divider_c_";
        divider.sizeDelta = new Vector2(150f, 10f);
        Host.MakePrefab(divider.gameObject);

        assetBar.closeZoomZone.AddComponent<Image>();
        assetBar.closeZoomZone.AddComponent<Button>().onClick.AddListener(() => ZoomZoneController.instance.CloseLastZoomZone(true));
        assetBar.closeZoomZone.SetActive(false);

        // The level's asset-bar items are loaded straight into the content.
        var levelManager = Object.FindObjectOfType<LevelManager>(true);
        // The scene must hold an AssetBarAssets holder: FindIndex gives -1 otherwise and the list
        // index throws.
        int index = levelManager.holders.FindIndex(h => h.type == AddressablesHolder.AddressableType.AssetBarAssets);
        Object.DestroyImmediate(levelManager.holders[index].gameObject);
        // The new holder takes the same list slot, so the order of holders is kept.
        levelManager.holders[index] = content.gameObject.AddComponent<AddressablesHolder>();
        levelManager.holders[index].type = AddressablesHolder.AddressableType.AssetBarAssets;
    }
}

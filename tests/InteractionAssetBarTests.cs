/*
 * Checks the asset bar in rooms built with DRoom, where each named object has its own collect
 * task. Tapping objects collects them into the bar. The tests then read a slot's amount text, how
 * far the bar has scrolled, and which slot is selected. They also tap bar items to open their zoom
 * zones, and drag parts onto drop spots to craft an item.
 */
using System.Linq;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using Xunit;

public class InteractionAssetBarTests
{
    /// <summary>
    /// Builds one collect task for each name, using the name as both the task and the target
    /// object.
    /// </summary>
    static TaskCollection[] Collect(params string[] names) => names.Select(n => Rooms.Task(n, ConditionEvent.Collected, n)).ToArray();

    [Fact]
    public void AssetBar_ItemsAreListedWithTheirAmountsScrolledToAndSelected()
    {
        DRoom.Play(room =>
        {
            // Three coins are placed at x = −6, −4 and −2.
            for (int i = 0; i < 3; i++) DRoom.Collectable(room, "Coin" + i, new Vector2(-6 + i * 2, 2));
            DRoom.Child(Rooms.Interactable<CollectableObject>(room, "Wick", new Vector2(0, -2)), "Graphics");
            // Once Wick is collected, the Lamp slot reads "1/2".
            DRoom.Item(DRoom.Level, "Lamp", 2, "Wick", "Oil");
        }, Collect("Coin0", "Coin1", "Coin2", "Wick"));
        var bar = AssetBar.instance;
        foreach (var name in new[] { "Coin0", "Coin1", "Coin2", "Wick" }) Host.Tap(name);
        Host.Run(2f);
        var lamp = bar.GetAssetInAssetbar("Lamp");
        Assert.True(lamp.gameObject.activeSelf);
        Assert.Equal("1/2", lamp.amountText.text);
        // After the fourth item, the bar has scrolled away from its top.
        Assert.True(bar.scrollBar.value < 1f);
        var view = new Vector3[4];
        ((RectTransform)bar.softMaskObject.transform).GetWorldCorners(view);
        Assert.InRange(lamp.transform.position.y, view[0].y, view[1].y);     // the fourth slot, below the three in view before

        // The first tap on the item's clone selects it and parents the select marker to it. A
        // second tap clears the selection.
        Host.TapUI("Coin1(Clone)");
        Assert.Same(bar.GetAssetInAssetbar("Coin1").gameObject, bar.selected);
        Assert.Same(bar.selected.transform, bar.select.transform.parent);
        Host.TapUI("Coin1(Clone)");
        Assert.Null(bar.selected);
    }

    [Fact]
    public void AssetBar_ATapOpensTheItemsZoomZoneOrItsCraftingZoneWhereDroppedPartsCraftIt()
    {
        int crafted = 0;
        DRoom.Play(room =>
        {
            var letter = DRoom.Collectable(room, "Letter", new Vector2(-6, 2)).gameObject.AddComponent<ZoomZoneClickObject>();
            letter.zoomZoneId = "LetterZone";
            letter.GetComponent<InteractableCollection>().interactableName = "Letter";
            DRoom.Zone(room, "LetterZone");
            DRoom.Collectable(room, "Vase", new Vector2(-3, 2), 2);
            DRoom.Level.zoomZoneNames.Add("Vase");
            var vase = DRoom.Zone(room, "Vase");
            vase.GetComponent<ZoomZone>().craftingObject = true;
            for (int i = 1; i <= 2; i++)
            {
                DRoom.Collectable(room, "Shard" + i, new Vector2(i * 2, 2));
                room.Find("Shard" + i).gameObject.AddComponent<DroppableObject>();
                room.Find("Shard" + i).gameObject.AddComponent<Rigidbody2D>();
                // Each drop spot lies inside the Vase zone and is tagged "colliderTag".
                Rooms.Interactable<DropSpotObject>(vase, "Spot" + i, new Vector2(i * 4 - 6, 0)).tag = "colliderTag";
            }
        }, Collect("Letter", "Vase", "Shard1", "Shard2").Append(Rooms.Task("s1", ConditionEvent.DroppedOn, "Shard1", "Spot1"))
            .Append(Rooms.Task("s2", ConditionEvent.DroppedOn, "Shard2", "Spot2")).ToArray());
        InteractableObjectEvents.instance.assetCrafted.AddListener(item => crafted++);
        var zz = ZoomZoneController.instance;
        foreach (var name in new[] { "Letter", "Vase", "Shard1", "Shard2" }) Host.Tap(name);
        Host.Run(2f);
        Host.TapUI("Letter(Clone)");
        Host.Run(0.5f);
        Assert.Equal("LetterZone", zz.GetOpenedZoomZoneId());
        Host.PressUI("closeZoomZone");
        Host.Run(0.5f);

        var vase = AssetBar.instance.GetAssetInAssetbar("Vase");
        // The Vase slot shows its crafting indicator, and tapping it opens its own zone, named
        // "Vase".
        Assert.True(vase.mainCraftingObjectIndicator.activeSelf);
        Host.TapUI("Vase(Clone)");
        Host.Run(0.5f);
        Assert.Equal("Vase", zz.GetOpenedZoomZoneId());
        for (int i = 1; i <= 2; i++)
        {
            var spot = Host.ScreenPointOf(GameObject.Find("Spot" + i));
            // Each shard dropped on its spot lowers completeIndex, first to 1 and then to 0, which
            // is 2 − i.
            Host.DragUI("Shard" + i + "(Clone)", spot.x, spot.y, 30);
            Host.Run(0.5f);
            Assert.Equal(2 - i, vase.completeIndex);
        }
        // Once both parts are in, the item is crafted exactly once and reports itself complete.
        Assert.Equal(1, crafted);
        Assert.True(vase.isComplete());
    }
}

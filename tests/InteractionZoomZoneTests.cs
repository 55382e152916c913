/*
 * Checks zoom zones, the nested views that an interactable opens on tap and that close newest
 * first. The Drawer builder puts a box zone inside a drawer zone and adds a glow sprite marked
 * SkipAddingZoomZoneMaterial to the drawer zone. The cases follow ZoomZoneController's opened-zone
 * id, the zone's transform and materials, the asset bar's close button and
 * CameraMoveController.moveEnabled through opening, closing, leaving the level and a hint.
 */
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using Xunit;

public class InteractionZoomZoneTests
{
    // A drawer in the room opens its zone, which holds a box that opens a zone of its own.
    internal static void Drawer(Transform room)
    {
        // Uses the same id as the zone built on the next line, so the tap can open it.
        Rooms.Interactable<ZoomZoneClickObject>(room, "Drawer", new Vector2(4, -2)).zoomZoneId = "DrawerZone";
        var zone = DRoom.Zone(room, "DrawerZone");
        Rooms.Interactable<ZoomZoneClickObject>(zone, "Box", new Vector2(1, 1)).zoomZoneId = "BoxZone";
        DRoom.Zone(zone, "BoxZone");
        // The glow opts out of the shared zone material, while the zone's Picture sprite takes it.
        DRoom.Child(zone, "Glow").AddComponent<SkipAddingZoomZoneMaterial>();
    }

    [Fact]
    public void ZoomZone_ATapOpensItsZoneAndTheBackKeyOrTheCloseButtonCloseTheLastOne()
    {
        var task = Rooms.Task("look", ConditionEvent.OpenZoomZone, "DrawerZone");
        string fades = "";
        DRoom.Play(Drawer, task);
        var zz = ZoomZoneController.instance;
        // Passes true to include inactive objects, because the drawer zone is not open yet.
        var skip = Object.FindObjectOfType<SkipAddingZoomZoneMaterial>(true);
        // Records the glow's open and close events in order; one full open and close must leave
        // "open close".
        skip.onOpen.AddListener(() => fades += "open ");
        skip.onClose.AddListener(() => fades += "close");
        Host.Tap("Drawer");
        Host.Run(0.5f);
        var zone = zz.GetZoomZone("DrawerZone").transform;
        var picture = zone.Find("Picture").GetComponent<SpriteRenderer>();
        Assert.Equal("DrawerZone", zz.GetOpenedZoomZoneId());
        Assert.True(DRoom.Done(task));
        // An open zone sits at (0, 0, -5) at unit scale, shows the close button and turns off
        // camera panning.
        Assert.Equal(new Vector3(0, 0, -5), zone.position);
        Assert.Equal(Vector3.one, zone.localScale);
        Assert.Same(zz.defaultMaterial, picture.material);
        Assert.NotSame(zz.defaultMaterial, skip.GetComponent<SpriteRenderer>().material);
        Assert.True(AssetBar.instance.closeZoomZone.activeSelf);
        Assert.False(CameraMoveController.moveEnabled);

        // The box zone opens on top of the drawer zone; Escape closes only the top one and the
        // close button then closes the drawer zone.
        Host.Tap("Box");
        Host.Run(0.5f);
        Assert.Equal("BoxZone", zz.GetOpenedZoomZoneId());
        Host.Key(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.Equal("DrawerZone", zz.GetOpenedZoomZoneId());
        Host.PressUI("closeZoomZone");
        Host.Run(0.5f);
        Assert.False(zz.isSomethingOpened());
        Assert.False(zone.gameObject.activeSelf);
        // Once closed, the picture no longer uses defaultMaterial and camera panning is back on.
        Assert.NotSame(zz.defaultMaterial, picture.material);
        Assert.False(AssetBar.instance.closeZoomZone.activeSelf);
        Assert.True(CameraMoveController.moveEnabled);
        Assert.Equal("open close", fades);

        Host.Tap("Drawer");     // reopened while it is still closing, it keeps its sprites' own materials
        Host.Run(0.5f);
        Host.PressUI("closeZoomZone");
        // Only two frames pass before the reopen, so the close is interrupted; the zone must come
        // back open, and a later full close must again leave the picture off defaultMaterial.
        Host.Frames(2);
        Host.Tap("Drawer");
        Host.Run(0.5f);
        Assert.True(zz.isSomethingOpened());
        Host.PressUI("closeZoomZone");
        Host.Run(0.5f);
        Assert.NotSame(zz.defaultMaterial, picture.material);
    }

    [Fact]
    public void ZoomZone_LeavingTheLevelClosesAllZonesAtOnce()
    {
        DRoom.Play(Drawer);
        Host.Tap("Drawer");
        Host.Run(0.5f);
        Host.Tap("Box");
        Host.Run(0.5f);
        // Going home from settings with two zones open must close both with no Run between the
        // press and the checks.
        Host.PressUI("SettingsButton");
        Host.PressUI("HomeButton");
        Assert.False(ZoomZoneController.instance.isSomethingOpened());
        Assert.False(ZoomZoneController.instance.GetZoomZone("DrawerZone").gameObject.activeSelf);
        Assert.False(ZoomZoneController.instance.GetZoomZone("BoxZone").gameObject.activeSelf);
    }

    [Fact]
    public void ZoomZone_AHintLeadsThroughTheZonesOfItsTaskToItsObject()
    {
        var task = Rooms.Task("pen", ConditionEvent.Clicked, "Pen");
        // The task names the innermost zone holding the pen, so the hint must lead through the
        // drawer and the box first.
        task.tasks[0].zoomZone = "BoxZone";
        var scene = DRoom.Play(room =>
        {
            Drawer(room);
            // The pen is parented to the box zone, found by the path DrawerZone/BoxZone under the
            // room.
            Rooms.Interactable<ClickEventObject>(room.Find("DrawerZone/BoxZone"), "Pen", new Vector2(-1, -1));
        }, task);
        var hand = HintHandController.instance.transform;
        Host.PressUI("HelpButton");
        Host.PressUI("HintButton");
        Host.Run(1.5f);
        // The hint first moves the camera to the drawer at (4, -2) with z -10 and puts the hand
        // there at z 0.
        Assert.Equal(new Vector3(4, -2, -10), scene.camera.transform.position);
        Assert.Equal(new Vector3(4, -2, 0), hand.position);

        Host.Tap("Drawer");
        Host.Run(1.5f);
        // Each tap that opens a zone moves the hand on to the next object, first the box and then
        // the pen.
        Assert.Equal(GameObject.Find("Box").transform.position, hand.position);
        Host.Tap("Box");
        Host.Run(1.5f);
        Assert.Equal(GameObject.Find("Pen").transform.position, hand.position);
    }
}

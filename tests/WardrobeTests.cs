/*
 * Checks that wardrobe choices made in the UI change the Spine skeletons, are saved to skin.dat
 * and are applied again after a restart. Shown reads what a slot is currently displaying, and Of
 * reads what a named skin defines for that slot. The test compares the two with Assert.Same, so
 * each slot has to display the exact attachment from the chosen skin.
 */
using System.IO;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WardrobeTests
{
    static Attachment Shown(Skeleton skeleton, string slot) => skeleton.FindSlot(slot).Attachment;
    static Attachment Of(Skeleton skeleton, string skin, string slot) => skeleton.Data.FindSkin(skin).GetAttachment(skeleton.Data.FindSlotIndex(slot), slot);

    [Fact]
    public void Wardrobe_TabsAndTogglesMixSkins_SavedAndAppliedToCharacterAndCoverNextRun()
    {
        string data = Game.NewDataFolder();
        Directory.CreateDirectory(data);
        // The save file is written before boot, so the wardrobe starts from the standard choices.
        File.WriteAllText(Path.Combine(data, "skin.dat"), "{\"clothes\":\"standard\",\"hairs\":\"standard\",\"slippers\":\"standard\",\"levelData\":[],\"count\":3}");
        var scene = Game.Boot(data);
        Host.PressUI("ExtrasButton");
        Host.PressUI("WardrobeButton");
        Assert.True(GameObject.Find("Clothes_standard").GetComponent<Toggle>().isOn);
        Host.PressUI("Clothes_teen");
        Host.PressUI("HairTab");
        // Switching to the hair tab removes the clothes selection panel and turns on the hair
        // tab's first child.
        Assert.Null(GameObject.Find("ClothesSelection"));
        Assert.True(GameObject.Find("HairTab").transform.GetChild(0).gameObject.activeSelf);
        Host.PressUI("Hair_clown");
        Host.PressUI("SlippersTab");
        Host.PressUI("Slippers_teen");

        var ui = SkinMnager.Instance.uiCharacter.Skeleton;
        // Skins mix per slot: teen clothes set the body and legs, the clown hair sets the hair and
        // the hat, and the teen slippers set the slippers.
        Assert.Same(Of(ui, "teen", "body"), Shown(ui, "body"));
        Assert.Same(Of(ui, "teen", "legs"), Shown(ui, "legs"));
        Assert.Same(Of(ui, "clown", "hair"), Shown(ui, "hair"));
        Assert.Same(Of(ui, "clown", "hat"), Shown(ui, "hat"));
        Assert.Same(Of(ui, "teen", "slippers"), Shown(ui, "slippers"));
        Assert.Contains("\"clothes\":\"teen\",\"hairs\":\"clown\",\"slippers\":\"teen\"", File.ReadAllText(Path.Combine(data, "skin.dat")));

        // Back to standard clothes: the teen legs go.
        Host.PressUI("ClothesTab");
        Host.PressUI("Clothes_standard");
        // The standard clothes have no legs attachment, so the teen legs are removed.
        Assert.Null(Shown(ui, "legs"));

        scene = Game.Boot(data);
        var room = Rooms.New("Room");
        ServicesRooms.Character(room, new Vector2(-4, -2));
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        var pc = GameObject.Find("PlayerCharacter").GetComponent<SkeletonAnimation>().Skeleton;
        // In the next run the last choices are used: standard body, clown hair and teen slippers.
        // The bed cover uses the clown skin, and the third hair toggle is on.
        Assert.Same(Of(pc, "standard", "body"), Shown(pc, "body"));
        Assert.Same(Of(pc, "clown", "hair"), Shown(pc, "hair"));
        Assert.Same(Of(pc, "teen", "slippers"), Shown(pc, "slippers"));
        Assert.Equal("clown", GameObject.Find("BedCover").GetComponent<SkeletonAnimation>().Skeleton.Skin.Name);
        Assert.True(GameObject.Find("WardrobePanel") == null && SkinMnager.Instance.hairs[2].toggle.isOn);
    }
}

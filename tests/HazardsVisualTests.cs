using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

public class HazardsVisualTests
{
    [Fact]
    public void SpiderCounter_EachPickFillsTheBarBy005_UpdatesTheCount_AndPopsTheSpiderAway()
    {
        Game.Start();
        var spiders = new GameObject("Spiders").AddComponent<BG_Spiders>();
        spiders.scaleTime = 1f;
        var spider = new GameObject("Spider");
        spiders.SpiderPick();
        spiders.SpiderAnim(spider);
        spiders.SpiderPick();
        Assert.Equal(0.1f, UiElementsForLvl.instance.bar_Room_12_01.fillAmount, 3);
        Assert.Equal("2", UiElementsForLvl.instance.spidersText.text);
        Host.Run(0.5f);
        Assert.InRange(spider.transform.localScale.x, 1.6f, 1.7f);
        Host.Run(0.6f);
        Assert.InRange(spider.transform.localScale.x, 0f, 0.1f);
    }

    [Fact]
    public void Snoring_PlaysThePcSnoreAfter02s()
    {
        Game.Start();
        Addressables.Register("pc_asleep_snoring", AudioClip.Create("pc_asleep_snoring", 3000, 1, 1000, false), "Room_01_01", "FXSounds");
        SoundManager.instance.LoadSoundsForLevel("Room_01_01");
        Host.Run(0.2f);
        var snoring = new GameObject("Pc").AddComponent<Bg_Snoring>();
        snoring.PlaySnoring();
        Host.Run(0.1f);
        Assert.False(HazardsTests.Playing(SoundItem.pc_asleep_snoring));
        Host.Run(0.15f);
        Assert.True(HazardsTests.Playing(SoundItem.pc_asleep_snoring));
    }
}

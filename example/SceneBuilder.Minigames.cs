// Minigames (area G): the inspector wiring of the main scene that the minigame framework needs.
using UnityEngine.UI;

public static partial class SceneBuilder
{
    static partial void BuildMinigames(GameScene scene)
    {
        // The help dialog's skip button of the minigame section (helpButtons[5], shown by HelpDialog.MiniGameShown) skips the open minigame.
        var help = scene.dialogs[DialogIDs.HelpDialog].GetComponentInChildren<HelpDialog>(true);
        help.helpButtons[5].GetComponent<Button>().onClick.AddListener(() => HintManager.instance.SkipMiniGameClicked());
    }
}

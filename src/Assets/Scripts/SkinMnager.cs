/*
 * Stores the player's clothes, hair and slipper skin names and the count of distinct completed
 * levels as JSON in skin.dat under persistentDataPath. It applies them to Spine skeletons by
 * copying named slot attachments from each chosen skin into one custom skin cloned from the
 * default skin. Start loads the data and builds the custom skin before any Set call, then checks
 * the saved toggles and wires their listeners. Each toggle change saves at once. LevelCompleted
 * counts new levels, and UnlockSkins enables the wardrobe entries whose level threshold is met.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SkinMnager : MonoBehaviour
{

    public static SkinMnager Instance;

    public SkeletonGraphic uiCharacter;

    /// <summary>
    /// skinLevelUnlock[i] is the number of completed levels that unlocks entry i of clothes, hairs
    /// and slippers, so each list needs at least as many entries as this array.
    /// </summary>
    public int[] skinLevelUnlock;

    public GameObject newSkinUnlocked;

    [Header("Clothes")]
    public List<WardrobeAttachment> clothes;
    [Header("Hair")]
    public List<WardrobeAttachment> hairs;
    [Header("Slippers")]
    public List<WardrobeAttachment> slippers;

    [Header("ClothesAttachment")]
    public SlotsAttachement[] clothesSlotsAttachment;
    public SlotsAttachement[] legsSlotsAttachment;

    [Space(5)]
    [Header("HairAttachment")]
    public SlotsAttachement[] hairsSlotsAttachment;
    public SlotsAttachement[] extrasSlotsAttachment;

    [Space(5)]
    [Header("SlippersAttachment")]
    public SlotsAttachement[] slippersSlotsAttachment;

    //save
    internal SkinProfile skinSaveData;

    [Space(10)]
    [SerializeField]
    string m_defaultSkinName = null;

    /// <summary>
    /// One shared skin that is changed in place. Each Set method overwrites only its own slots, so
    /// the attachments of the other categories stay, and the same Skin object goes to every
    /// skeleton passed to SetGameplaySkin.
    /// </summary>
    Skin m_customSkin;

    Attachment extrasAttachment;

    string SaveFilePath
    {
        get { return Application.persistentDataPath + "/skin.dat"; }
    }

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Every Set call reads skinSaveData and writes into m_customSkin, so both must exist
        // before them.
        LoadData();
        CreateCustomSkin();

        SetHair(uiCharacter.Skeleton);
        SetSlippers(uiCharacter.Skeleton);
        SetClothes(uiCharacter.Skeleton);

        // Runs before the listeners are added, so checking the saved toggles does not call
        // ShowAttachement or write the file.
        SetToggleActive();
        uiCharacter.AnimationState.Apply(uiCharacter.Skeleton);

        for (int i = 0; i < clothes.Count; i++)
        {
            // A fresh copy for each iteration. Without it every lambda would capture the single
            // loop variable and read its final value.
            int id = i;
            clothes[i].toggle.onValueChanged.AddListener((isOn) => { ShowAttachement(isOn, clothes[id].skin, "clothes"); });
        }

        for (int i = 0; i < hairs.Count; i++)
        {
            int id = i;
            hairs[i].toggle.onValueChanged.AddListener((isOn) => { ShowAttachement(isOn, hairs[id].skin, "hairs"); });
        }

        for (int i = 0; i < slippers.Count; i++)
        {
            int id = i;
            slippers[i].toggle.onValueChanged.AddListener((isOn) => { ShowAttachement(isOn, slippers[id].skin, "slippers"); });
        }
    }

    public void UnlockSkins()
    {
        for (int i = 0; i < skinLevelUnlock.Length; i++)
        {
            // For example, with thresholds {0, 3, 6} and a count of 4, entries 0 and 1 are
            // unlocked.
            if (skinSaveData.count >= skinLevelUnlock[i])
            {
                clothes[i].toggle.interactable = true;
                clothes[i].locker.SetActive(false);

                hairs[i].toggle.interactable = true;
                hairs[i].locker.SetActive(false);

                slippers[i].toggle.interactable = true;
                slippers[i].locker.SetActive(false);
            }
        }
    }

    internal void LevelCompleted(string levelId)
    {
        // Looks the level up by id, so completing the same level again does not raise count.
        LevelData levelData = skinSaveData.levelData.Find(x => x.id.Equals(levelId));
        bool newLevel = levelData == null;
        if (levelData == null)
        {
            levelData = new LevelData { id = levelId };
            skinSaveData.levelData.Add(levelData);
            skinSaveData.count++;
        }

        for (int i = 0; i < skinLevelUnlock.Length; i++)
        {
            // The notice appears only on the call whose new count equals a threshold exactly. With
            // thresholds {3, 6}, the third distinct level shows it and replaying a level does not.
            if (newLevel && skinSaveData.count == skinLevelUnlock[i])
                newSkinUnlocked.SetActive(true);
        }

        // Saves on every call, including repeats that changed nothing.
        SaveData();
    }

    void CreateCustomSkin()
    {
        Skin defaultSkin = uiCharacter.Skeleton.Data.FindSkin(m_defaultSkinName);
        m_customSkin = new Skin("custom");
        // Starting from the default skin keeps its attachments in every slot the wardrobe does not
        // manage.
        m_customSkin.CopySkin(defaultSkin);
    }

    void ShowAttachement(bool show, string skin, string choose)
    {
        if (choose.Equals("clothes"))
        {
            skinSaveData.clothes = skin;
            SetClothes(uiCharacter.Skeleton);
        }
        else if (choose.Equals("hairs"))
        {
            skinSaveData.hairs = skin;
            SetHair(uiCharacter.Skeleton);
        }
        else if (choose.Equals("slippers"))
        {
            skinSaveData.slippers = skin;
            SetSlippers(uiCharacter.Skeleton);
        }
        // Re-applies the current animation so the changed attachments show at once.
        uiCharacter.AnimationState.Apply(uiCharacter.Skeleton);
        SaveData();
    }

    private void SetHair(Skeleton character)
    {
        Skin hairSkin = character.Data.FindSkin(skinSaveData.hairs);

        // Only the "clown" hair copies the extras slots. Any other hair removes them from the
        // custom skin, so they do not remain from an earlier clown choice.
        if (skinSaveData.hairs == "clown")
        {
            for (int i = 0; i < extrasSlotsAttachment.Length; i++)
            {
                int slotIndex = character.Data.FindSlotIndex(extrasSlotsAttachment[i].slot);
                Attachment attachment = hairSkin.GetAttachment(slotIndex, extrasSlotsAttachment[i].attachement);
                m_customSkin.SetAttachment(slotIndex, extrasSlotsAttachment[i].attachement, attachment);
            }
        }
        else
        {
            for (int i = 0; i < extrasSlotsAttachment.Length; i++)
            {
                int slotIndex = character.Data.FindSlotIndex(extrasSlotsAttachment[i].slot);
                Attachment attachment = hairSkin.GetAttachment(slotIndex, extrasSlotsAttachment[i].attachement);
                m_customSkin.RemoveAttachment(slotIndex, extrasSlotsAttachment[i].attachement);
            }
        }

        for (int i = 0; i < hairsSlotsAttachment.Length; i++)
        {
            int slotIndex = character.Data.FindSlotIndex(hairsSlotsAttachment[i].slot);
            Attachment attachment = hairSkin.GetAttachment(slotIndex, hairsSlotsAttachment[i].attachement);
            m_customSkin.SetAttachment(slotIndex, hairsSlotsAttachment[i].attachement, attachment);
        }

        // SetSkin followed by SetSlotsToSetupPose makes each slot take its setup attachment again,
        // looked up in the updated custom skin.
        character.SetSkin(m_customSkin);
        character.SetSlotsToSetupPose();
    }

    private void SetSlippers(Skeleton character)
    {
        Skin slippersSkin = character.Data.FindSkin(skinSaveData.slippers);

        for (int i = 0; i < slippersSlotsAttachment.Length; i++)
        {
            int slotIndex = character.Data.FindSlotIndex(slippersSlotsAttachment[i].slot);
            Attachment attachment = slippersSkin.GetAttachment(slotIndex, slippersSlotsAttachment[i].attachement);
            m_customSkin.SetAttachment(slotIndex, slippersSlotsAttachment[i].attachement, attachment);
        }

        character.SetSkin(m_customSkin);
        character.SetSlotsToSetupPose();
    }

    private void SetClothes(Skeleton character)
    {
        Skin clothesSkin = character.Data.FindSkin(skinSaveData.clothes);

        // Only the "clown" and "teen" clothes copy the legs slots. Other clothes remove them from
        // the custom skin.
        if (skinSaveData.clothes == "clown" || skinSaveData.clothes == "teen")
        {
            for (int i = 0; i < legsSlotsAttachment.Length; i++)
            {
                int slotIndex = character.Data.FindSlotIndex(legsSlotsAttachment[i].slot);
                Attachment attachment = clothesSkin.GetAttachment(slotIndex, legsSlotsAttachment[i].attachement);
                m_customSkin.SetAttachment(slotIndex, legsSlotsAttachment[i].attachement, attachment);
            }
        }
        else
        {
            for (int i = 0; i < legsSlotsAttachment.Length; i++)// prilikom razvrstavanja, dedali bi se skinovi, kad nije ni clown ni teen
            {
                int slotIndex = character.Data.FindSlotIndex(legsSlotsAttachment[i].slot);
                m_customSkin.RemoveAttachment(slotIndex, legsSlotsAttachment[i].attachement);
            }
        }

        for (int i = 0; i < clothesSlotsAttachment.Length; i++)
        {
            int slotIndex = character.Data.FindSlotIndex(clothesSlotsAttachment[i].slot);
            Attachment attachment = clothesSkin.GetAttachment(slotIndex, clothesSlotsAttachment[i].attachement);
            m_customSkin.SetAttachment(slotIndex, clothesSlotsAttachment[i].attachement, attachment);
        }

        character.SetSkin(m_customSkin);
        character.SetSlotsToSetupPose();
    }

    public void SetGameplaySkin(Skeleton character)
    {
        // Returns without effect if called before Start has loaded the data.
        if (skinSaveData != null)
        {
            SetHair(character);
            SetSlippers(character);
            SetClothes(character);
        }
    }

    public void SetGamplayCharacterCoverSkin(SkeletonAnimation characterCover)
    {
        // The cover gets the hair skin by name alone, not the combined custom skin.
        characterCover.Skeleton.SetSkin(skinSaveData.hairs);
        characterCover.Skeleton.SetSlotsToSetupPose();

        characterCover.AnimationState.Apply(characterCover.Skeleton);
    }

    void SetToggleActive()
    {
        for (int i = 0; i < clothes.Count; i++)
        {
            // Only the first entry whose name matches is turned on.
            if (clothes[i].skin.Equals(skinSaveData.clothes))
            {
                clothes[i].toggle.isOn = true;
                break;
            }
        }
        for (int i = 0; i < hairs.Count; i++)
        {
            if (hairs[i].skin.Equals(skinSaveData.hairs))
            {
                hairs[i].toggle.isOn = true;
                break;
            }
        }
        for (int i = 0; i < slippers.Count; i++)
        {
            if (slippers[i].skin.Equals(skinSaveData.slippers))
            {
                slippers[i].toggle.isOn = true;
                break;
            }
        }
    }

    void LoadData()
    {
        // With no file, the defaults are all "standard" with no levels and are written at once, so
        // the next launch reads a file.
        if (File.Exists(SaveFilePath))
        {
            skinSaveData = JsonUtility.FromJson<SkinProfile>(File.ReadAllText(SaveFilePath));
        }
        else
        {
            skinSaveData = new SkinProfile
            {
                clothes = "standard",
                hairs = "standard",
                slippers = "standard",
                levelData = new List<LevelData>(),
                count = 0
            };

            SaveData();
        }
    }

    public void SaveData()
    {
        // Replaces the whole file on each save.
        File.WriteAllText(SaveFilePath, JsonUtility.ToJson(skinSaveData));
    }

    [System.Serializable]
    public class LevelData
    {
        public string id;
    }
    [System.Serializable]
    public class SkinProfile
    {
        public string clothes;
        public string hairs;
        public string slippers;
        /// <summary>
        /// LevelCompleted adds an id here and increments count together, so count tracks the number
        /// of distinct levels.
        /// </summary>
        public List<LevelData> levelData;
        public int count;
    }

    [System.Serializable]
    public class WardrobeAttachment
    {
        public Toggle toggle;
        public string skin;
        public GameObject locker;
    }
    [System.Serializable]
    public class SlotsAttachement
    {
        /// <summary>
        /// Names that FindSlotIndex and GetAttachment resolve against the skeleton data.
        /// </summary>
        public string slot;
        public string attachement;
    }

}

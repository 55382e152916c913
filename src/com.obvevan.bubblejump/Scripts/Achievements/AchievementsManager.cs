using System.Collections.Generic;
using UnityEngine;

namespace SELDELOR.Achievements
{
    [System.Serializable]
    public class AchievementData
    {
        public string id;
        public int currentStat;
        public bool rewardCollected;
    }

    [System.Serializable]
    public class LevelData
    {
        public string id;
        public int count;
    }

    [System.Serializable]
    public class AchievementProfile
    {
        public List<AchievementData> achiData;
        public List<string> uniqueInteractableObject;
        public List<LevelData> levelData;
        public bool isFirstPlay;
    }
}

/*
 * Drives one achievement row in the UI: it binds to a saved progress record by id, clamps and
 * stores progress, and repaints the fill bar, counter text, colors and reward button from that
 * record. AchievementsManager calls Setup on each row at start and later raises CurrentStat as
 * actions and level completions arrive. The record is the same object held in the manager's
 * profile list, so changes made here reach disk whenever the manager or CollectReward calls
 * SaveData. Completed rows with an unclaimed reward move to the top of their parent; claimed ones
 * move to the bottom.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace SELDELOR.Achievements
{
    public class AchievementController : MonoBehaviour
    {
        #region Hierarchy Settings

        [Header("Graphics")]
        [SerializeField] private Color m_progressColor;
        [SerializeField] private Color m_completedColor;
        [SerializeField] private Image[] m_achiGraphics;

        [Header("Save Data")]
        [SerializeField] private string m_saveId;
        [SerializeField] [Tooltip("On application start reset progress of this achievement if it is not completed.")] private bool m_resetProgress;

        [Header("Achi Data")]
        [SerializeField] private AchievementsManager.AchievementType m_type;
        /// <summary>
        /// Target value. Progress is clamped to 0..m_totalStat, and the row counts as complete once
        /// it reaches this value.
        /// </summary>
        [SerializeField] private int m_totalStat;
        [SerializeField] private AchievementsManager.AchievementCondition m_conditionType;
        /// <summary>
        /// Threshold that the manager compares against miss clicks, seconds or completion count,
        /// depending on m_conditionType; rows with AchievementCondition.None do not use it.
        /// </summary>
        [SerializeField] private int m_conditionStat;

        [Header("Progress")]
        [SerializeField] private Image m_progressFillBar;
        [SerializeField] private TextMeshProUGUI m_progressText;

        [Header("Reward")]
        [SerializeField] private Button m_collectReward;
        /// <summary>
        /// Coins granted by CollectReward.
        /// </summary>
        [SerializeField] private int m_coinsReward;

        [Header("Graphics on completed")]
        [SerializeField] private GameObject[] m_activeOnCompleted;

        #endregion

        /// <summary>
        /// Same object as the entry in AchievementsManager.achievementSaveData.achiData; null until
        /// Setup runs.
        /// </summary>
        private AchievementData m_saveData;
        private RectTransform m_achievementRectTransform;

        #region Public Properties

        public int CurrentStat
        {
            get
            {
                return m_saveData.currentStat;
            }
            // Completed rows are frozen: writes are ignored, so progress never drops once the
            // target is reached. Example: with total 10 and current 8, adding 5 sets 13, which is
            // clamped to 10 and completes the row; a later write of 0 is ignored. Writes that are
            // not ignored repaint through SetupState.
            set
            {
                if (IsCompleted)
                    return;

                m_saveData.currentStat = Mathf.Clamp(value, 0, m_totalStat);

                SetupState();
            }
        }

        public AchievementsManager.AchievementType AchiType => m_type;

        public AchievementsManager.AchievementCondition ConditionType => m_conditionType;
        public int ConditionStat => m_conditionStat;
        #endregion

        #region Private Properties

        internal bool IsCompleted
        {
            get
            {
                return m_saveData.currentStat >= m_totalStat;
            }
        }

        internal bool IsRewardCollected
        {
            get
            {
                return m_saveData.rewardCollected;
            }

            set
            {
                m_saveData.rewardCollected = value;
            }
        }

        #endregion

        #region Private Methods

        private void Start()
        {
            // The listener is added in Start, so the button responds only after this component has
            // started.
            m_collectReward.onClick.AddListener(() => { CollectReward(); });
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the first saved record whose id equals m_saveId, or creates and appends a zeroed
        /// one so the manager's next SaveData writes it. Rows that share an id therefore share one
        /// record.
        /// </summary>
        public void Setup()
        {
            m_saveData = AchievementsManager.Instance.achievementSaveData.achiData.Find((x) => { return x.id.Equals(m_saveId); });

            if (m_saveData == null)
            {
                m_saveData = new AchievementData() { id = m_saveId, currentStat = 0 };
                AchievementsManager.Instance.achievementSaveData.achiData.Add(m_saveData);
            }

            m_achievementRectTransform = GetComponent<RectTransform>();

            // The reset goes through the CurrentStat setter, which also repaints; completed rows
            // keep their progress.
            if (m_resetProgress && !IsCompleted)
            {
                CurrentStat = 0;
            }

            // Repaints rows that were not reset, from the loaded record.
            SetupState();
        }

        /// <summary>
        /// Grants the coins, marks the reward claimed, hides the button and moves the row to the
        /// bottom, then writes the whole profile at once.
        /// </summary>
        private void CollectReward()
        {
            Economy.EconomyManager.instance.inventory.AddCoins(m_coinsReward);
            SoundManager.instance.PlaySound(SoundItem.achievement_collect);
            IsRewardCollected = true;

            m_collectReward.gameObject.SetActive(false);
            m_achievementRectTransform.SetAsLastSibling();
            AchievementsManager.Instance.SaveData();
        }

        /// <summary>
        /// Example: current 3 and total 4 give fill 0.75 and text "3/4". Completed rows hide the
        /// counter, switch graphics to the completed color, show the extra objects and reorder by
        /// reward state.
        /// </summary>
        private void SetupState()
        {
            // The fill bar is optional; the counter text must be assigned.
            if (m_progressFillBar)
                m_progressFillBar.fillAmount = (float)CurrentStat / (float)m_totalStat;

            m_progressText.text = $"{CurrentStat}/{m_totalStat}";

            if (IsCompleted)
            {
                for (int i = 0; i < m_achiGraphics.Length; i++)
                {
                    m_achiGraphics[i].color = m_completedColor;
                }

                for (int i = 0; i < m_activeOnCompleted.Length; i++)
                {
                    m_activeOnCompleted[i].SetActive(true);
                }

                m_progressText.gameObject.SetActive(false);

                // Rows with an unclaimed reward go to the first sibling slot, so they appear first
                // in a layout-ordered list.
                if (!IsRewardCollected)
                {
                    m_collectReward.gameObject.SetActive(true);
                    m_achievementRectTransform.SetAsFirstSibling();
                }
                else
                {
                    m_achievementRectTransform.SetAsLastSibling();
                }
            }
            else
            {
                for (int i = 0; i < m_achiGraphics.Length; i++)
                {
                    m_achiGraphics[i].color = m_progressColor;
                }
            }
        }

        #endregion
    }
}

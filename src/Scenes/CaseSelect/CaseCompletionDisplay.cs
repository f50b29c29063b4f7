using CMS;
using Rennelor.Tools.Extensions;
using TMPro;
using UnityEngine;

namespace Scenes.CaseSelect
{
    /// <summary>
    /// A case button's progress: the stars, the closed or completed text, and the quest tier icons.
    /// </summary>
    public class CaseCompletionDisplay : MonoBehaviour
    {
        [SerializeField] public GameObject StarNode;
        [SerializeField] public GameObject ClosedNode;
        [SerializeField] public TextMeshPro ClosedText;
        [SerializeField] public TextMeshPro CaseCompletionText;
        [SerializeField] public TextMeshPro BeastQuestCompletionText;
        [SerializeField] public CaseBeastIcons BeastIcons;
    }

    /// <summary>
    /// The bronze, silver and gold quest icons of a case, lit up to the active tier, and the active
    /// tier's completion percentage, which counts up the first time the screen shows.
    /// </summary>
    public class CaseBeastIcons : MonoBehaviour
    {
        private const float kUnreachedAlpha = 0.3f;
        private const float kCountUpTime = 0.5f;

        [SerializeField] tk2dSprite[] TierIcons;
        [SerializeField] TextMeshPro PercentageText;

        public void Init(Quest.QuestTier tier, int percentage, bool alreadyInitialised, bool fullyComplete)
        {
            for (int i = 0; i < TierIcons.Length; i++)
            {
                Quest.QuestTier iconTier = Quest.QuestTier.Bronze + i;
                TierIcons[i].gameObject.SetActive(tier != Quest.QuestTier.None);
                TierIcons[i].color = TierIcons[i].color.WithA((iconTier <= tier || fullyComplete) ? 1f : kUnreachedAlpha);
            }

            LeanTween.cancel(gameObject);
            if (alreadyInitialised)
            {
                SetPercentage(percentage);
            }
            else
            {
                SetPercentage(0);
                LeanTween.value(gameObject, 0f, percentage, kCountUpTime).setOnUpdate((float value) => SetPercentage(Mathf.FloorToInt(value)));
            }
        }

        private void SetPercentage(int percentage)
        {
            PercentageText.text = percentage + "%";
        }
    }
}

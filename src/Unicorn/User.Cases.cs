using System;
using System.Collections.Generic;
using System.Linq;
using CMS;
using Newtonsoft.Json;

namespace Unicorn
{
    /// <summary>
    /// Case part of the user: the case elements and quests completed in each case, from which the
    /// open case, the beasts identified, the stars and the quest tiers follow.
    /// </summary>
    public partial class User
    {
        private static readonly Quest.QuestTier[] kQuestTiers = { Quest.QuestTier.Bronze, Quest.QuestTier.Silver, Quest.QuestTier.Gold };

        [JsonProperty] private Dictionary<string, List<string>> _completedCaseElements = new Dictionary<string, List<string>>();
        [JsonProperty] private Dictionary<string, List<string>> _completedQuests = new Dictionary<string, List<string>>();

        /// <summary>
        /// Raised with the case id and its new star count whenever a quest of that case is completed.
        /// </summary>
        public event Action<string, int> OnStarTotalChange;

        /// <summary>
        /// The first case, in content order, with an element still to complete; the last case once all are done.
        /// </summary>
        public Case GetCurrentOpenCase()
        {
            var cases = MainController.Instance.CMSData.CasesData.Values;
            return cases.FirstOrDefault(c => !AllCaseElementsComplete(c)) ?? cases.LastOrDefault();
        }

        public bool HasCompletedCaseElement(Case caseDef, CaseElement element)
        {
            return Completed(_completedCaseElements, caseDef.Id).Contains(element.Id);
        }

        public bool AllCaseElementsComplete(Case caseDef)
        {
            return caseDef.CaseFlow.All(e => HasCompletedCaseElement(caseDef, e));
        }

        /// <summary>
        /// The beast is identified once the case's identification element is completed.
        /// </summary>
        public bool IsBeastIdentified(Case caseDef)
        {
            return caseDef.BeastIdentificationElement != null && HasCompletedCaseElement(caseDef, caseDef.BeastIdentificationElement);
        }

        private bool HasCompletedQuest(Case caseDef, Quest quest)
        {
            return Completed(_completedQuests, caseDef.Id).Contains(quest.Id);
        }

        /// <summary>
        /// Each completed quest of a case earns one star.
        /// </summary>
        public void CompleteQuest(Case caseDef, Quest quest)
        {
            if (HasCompletedQuest(caseDef, quest)) {
                return;
            }
            if (!_completedQuests.ContainsKey(caseDef.Id)) {
                _completedQuests[caseDef.Id] = new List<string>();
            }
            _completedQuests[caseDef.Id].Add(quest.Id);
            Save();
            if (OnStarTotalChange != null) {
                OnStarTotalChange(caseDef.Id, GetStarsForCase(caseDef.Id));
            }
        }

        public int GetStarsForCase(string caseId)
        {
            return Completed(_completedQuests, caseId).Count;
        }

        /// <summary>
        /// The lowest tier with a quest still to complete, or Complete.
        /// </summary>
        public Quest.QuestTier GetActiveQuestTier(Case caseDef)
        {
            foreach (var tier in kQuestTiers) {
                if (caseDef.Quests.Any(q => q.Tier == tier && !HasCompletedQuest(caseDef, q))) {
                    return tier;
                }
            }
            return Quest.QuestTier.Complete;
        }

        /// <summary>
        /// The share of the tier's quests completed (Complete: of all the case's quests); a tier
        /// without quests counts as done, None as not started.
        /// </summary>
        public int GetQuestCompletionPercentageByTier(Case caseDef, Quest.QuestTier tier)
        {
            if (tier == Quest.QuestTier.None) {
                return 0;
            }
            var quests = caseDef.Quests.Where(q => tier == Quest.QuestTier.Complete || q.Tier == tier).ToList();
            if (quests.Count == 0) {
                return 100;
            }
            return quests.Count(q => HasCompletedQuest(caseDef, q)) * 100 / quests.Count;
        }

        private static List<string> Completed(Dictionary<string, List<string>> byCase, string caseId)
        {
            List<string> ids;
            return byCase.TryGetValue(caseId, out ids) ? ids : new List<string>();
        }
    }
}

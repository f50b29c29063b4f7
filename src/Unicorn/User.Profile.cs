using System.Collections.Generic;
using System.Linq;
using CMS;
using Newtonsoft.Json;
using Rennelor.Tools;
using Unicorn.Gateway.Api.Dto;
using Unicorn.Mailbox;

namespace Unicorn {
    /// <summary>
    /// Profile part of the user: identity, objects found, high scores, quests by tier, the mailbox and
    /// the friends' leaderboard.
    /// </summary>
    public partial class User {
        /// <summary>
        /// Who the player plays as; names are empty and the type None until the player picks them.
        /// </summary>
        public class Identity {
            [JsonProperty] public string FirstName { get; private set; }
            [JsonProperty] public string LastName { get; private set; }
            [JsonProperty] public IdentityType IdentityType { get; private set; }

            public Identity() {
                FirstName = string.Empty;
                LastName = string.Empty;
                IdentityType = IdentityType.None;
            }
        }

        [JsonProperty] private Identity _identity = new Identity();
        [JsonProperty] private int _totalSceneObjectsFound;
        // Best score by case id, then by scene (or bonus scene) id.
        [JsonProperty] private Dictionary<string, Dictionary<string, int>> _highScores = new Dictionary<string, Dictionary<string, int>>();
        [JsonProperty] private List<MailboxMessage> _mailboxMessages = new List<MailboxMessage>();

        #region Identity
        public Identity GetIdentity() {
            return _identity;
        }

        public bool IsIdentitySet() {
            return !string.IsNullOrEmpty(_identity.FirstName);
        }

        public string GetProfileFirstName() {
            return _identity.FirstName;
        }

        public string GetProfileFullName() {
            return GetLeaderboardName().Trim();
        }

        /// <summary>
        /// "First Last"; a single space while no names are set.
        /// </summary>
        public string GetLeaderboardName() {
            return _identity.FirstName + " " + _identity.LastName;
        }

        /// <summary>
        /// Links the Facebook sign-up to the player on the server; source names the screen it came from.
        /// </summary>
        public void SendFBSignupEvent(string source) {
            Server.FriendsService.SendEvent("fb_signup", new Dictionary<string, string> {
                { "source", source }, { "facebook_id", Facebook.Unity.AccessToken.CurrentAccessToken != null ? Facebook.Unity.AccessToken.CurrentAccessToken.UserId : string.Empty }
            });
        }
        #endregion

        #region Stats
        public int TotalSceneObjectsFound {
            get { return _totalSceneObjectsFound; }
        }

        public int GetBeastsEncounteredNumber(CasesData cases) {
            return cases.Values.Count(IsBeastIdentified);
        }

        /// <summary>
        /// The tutorial case is the first case of the content.
        /// </summary>
        public bool IsTutorialCaseComplete() {
            Case tutorialCase = MainController.Instance.CMSData.CasesData.Values.FirstOrDefault();
            return tutorialCase != null && AllCaseElementsComplete(tutorialCase);
        }

        /// <summary>
        /// Quests completed in every case whose tier is this one.
        /// </summary>
        public int GetQuestsCompletedByTier(Quest.QuestTier tier) {
            QuestsData quests = MainController.Instance.CMSData.QuestsData;
            return _completedQuests.Values.SelectMany(ids => ids).Count(id => quests.ContainsKey(id) && quests[id].Tier == tier);
        }

        /// <summary>
        /// The best score in a scene or bonus scene of the case, 0 before any.
        /// </summary>
        public int GetHiddenObjectHighScore(string caseId, CMSDataGroup scene) {
            Dictionary<string, int> scores;
            int score;
            return _highScores.TryGetValue(caseId, out scores) && scores.TryGetValue(scene.Id, out score) ? score : 0;
        }

        /// <summary>
        /// The best score over every scene, and that scene's id (empty and 0 before any score).
        /// </summary>
        public int GetHiddenObjectHighScore(out string sceneKey) {
            sceneKey = string.Empty;
            int best = 0;
            foreach (var scene in _highScores.Values.SelectMany(scores => scores)) {
                if (sceneKey.Length == 0 || scene.Value > best) {
                    sceneKey = scene.Key;
                    best = scene.Value;
                }
            }
            return best;
        }

        /// <summary>
        /// The player (index -1) and the friends with a score in this scene, best first; a tie puts the
        /// player ahead. partners and partnerScores hold the friends, unsorted.
        /// </summary>
        public List<int> GetSortedLeaderBoardRankings(int score, string sceneId, out List<IPartner> partners, out Dictionary<int, int> partnerScores) {
            partners = new List<IPartner>();
            partnerScores = new Dictionary<int, int>();
            foreach (FacebookFriend friend in FacebookManager.Instance.ListFriends) {
                int friendScore;
                if (friend.TryGetSceneScore(sceneId, out friendScore)) {
                    partnerScores[partners.Count] = friendScore;
                    partners.Add(friend);
                }
            }
            var scores = partnerScores;
            var ranking = new List<int> { -1 };
            ranking.AddRange(Enumerable.Range(0, partners.Count));
            return ranking.OrderByDescending(i => i == -1 ? score : scores[i]).ToList();
        }
        #endregion

        #region Mailbox
        public List<MailboxMessage> GetMailboxMessages() {
            return _mailboxMessages;
        }

        /// <summary>
        /// Gives what the message carries (energy up to the hard cap) and removes it; a message that
        /// cannot be accepted now stays.
        /// </summary>
        public void AcceptMailboxMessage(MailboxMessage message) {
            if (!_mailboxMessages.Contains(message) || MailboxUtils.CanBeAccepted(message) != MailboxUtils.MessageAcceptable.Acceptable) {
                return;
            }
            if (message.Gift != null && message.Gift.Type == GiftType.ENERGY) {
                AddEnergy(message.Gift.Amount);
            }
            DeclineMailboxMessage(message);
        }

        public void DeclineMailboxMessage(MailboxMessage message) {
            if (_mailboxMessages.Remove(message)) {
                Save();
            }
        }

        /// <summary>
        /// Messages other than the daily bonus, which has its own reminder.
        /// </summary>
        public int GetNonDailyBonusMessagesCount() {
            return _mailboxMessages.Count(m => {
                MailboxTemplate template = MailboxUtils.GetTemplate(m);
                return template == null || !template.IsDailyBonus;
            });
        }
        #endregion
    }
}

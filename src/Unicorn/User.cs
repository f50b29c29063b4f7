using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Unicorn {
    /// <summary>
    /// The player's saved state; every change is written at once to user.json under the persistent
    /// data path. This part holds saving, level, tutorials seen, energy and currencies.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public partial class User {
        private const string kFileName = "user.json";

        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        [JsonProperty] private int _level = 1;
        [JsonProperty] private int _hardCurrency;
        [JsonProperty] private int _softCurrency;
        [JsonProperty] private int _energy;
        // When the energy point being recharged started recharging (UTC).
        [JsonProperty] private DateTime _rechargeStart = DateTime.UtcNow;
        [JsonProperty] private List<string> _tutorialsViewed = new List<string>();

        private static string FilePath {
            get { return Path.Combine(Application.persistentDataPath, kFileName); }
        }

        /// <summary>
        /// Reads the saved user, or makes a new one from the initial settings and saves it.
        /// </summary>
        public static User LoadOrCreate(CMS.UserInitialSettings initialSettings) {
            if (File.Exists(FilePath)) {
                return JsonConvert.DeserializeObject<User>(File.ReadAllText(FilePath), _jsonSettings);
            }

            var user = new User {
                _hardCurrency = initialSettings.HardCurrency,
                _softCurrency = initialSettings.SoftCurrency,
                _energy = initialSettings.Energy
            };
            user.Save();
            return user;
        }

        private void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented, _jsonSettings));
        }

        public int GetLevel() {
            return _level;
        }

        #region Tutorials
        public bool IsTutorialSequenceViewed(string tutorialId) {
            return _tutorialsViewed.Contains(tutorialId);
        }

        public void TutorialSequenceViewed(string tutorialId) {
            if (!_tutorialsViewed.Contains(tutorialId)) {
                _tutorialsViewed.Add(tutorialId);
                Save();
            }
        }
        #endregion

        #region Energy and currencies
        private static CMS.EnergySettings EnergySettings {
            get { return MainController.Instance.CMSData.EnergySettings; }
        }

        /// <summary>
        /// Energy below MaximumEnergy recharges one point per recharge interval; grants may raise it
        /// above that, up to the hard cap.
        /// </summary>
        public int CurrentEnergy {
            get {
                Recharge();
                return _energy;
            }
        }

        public int MaximumEnergy {
            get { return EnergySettings.MaximumEnergy; }
        }

        public int MaximumEnergyHardCap {
            get { return EnergySettings.HardCap; }
        }

        /// <summary>
        /// 0 while the energy is at or above its maximum.
        /// </summary>
        public int CalculateSecondsUntilNextRecharge() {
            Recharge();
            if (_energy >= MaximumEnergy) {
                return 0;
            }
            double elapsed = (DateTime.UtcNow - _rechargeStart).TotalSeconds;
            return Math.Max(0, (int)Math.Ceiling(EnergySettings.RechargeSeconds - elapsed));
        }

        /// <summary>
        /// The energy stays between 0 and the hard cap.
        /// </summary>
        public void AddEnergy(int amount) {
            Recharge();
            bool wasFull = _energy >= MaximumEnergy;
            _energy = Math.Max(0, Math.Min(MaximumEnergyHardCap, _energy + amount));
            if (wasFull && _energy < MaximumEnergy) {
                _rechargeStart = DateTime.UtcNow;
            }
            Save();
        }

        /// <summary>
        /// A negative amount spends.
        /// </summary>
        public void AddHardCurrency(int amount) {
            _hardCurrency = Math.Max(0, _hardCurrency + amount);
            Save();
        }

        public void AddSoftCurrency(int amount) {
            _softCurrency = Math.Max(0, _softCurrency + amount);
            Save();
        }

        public int GetHardCurrency() {
            return _hardCurrency;
        }

        public int GetSoftCurrency() {
            return _softCurrency;
        }

        private void Recharge() {
            int interval = EnergySettings.RechargeSeconds;
            if (_energy >= MaximumEnergy || interval <= 0) {
                return;
            }
            int points = (int)((DateTime.UtcNow - _rechargeStart).TotalSeconds / interval);
            if (points > 0) {
                int gained = Math.Min(points, MaximumEnergy - _energy);
                _energy += gained;
                _rechargeStart = _rechargeStart.AddSeconds(gained * interval);
                Save();
            }
        }
        #endregion
    }
}

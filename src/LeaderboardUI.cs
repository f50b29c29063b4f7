/*
 * Builds a fixed set of leaderboard rows plus one row for the player, then fills them from the
 * user's sorted rankings for a hidden object scene. Awake creates one LeaderboardItem per entry in
 * Positions. The SetLeaderboards overloads for normal and bonus scenes first raise the score to
 * the stored high score. They then pass it on to the string-ID overload, which assigns ranks in
 * sorted order.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Unicorn;
using System;
using System.Collections.Generic;
using Rennelor;

class LeaderboardUI : MonoBehaviour
{
    [SerializeField] LeaderboardItem ItemPrefab;
    [SerializeField] Transform[] Positions;
    [SerializeField] Transform PositionPlayer;
    [SerializeField] AlphaFader AlphaFader = null;
    

    List<LeaderboardItem> _items = null;
    LeaderboardItem _itemPlayer = null;
    
    void Awake()
    {
        Populate();
    }

    void Populate()
    {
        //Instantiate UI and place it sequentially
        _items = new List<LeaderboardItem>();
        for (int i = 0; i < Positions.Length; ++i)
        {
            // Row i is parented to Positions[i] and zeroed, so rank order follows the order of the
            // Positions array.
            _items.Add(Instantiate<LeaderboardItem>(ItemPrefab));
            _items[i].transform.SetParent(Positions[i]);
            _items[i].transform.localPosition = Vector3.zero;
        }

        //Player item placed
        _itemPlayer = Instantiate<LeaderboardItem>(ItemPrefab);
        // The player row is a separate clone. The prefab is deactivated only after every clone
        // exists, so the clones keep their active state.
        _itemPlayer.transform.SetParent(PositionPlayer);
        _itemPlayer.transform.localPosition = Vector3.zero;
        
        //Prefab No longer needed
        ItemPrefab.gameObject.SetActive(false);
        if (AlphaFader != null)
        {
            AlphaFader.Add(gameObject);
        }
    }

    public void SetLeaderboards(CMS.Case caseDef, CMS.HiddenObjectSceneDefinition sceneDef, HiddenObjectSceneEntry? entry, int userScore = -1)
    {
        int userHighestScore = MainController.Instance.User.GetHiddenObjectHighScore(caseDef.Id, sceneDef);
        
        // A lower score, or the default -1, is replaced by the stored high score: passing 300 with
        // a best of 500 shows 500, while passing 700 keeps 700.
        if (userScore < userHighestScore)
        {
            userScore = userHighestScore;
        }

        SetLeaderboards(userScore, sceneDef.Id, entry);
    }

    public void SetLeaderboards(CMS.Case caseDef, CMS.HiddenObjectSceneBonusDefinition bonusSceneDef, HiddenObjectSceneEntry? entry, int userScore = -1)
    {
        int userHighestScore = MainController.Instance.User.GetHiddenObjectHighScore(caseDef.Id, bonusSceneDef);
        
        if (userScore < userHighestScore)
        {
            userScore = userHighestScore;
        }

        SetLeaderboards(userScore, bonusSceneDef.Id, entry);
    }

    public void SetLeaderboards(int userScore, string sceneID, HiddenObjectSceneEntry? entry)
    {
        //Set friends from leaderboard
        List<IPartner> partners;
        Dictionary<int, int> partnerScoresUnsorted;
        // Sorted indexes point into partners and partnerScoresUnsorted, with -1 standing for the
        // player.
        List<int> partnerSortedIndexes = 
            MainController.Instance.User.GetSortedLeaderBoardRankings(userScore, sceneID, out partners, out partnerScoresUnsorted);

        //Name of player
        string playerName = MainController.Instance.User.GetLeaderboardName ();
        // A name made of a single space is treated as unset and replaced by the localised default.
        if (playerName == " ")
        {
            playerName = Localisation.Localiser.Localise("leaderboards_name_player_default");
        }

        //Icons for players without photo
        string defaultIcon = "ministry_png";
        // The default icon follows the identity type: ministry, unless the identity is witch or
        // wizard. It is dropped when a Facebook image exists, so the portrait shows instead.
        Unicorn.User.Identity identity = MainController.Instance.User.GetIdentity();
        if (identity.IdentityType == Unicorn.Gateway.Api.Dto.IdentityType.Witch)
        {
            defaultIcon = "witch_png";
        }
        if (MainController.Instance.User.GetIdentity().IdentityType == Unicorn.Gateway.Api.Dto.IdentityType.Wizard)
        {
            defaultIcon = "wizard_png";
        }
        if (FacebookManager.Instance.GetUserImage() != null)
        {
            defaultIcon = null;
        }

        //Initialise to UI
        int index = 0;
        foreach (int sortedIndex in partnerSortedIndexes)
        {
            //Player UI
            if (sortedIndex == -1)
            {
                // The player row always gets the player's true rank, even when it falls beyond the
                // visible rows.
                _itemPlayer.Init(index + 1, playerName, userScore, defaultIcon, FacebookManager.Instance.GetUserImage());
            }

            //Friends can't be populated as there are more places than available
            if (index >= _items.Count)
            {
                // The index still advances past the visible rows so ranks stay correct. With five
                // Positions and the player eighth, the rows show ranks 1–5 and the player row
                // shows 8.
                index ++;
                continue;
            }

            //Item
            if (sortedIndex != -1)
            {
                _items[index].Init(
						partners[sortedIndex],
                        index + 1,
                        partnerScoresUnsorted [sortedIndex],
						entry);
            }
            else
            {
                    // When the player ranks within the visible rows, they appear both in that row
                    // and in the player row.
                    _items[index].Init(
                            index + 1,
                            playerName,
                            userScore,
                            defaultIcon,
                            FacebookManager.Instance.GetUserImage());
            }
            index ++;
        }
   }
}

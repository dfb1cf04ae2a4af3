/*
 * Shows the result of a finished tournament match: its title, subtitle, image and the player's
 * rank, plus the prize if a bundle was given. Init must run first, because it stores the manager,
 * ids and bundle that DismissAndClaimPrizeIfAny reads later. A null bundle switches the popup to
 * its no-prize layout and makes dismissal close the details instead of awarding a prize.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecentTournamentPopup : MonoBehaviour {

    [Header("Hierarchy - Tournament Details")]
    [SerializeField]
    private Text titleLabel = null;
    [SerializeField]
    private Text subTitleLabel = null;
    [SerializeField]
    private RawImage tournamentImage = null;
    [SerializeField]
    private Text rankingValueLabel = null;
    [Header("Hierarchy - General")]
    [SerializeField]
    private TournamentPrizeItem prizeItem = null;
    [SerializeField]
    private Text closeButtonText = null;
    [SerializeField]
    private GameObject[] showWhenWonPrize = null;
    [SerializeField]
    private GameObject[] showWhenNotWonPrize = null;

    private DuelsManager duelsManager;
    /// <summary>
    /// Null means no prize was won, and this one value decides the layout, the close button text
    /// and what dismissal does.
    /// </summary>
    private DuelsManager.GetCommonResponse_PrizeBundle prizeBundle;
    private string tournamentId;
    private string matchId;

    public void Init(
        DuelsManager _duelsManager,
        DuelsManager.GetMatchDetailsResponse_TournamentDetails _tournament,
        string _matchId,
        int _playerRank,
        DuelsManager.GetCommonResponse_PrizeBundle _prizeBundle)
    {
        duelsManager = _duelsManager;
        tournamentId = _tournament.tournamentId;
        matchId = _matchId;

        if (titleLabel != null) titleLabel.text = _tournament.title;
        if (subTitleLabel != null) subTitleLabel.text = _tournament.subtitle;
        if (!string.IsNullOrEmpty(_tournament.imageUrl))
            duelsManager.GetImageByName(tournamentImage, _tournament.imageUrl);
        rankingValueLabel.text = _playerRank.ToString();

        prizeBundle = _prizeBundle;

        // Only one of the two object groups is active: with a bundle, prizeItem and
        // showWhenWonPrize show; without one, only showWhenNotWonPrize does.
        prizeItem.gameObject.SetActive(prizeBundle != null);
        for (int i = 0; i < showWhenWonPrize.Length; i++)
            showWhenWonPrize[i].SetActive(prizeBundle != null);
        for (int i = 0; i < showWhenNotWonPrize.Length; i++)
            showWhenNotWonPrize[i].SetActive(prizeBundle == null);
        if (prizeBundle != null)
            prizeItem.Init(duelsManager, prizeBundle);

        closeButtonText.text = duelsManager.GetClaimOrCloseText(prizeBundle != null);
    }

    public void DismissAndClaimPrizeIfAny()
    {
        // Both branches pass the tournamentId and matchId that Init stored.
        if (prizeBundle != null)
            duelsManager.AwardPrize(prizeBundle, tournamentId, matchId);
        else
            duelsManager.CloseRecentTournamentDetails(tournamentId, matchId);
    }
}

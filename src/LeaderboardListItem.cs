/*
 * Fills one leaderboard row from a leaderboard entry, showing its name, rank and score, and keeps
 * that entry readable through player. An extra hierarchy is shown only when the caller flags the
 * entry as its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardListItem : MonoBehaviour {

    [SerializeField]
    private GameObject ownHierarchy = null;
    [SerializeField]
    private Text titleLabel = null;
    [SerializeField]
    private Text rankLabel = null;
    [SerializeField]
    private Text scoreLabel = null;

    public DuelsManager.GetMatchLeaderboardResponse_LeaderboardItem player { get; private set; }

    public void Init(DuelsManager _duelsManager, DuelsManager.GetMatchLeaderboardResponse_LeaderboardItem _player, bool _ownPlayer = false)
    {
        player = _player;
        // Hidden unless _ownPlayer is true, which is also the default of false.
        ownHierarchy.SetActive(_ownPlayer);
        titleLabel.text = player.playerName;
        rankLabel.text = player.rank.ToString();
        scoreLabel.text = player.score.ToString();
    }
}

/*
 * Shows one row of a tournament list: the tournament's title, subtitle and image, plus a time-left
 * label redrawn about once a second. When the row is selected, it hands the stored tournament back
 * to the manager. Init must run before Update so that the countdown uses the real end date.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TournamentListItem : MonoBehaviour {

    [SerializeField]
    private Text titleLabel = null;
    [SerializeField]
    private Text subTitleLabel = null;
    [SerializeField]
    private RawImage tournamentImage = null;
    [SerializeField]
    private Text timeLeftLabel = null;

    private DuelsManager duelsManager;

    public DuelsManager.GetTournamentListResponse_Tournament tournament { get; private set; }

    private DateTime endDate;

    private float refreshTime;

    public void Init(DuelsManager _duelsManager, DuelsManager.GetTournamentListResponse_Tournament _tournament)
    {
        duelsManager = _duelsManager;
        tournament = _tournament;
        if (titleLabel != null) titleLabel.text = _tournament.title;
        if (subTitleLabel != null) subTitleLabel.text = _tournament.subtitle;
        if (!string.IsNullOrEmpty(_tournament.imageUrl))
            duelsManager.GetImageByName(tournamentImage, _tournament.imageUrl);
        endDate = _tournament.GetEndDate();
    }

    public void TournamentSelected()
    {
        duelsManager.TournamentSelected(tournament);
    }

    private void Update()
    {
        // refreshTime starts at 0, so the label is drawn on the first Update after Time.time
        // passes zero and then at most once per second.
        if (Time.time > refreshTime)
        {
            refreshTime = Time.time + 1;
            timeLeftLabel.text = DuelsManager.FormatTimeLeft(endDate);
        }
    }
}

/*
 * Shows one tournament's details: title, subtitle, image, start and end times, a countdown redrawn
 * about once a second and a list of prize items rebuilt on each Init. Update reads the end date
 * that Init stores, so Init must run first for the countdown to be right. The leaderboard button's
 * state is applied from enableLeaderboardButton each time the component is enabled, and both
 * button handlers forward to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TournamentDetails : MonoBehaviour {

    [SerializeField]
    private Text titleLabel = null;
    [SerializeField]
    private Text subTitleLabel = null;
    [SerializeField]
    private RawImage tournamentImage = null;
    [SerializeField]
    private Text startDateLabel = null;
    [SerializeField]
    private Text endDateLabel = null;
    [SerializeField]
    private Text timeLeftLabel = null;
    [SerializeField]
    private Transform prizesParent = null;
    [SerializeField]
    private GameObject prizeItemPrefab = null;
    [SerializeField]
    private Button leaderboardButton = null;

    private DuelsManager duelsManager;

    /// <summary>
    /// Read only in OnEnable, so it must be set before the object is enabled for the change to
    /// reach the button.
    /// </summary>
    internal bool enableLeaderboardButton;

    private DateTime endDate;

    /// <summary>
    /// The next Time.time at which the countdown is redrawn; each redraw pushes it one second
    /// ahead.
    /// </summary>
    private float refreshTime;

    public void Init(DuelsManager _duelsManager, DuelsManager.GetTournamentListResponse_Tournament _tournament)
    {
        duelsManager = _duelsManager;
        if (titleLabel != null) titleLabel.text = _tournament.title;
        if (subTitleLabel != null) subTitleLabel.text = _tournament.subtitle;
        if (startDateLabel != null)
        {
            var _startDate = _tournament.GetStartDate();
            startDateLabel.text = _startDate.ToShortDateString() + " / " + _startDate.ToShortTimeString();
        }
        endDate = _tournament.GetEndDate();
        if (endDateLabel != null) endDateLabel.text = endDate.ToShortDateString() + " / " + endDate.ToShortTimeString();
        if (!string.IsNullOrEmpty(_tournament.imageUrl))
            duelsManager.GetImageByName(tournamentImage, _tournament.imageUrl);

        // Clears the prizes from an earlier Init, last child first. DestroyImmediate makes
        // childCount drop inside the loop, whereas a deferred Destroy would leave childCount
        // unchanged and the loop would never end.
        while (prizesParent.childCount > 0)
            DestroyImmediate(prizesParent.GetChild(prizesParent.childCount - 1).gameObject);
        for (int i = 0; i < _tournament.prizeBundles.Length; i++)
        {
            var _obj = Instantiate(prizeItemPrefab, prizesParent);
            // Each new item moves to index 0, so the prizes appear in the reverse order of
            // prizeBundles.
            _obj.transform.SetSiblingIndex(0);
            var _item = _obj.GetComponent<TournamentPrizeItem>();
            _item.Init(duelsManager, _tournament.prizeBundles[i]);
        }
    }

    private void OnEnable()
    {
        DuelsManager.SetAnimatedButtonState(leaderboardButton, enableLeaderboardButton);
    }

    private void Update()
    {
        // Without a countdown label the component disables itself, which stops further Update
        // calls.
        if (timeLeftLabel == null)
        {
            enabled = false;
            return;
        }

        if (Time.time > refreshTime)
        {
            refreshTime = Time.time + 1;
            timeLeftLabel.text = DuelsManager.FormatTimeLeft(endDate);
        }
    }

    public void TournamentSelected()
    {
        duelsManager.PlayTournamentMatch();
    }

    public void ViewLeaderboard()
    {
        duelsManager.ViewLeaderboard();
    }
}

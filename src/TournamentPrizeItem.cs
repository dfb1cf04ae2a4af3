/*
 * Fills one prize entry from a prize bundle: its title, description, rank range and, for coin
 * prizes, an image. The image name is picked by matching keywords in the description, and the
 * manager loads the image.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TournamentPrizeItem : MonoBehaviour {

    [SerializeField]
    private RawImage image = null;
    [SerializeField]
    private Text titleLabel = null;
    [SerializeField]
    private Text descriptionLabel = null;
    [SerializeField]
    private Text rankLabel = null;

    public void Init(DuelsManager _duelsManager, DuelsManager.GetCommonResponse_PrizeBundle _prizeBundle)
    {
        if (titleLabel != null) titleLabel.text = _prizeBundle.title;
        if (descriptionLabel != null) descriptionLabel.text = _prizeBundle.description;
        if (rankLabel != null)
        {
            // With rankFrom 1 and rankTo 3 this shows "1 - 3"; equal values show one number.
            rankLabel.text = _prizeBundle.rankFrom.ToString();
            if (_prizeBundle.rankTo != _prizeBundle.rankFrom)
                rankLabel.text += " - " + _prizeBundle.rankTo;
        }

        // Stays null unless the image exists and the description names a recognised coin size, so
        // in every other case no image load is requested.
        string _imageName = null;
        if (image != null)
        {
            var _lowerCaseText = _prizeBundle.description.ToLower();
            // Matching ignores case and the first match wins: "Large bag of small coins" contains
            // "small", which is checked first, so it gets the small image.
            if (_lowerCaseText.Contains("coins"))
            {
                if (_lowerCaseText.Contains("small"))
                    _imageName = "DuelsPrize_CoinsSmall";
                else if (_lowerCaseText.Contains("medium"))
                    _imageName = "DuelsPrize_CoinsMedium";
                else if (_lowerCaseText.Contains("large"))
                    _imageName = "DuelsPrize_CoinsLarge";
                else Debug.LogError("Could not parse recognised prize image name from '" + _prizeBundle.description + "'");
            }
        }

        if (!string.IsNullOrEmpty(_imageName))
            _duelsManager.GetImageByName(image, _imageName);
    }
}

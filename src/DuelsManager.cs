/*
 * Runs a tournament flow inside one Unity panel. On enable it loads the saved list of recently
 * played matches from PlayerPrefs and resets every screen. A first run shows a welcome screen and
 * registers the device by exchanging encrypted keys for a stored token. Every later run
 * authenticates with that token to get a session id, which most later requests carry as a header.
 * Once authenticated it lists live tournaments, checks recently played matches for ended
 * tournaments to show a result popup, enters matches and hands control to gameplay. When the panel
 * is enabled again in the SubmitScore state, it submits the best score and shows the leaderboard.
 * All HTTP traffic goes through the DuelsRequest coroutine, which counts requests in flight to
 * drive the busy popup. The static startState and highestScore carry state across the panel being
 * disabled while a game runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using UnityEngine.Analytics;

/// <summary>
/// Most serialized references are used without null checks (ResetUI touches every screen object),
/// so each one must be assigned in the Inspector before the component is enabled.
/// </summary>
public class DuelsManager : MonoBehaviour
{
    /// <summary>
    /// The epoch that server timestamps count from, in milliseconds; DateToLong and LongToDate both
    /// measure from this UTC instant.
    /// </summary>
    static readonly DateTime first1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Gates DebugLog and the Debug.Log half of AddToLog; Debug.LogError and Debug.LogException
    /// calls elsewhere print regardless of this flag.
    /// </summary>
    static bool debugLogging = false;
    /// <summary>
    /// PlayerPrefs keys for everything this class persists; renaming one makes existing installs
    /// read the default for it, e.g. an empty token or an unaccepted welcome screen.
    /// </summary>
    private const string playerPrefsWelcomeAccepted = "DuelsWelcomeAccepted";
    private const string playerPrefsKey_publicKey = "EncryptedPublicKey";
    private const string playerPrefsKey_matchesRecentlyPlayed = "MatchesAndTournamentsRecentlyPlayed";
    private const string playerPrefsKey_privateKey = "EncryptedPrivateKey";
    private const string playerPrefsKey_encryptedDeviceAppToken = "DeviceAppTokenKey";
    private const string playerPrefsKey_playerName = "DuelsPlayerName";
    /// <summary>
    /// Every endpoint URL is this value plus a path starting with "/", so it must not end with a
    /// slash.
    /// </summary>
    [SerializeField]
    private string baseUrl = "https://api.amazonpinata.com/v1";

    [Header("Hierarchy + Common")]
    [SerializeField]
    private GameObject busyPopup;

    [Header("Connecting")]
    [SerializeField]
    private GameObject welcomeScreen;
    [SerializeField]
    private Text registerPlayerNameLabel;

    [Header("Tournament Browser")]
    [SerializeField]
    private GameObject browseTournamentsScreen;
    [SerializeField]
    private GameObject noTournamentsMessage;
    [SerializeField]
    private Transform tournamentListParent;
    [SerializeField]
    private GameObject tournamentListItemPrefab;

    [Header("Recent Tournaments")]
    [SerializeField]
    private RecentTournamentPopup recentTournamentPopup;

    [Header("Tournament Details")]
    [SerializeField]
    private TournamentDetails tournamentDetails;

    [Header("Leaderboard")]
    [SerializeField]
    private GameObject leaderboardScreen;
    [SerializeField]
    private Text leaderboardEventTitleLabel;
    [SerializeField]
    private Transform leaderboardListParent;
    [SerializeField]
    private GameObject leaderboardListItemPrefab;
    [SerializeField]
    private Transform yourScoreListItemParent;

    [Header("Gameplay")]
    [SerializeField]
    private GameObject placeholderGameScreen;

    [SerializeField]
    private Text placeholderScoreLabel;

    /// <summary>
    /// Identifies one match inside one tournament; instances are persisted through MatchInfoArray
    /// and compared in the recently played list.
    /// </summary>
    [Serializable]
    public class MatchInfo {
        public string tournamentId;
        public string matchId;

        public MatchInfo() {
            // Both ids start null, so IsValid is false until both are filled in.
            this.tournamentId = this.matchId = null;
        }

        public MatchInfo(string _tournamentId, string _matchId) {
            this.tournamentId = _tournamentId;
            this.matchId = _matchId;
        }

        /// <summary>
        /// Both ids must be non-empty; callers use this to skip entries before building
        /// "/matches/..." URLs or touching the saved list.
        /// </summary>
        public bool IsValid() {
            return !String.IsNullOrEmpty(tournamentId) && !String.IsNullOrEmpty(matchId);
        }

        /// <summary>
        /// Equality looks only at matchId: ("t1","m1") == ("t2","m1") is true. Both operands are
        /// dereferenced, so neither may be null.
        /// </summary>
        public static bool operator ==(MatchInfo a, MatchInfo b) {
            return a.matchId == b.matchId;
        }

        public static bool operator !=(MatchInfo a, MatchInfo b) {
            return a.matchId != b.matchId;
        }

        /// <summary>
        /// List.Contains and List.Remove on matchesRecentlyPlayed go through this override, so they
        /// match entries by matchId alone.
        /// </summary>
        public override bool Equals(object obj) {
            return this == (MatchInfo) obj;
        }

        /// <summary>
        /// Every instance hashes to the same value, which keeps the hash consistent with matchId
        /// equality; hash-based collections then rely on Equals for every comparison.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }
    }

    /// <summary>
    /// Wrapper needed because JsonUtility cannot serialize a bare array or list at the top level;
    /// the saved JSON has the form {"matches":[...]}.
    /// </summary>
    [Serializable]
    public class MatchInfoArray {
        public MatchInfo[] matches;
    }


    // Definitions of json objects the server is expecting to send/receive
    [Serializable]
    public class RegisterResponse {
        /// <summary>
        /// Token encrypted for this device; RegisterDevice decrypts it with the stored private key.
        /// </summary>
        public string encryptedPlayerToken;
        public string externalPlayerId;
        public string message;     // error message only, if appropriate
    }

    [Serializable]
    public class AuthPlayerRequest {
        public string advertisingId;    // android ID using Settings.Secure.ANDROID_ID getApplicationContext().getContentResolver(), android.provider.Settings.Secure.ANDROID_ID
        public string encryptedPayload;
        public string playerName;
        public string deviceOSType;     // must contain, ie. "Android" "iOS" "Windows"
        public string appBuildType;      // must contain, ie. "Debug"  "Release"
    }

    [Serializable]
    public class AuthPlayerResponse {
        public string sessionApiKey;        // not needed for game to call backend
        public string sessionId;                // must include in the header of every subsequent request
        public long sessionExpirationDate;       // not needed for game to call backend
        public string message;     // error message only, if appropriate
    }

    [Serializable]
    public class GetDeveloperTournamentListResponse
    {
        /// <summary>
        /// Left null when the JSON has no "tournaments" field; GetTournaments checks for that case.
        /// </summary>
        public GetTournamentListResponse_Tournament[] tournaments;
    }

    [Serializable]
    public class GetTournamentListResponse_Tournament {
        public bool canEnter;
        public long dateEnd;
        public long dateStart;    // Unix Timestamp, use LongToDate(..)
        public string imageUrl;
        public int matchesPerPlayer;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public GetTournamentListResponse_PrizeBundle[] prizeBundles;
        public string title;
        public string subtitle;
        public string tournamentId;

        /// <summary>
        /// Converts the millisecond timestamp, e.g. dateStart = 86400000 gives 1970-01-02 00:00
        /// UTC.
        /// </summary>
        public DateTime GetStartDate() {
            return LongToDate(dateStart);
        }

        /// <summary>
        /// Update and the browser use this end date to detect a tournament that has already ended.
        /// </summary>
        public DateTime GetEndDate() {
            return LongToDate(dateEnd);
        }
    }

    [Serializable]
    public class GetCommonResponse_PrizeBundle {
        public string description;
        public string imageUrl;
        public string[] prizeIds;
        /// <summary>
        /// rankFrom and rankTo form an inclusive range; ShowRecentTournament matches a bundle when
        /// rankFrom &lt;= rank &lt;= rankTo.
        /// </summary>
        public int rankFrom;
        public int rankTo;
        public string title;
    }

    /// <summary>
    /// Empty subclass so list and detail responses share the fields of
    /// GetCommonResponse_PrizeBundle, which is the type AwardPrize accepts.
    /// </summary>
    [Serializable]
    public class GetTournamentListResponse_PrizeBundle : GetCommonResponse_PrizeBundle
    {
    }

    [Serializable]
    public class GetPrizeDetailsResponse
    {
        public long dateCreated;
        public long dateExpired;
        public string description;
        public string imageUrl;
        public string prizeId;
        public string prizeInfoType;
        public string title;
    }

    [Serializable]
    public class GetTournamentDetails {
        public string sessionId;
        public string apiKey;
        public string tournamentId;
        public string playerAttributes;
    }

    [Serializable]
    public class GetDeveloperTournamentDetailsResponse {
        public bool canEnter;
        public long dateEnd;
        public long dateStart;
        public string description;
        public bool hasAccessKey;
        public string imageUrl;
        public int matchesPerPlayer;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public GetTournamentListResponse_PrizeBundle[] prizeBundles;
        public string scoreType;
        public string subtitle;
        public string title;
        public string tournamentId;
        public string winType;
    }

    [Serializable]
    public class GetPrizeDetails {
        public string sessionId;
        public string apiKey;
        public string prizeId;
    }

    [Serializable]
    public class EnterTournamentRequest {
        public string accessKey;
        /// <summary>
        /// JsonUtility does not serialize Dictionary fields, so ToJson on this class emits only
        /// accessKey.
        /// </summary>
        public Dictionary<string, string> playerAttributes;
    }

    [Serializable]
    public class EnterTournamentResponse {
        public int attemptsRemaining;
        public string matchId;
        public string metadata;
        public string tournamentId;
    }


    [Serializable]
    public class GetMatchListResponse {
        public GetMatchListResponse_Match[] matches;
        public GetMatchListResponse_PlayerGeneratedMatch[] playerMatches;
    }

    [Serializable]
    public class GetMatchListResponse_Match {
        public int attemptsRemaining;
        public bool canEnter;
        public long dateEnd; // Unix Timestamp, use LongToDate(..);
        public long dateStart;
        public string imageUrl;
        public string matchId;
        public int matchesPerPlayer;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public GetMatchListResponse_PrizeBundle[] prizeBundles;
        public string subtitle;
        public string title;
        public string tournamentId;
    }

    [Serializable]
    public class GetMatchListResponse_PlayerGeneratedMatch {
        public int attemptsRemaining;
        public string creatorPlayername;
        public long dateEnd; // Unix Timestamp, use LongToDate(..);
        public long dateStart;
        public string imageUrl;
        public string matchId;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public string subtitle;
        public string title;
        public string tournamentId;
    }

    [Serializable]
    public class GetMatchListResponse_PrizeBundle
    {
        public string description;
        public string imageUrl;
        public string[] prizeIds;
        public int rankFrom;
        public int rankTo;
        public string title;
    }

    /// <summary>
    /// Filter values for match queries; they become text only where an enum is concatenated into a
    /// URL.
    /// </summary>
    public enum MatchFilterBys {
        ClaimedPrizes,
        UnclaimedPrizes,
        FulfilledPrizes,
        PrizesWon,
        NoPrizesWon,
        Live,
        All
    }

    public enum MatchTypes {
        Developer,
        PlayerGenerated,
        All
    }

    /// <summary>
    /// Concatenated into the tournaments query string by name, so the member names are the exact
    /// text sent, e.g. period=all.
    /// </summary>
    public enum Periods {
        all,
        day,
        week,
        month
    }

    /// <summary>
    /// JsonUtility reads enum fields as their integer values, so member order fixes the mapping 0,
    /// 1, 2.
    /// </summary>
    public enum PrizeStatuses {
        Unclaimed,
        Climed,
        Fulfilled
    }

    [Serializable]
    public class GetMatchDetailsResponse {
        public int attemptsRemaining;
        public GetMatchDetailsResponse_AwardedPrize[] awardedPrizes;
        public bool canEnter;
        public int lastScore;
        public long lastScoreDate;
        public string matchId;
        public int score;
        public long scoreDate;
        public GetMatchDetailsResponse_TournamentDetails tournamentDetails;
    }

    [Serializable]
    public class GetMatchDetailsResponse_AwardedPrize {
        public string awardedPrizeId;
        public PrizeStatuses status;// Unclaimed / Claimed / Fulfilled
        public string prizeTitle;
    }

    [Serializable]
    public class GetMatchDetailsResponse_PrizeBundle : GetCommonResponse_PrizeBundle
    {
    }

    [Serializable]
    public class GetMatchDetailsResponse_TournamentDetails {
        public string accessKey;
        public string creatorPlayerName;
        public string creatorExternalPlayerId;
        public long dateEnd; // Unix Timestamp, use LongToDate(..);
        public long dateStart;
        public string description;
        public string imageUrl;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public GetMatchDetailsResponse_PrizeBundle[] prizeBundles;
        public string title;
        public string subtitle;
        public string tournamentId;

        public DateTime GetStartDate() {
            return LongToDate(dateStart);
        }

        public DateTime GetEndDate() {
            return LongToDate(dateEnd);
        }
    }

    [Serializable]
    public class EnterMatch {
    }

    [Serializable]
    public class EnterMatchRequest {
        public Dictionary<string, string> playerAttributes;
    }

    [Serializable]
    public class EnterMatchResponse {
        public int attemptsRemaining;
        public string matchId;
        public string metadata;
        public string tournamentId;
    }

    [Serializable]
    public class SubmitScoreRequest {
        public int score;
    }

    [Serializable]
    public class AddAttempts {
        public string matchId;
        public AddAttemptsRequest addAttemptsRequest;
    }

    [Serializable]
    public class AddAttemptsRequest {
        public int addAttempts;
    }

    [Serializable]
    public class AddAttemptsResponse {
        public int addAttemptsRemaining;
    }

    /// <summary>
    /// Leaderboard callers throw when currentPlayer is missing, so a usable response must always
    /// include it.
    /// </summary>
    [Serializable]
    public class GetMatchLeaderboardResponse {
        public GetMatchLeaderboardResponse_LeaderboardItem currentPlayer;
        public GetMatchLeaderboardResponse_LeaderboardItem[] leaderboard;
        public GetMatchLeaderboardResponse_LeaderboardItem[] neighbors;
        public string next;
    }

    [Serializable]
    public class GetMatchLeaderboardResponse_LeaderboardItem {
        public string externalPlayerId;
        /// <summary>
        /// PopulateLeaderboardItem uses this flag to highlight the player's own row in the main
        /// list.
        /// </summary>
        public bool isCurrentPlayer;
        public string playerName;
        public int rank;
        public int score;
    }

    [Serializable]
    public class ClaimPrizes {
        public ClaimPrizeListRequest claimPrizeListRequest;
    }

    [Serializable]
    public class ClaimPrizeListRequest {
        public string[] awardedPrizeIds;
    }

    [Serializable]
    public class ClaimPrizeListResponse {
        public string externalPlayerId;
        public string[] failedAwardedPrizeIds;
        public ClaimPrizeListResponse_ClaimedPrize[] prizes;
    }

    [Serializable]
    public class ClaimPrizeListResponse_ClaimedPrize {
        public string matchId;
        public string encryptedPrizeInfo;
        public string prizeInfotype;
        public string status;
    }

    [Serializable]
    public class FulfillPrizes {
        public FulfillPrizeListRequest fulfillPrizeListRequest;
    }

    [Serializable]
    public class FulfillPrizeListRequest {
        public string[] awardedPrizeIds;
    }

    [Serializable]
    public class FulfillPrizeListResponse {
        public string externalPlayerId;
        public string[] failedAwardedPrizeIds;
        public FulfillPrizeListResponse_FulfilledPrize[] prizes;
    }

    [Serializable]
    public class FulfillPrizeListResponse_FulfilledPrize {
        public string matchId;
        public string encryptedPrizeInfo;
        public string prizeInfoType;
        public string status;
    }

    [Serializable]
    public class UpdatePlayer {
        public UpdatePlayerRequest updatePlayerRequest;
    }

    [Serializable]
    public class UpdatePlayerRequest {
        public string devicePushNotificationToken;
        public string playerName;
    }

    [Serializable]
    public class AddPlayerTournament {
        public AddPlayerTournamentRequest addPlayerTournamentRequest;
    }

    [Serializable]
    public class AddPlayerTournamentRequest {
        public long dateEnd;
        public long dateStart;
        public string descriptiosn;
        public bool generateAccessKey;
        public string metadata;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public string subtitle;
        public string title;
    }

    [Serializable]
    public class AddPlayerTournamentResponse {
        public string accessKey;
        public string matchId;
        public string scoreType;
        public string tournamentId;
    }

    [Serializable]
    public class GetPlayerTournaments {
        public TournamentFilterBys filterBy;
        public int limit;
        public Periods period;
    }

    [Serializable]
    public class GetPlayerTournamentListResponse {
        public GetTournamentListResponse_Tournament[] tournaments;
    }

    [Serializable]
    public class GetPlayerTournamentDetails {
        public string tournamentId;
    }

    [Serializable]
    public class GetPlayerTournamentDetailsResponse {
        public string accessKey;
        public string creatorPlayerName;
        public string creatorEcternalPlayerId;
        public long dateEnd;
        public long dateStart;
        public string description;
        public bool hasAccessKey;
        public int playerAttemptsPerMatch;
        public int playersPerMatch;
        public string scoreType;
        public string subtitle;
        public string title;
        public string tournamentId;
        public string winType;
    }

    [Serializable]
    public class UpdatePlayerTournament {
        public string tournamentId;
        public UpdatePlayerTournamentRequest updatePlayerTournamentRequest;
    }

    [Serializable]
    public class UpdatePlayerTournamentRequest {
        public string description;
        public bool generateAccessKey;
        public string metadata;
        public string subtitle;
        public string title;
    }

    [Serializable]
    public class UpdatePlayerTournamentResponse {
        public string accessKey;
        public string tournamentId;
    }

    [Serializable]
    public class EnterPlayerTournament {
        public string tournamentId;
        public EnterPlayerTournamentRequest enterPlayerTournamentRequest;
    }

    [Serializable]
    public class EnterPlayerTournamentRequest {
        public string accessKey;
    }

    [Serializable]
    public class EnterPlayerTournamentResponse {
        public int attemptsRemaining;
        public string matchId;
        public string metadata;
        public string tournamentId;
    }

    [Serializable]
    public class AddPrizeListRequest {
        public AddPrizeListRequest_Prize[] prizes;
    }

    [Serializable]
    public class AddPrizeListRequest_Prize {
        public string description;
        public string imageUrl;
        public string title;
        public string prizeInfo;
    }

    [Serializable]
    public class AddPrizeListResponse {
        public AddPrizeListResponse_Prize[] addedPrizes;
        public AddPrizeListResponse_Prize[] failedPrizes;
    }

    [Serializable]
    public class AddPrizeListResponse_Prize {
        public string description;
        public string imageUrl;
        public string prizeId;
        public string title;
        public string prizeInfo;
        public string prizeInfoType;
    }

    [Serializable]
    public class AddRequirementListRequest {
        public RequirementListType[] requirements;
    }

    [Serializable]
    public class RequirementListType {
        public string name;
        public string description;
        public string type;
        public string key;
    }

    [Serializable]
    public class RequirementListType_GPS : RequirementListType {
        public RequirementList_PermittedArea[] permittedAreas;
    }

    [Serializable]
    public class RequirementListType_Range : RequirementListType {
        public string high;
        public string low;
    }

    [Serializable]
    public class RequirementListType_Regex : RequirementListType {
        public string value;
    }

    [Serializable]
    public class RequirementListType_Value : RequirementListType {
        public string value;
    }

    [Serializable]
    public class RequirementListType_PermittedArea : RequirementListType {
    }

    public class AddRequirementListResponse {
        public RequirementListResponse_Requirement[] addedRequirements;
        public RequirementListResponse_Requirement[] failedRequirements;
    }

    [Serializable]
    public class AddTournamentRequest {
        public long dateStart;
        public long dateEnd;
        public string description;
        public string[][] entryRequirements;
        public string[][] visibilityRequirements;
        public bool generateAccessKey;
        public string imageUrl;
        public short matchesMax;
        public short matchesPerPlayer;
        public string metadata;
        public short playerAttemptsPerMatch;
        public int playersPerMatch;
        public AddTournament_PrizeBundle[] prizeBundles;
        public string scoreType;
        public string subtitle;
        public string title;
        public string winType;
    }

    [Serializable]
    public class AddTournamentResponse {
        public string accessKey;
        public long dateStart;
        public long dateEnd;
        public string description;
        public string[][] entryRequirements;
        public string[][] visibilityRequirements;
        public string imageUrl;
        public short matchesMax;
        public short matchesPerPlayer;
        public string metadata;
        public short playerAttemptsPerMatch;
        public int playerPerMatch;
        public AddTournament_PrizeBundle[] prizeBundles;
        public string scoreType;
        public string subtitle;
        public string title;
        public string winType;
    }

    [Serializable]
    public class AddTournament_PrizeBundle {
        public string description;
        public string imageUrl;
        public string[] prizeIds;
        public short rankFrom;
        public short rankTo;
        public string title;
    }

    [Serializable]
    public class AddTournamentSeriesRequest {
        public long cadence;
        public long duration;
        public long endTime;
        public long startTime;
    }

    [Serializable]
    public class AddTournamentSeriesResponse {
        public string seriesId;
        public string[] tournamentIds;
    }

    [Serializable]
    public class GetPrizeListResponse {
        public GetPrizeListResponses_Prize[] prizes;
    }

    [Serializable]
    public class GetPrizeListResponses_Prize {
        public string description;
        public string imageUrl;
        public string prizeId;
        public string title;
        public string prizeInfoType;
    }

    [Serializable]
    public class GetRequirementListResponse {
        public RequirementListType[] requirements;
    }

    [Serializable]
    public class RegisterPlayerRequest {
        public string advertisingId;    // device ID
        public string encryptedPayload;
        public string vendorPlayerId;
    }

    [Serializable]
    public class RegisterPlayerResponse {
        public string encryptedPlayerToken;
        public string externalPlayerId;
    }

    [Serializable]
    public class RequirementListResponse_Requirement {
        public string name;
        public string description;
        public string type;
        public string key;
        public string value;
        public double high;
        public double low;
        public RequirementListType_PermittedArea[] permittedAreas;
        public string requirementId;
    }

    [Serializable]
    public class RequirementList_PermittedArea {
        public RequirementList_GPSCoordinates gpsCoordinates;
        public double radius;
        public string radiusUnits;
    }

    [Serializable]
    public class RequirementList_GPSCoordinates {
        public double latitude;
        public double longitude;
    }

    /// <summary>
    /// RegOrAuth makes ResetUI start registration or authentication; SubmitScore makes the next
    /// OnEnable submit highestScore.
    /// </summary>
    public enum StartStates {
        RegOrAuth,
        SubmitScore
    }

    /// <summary>
    /// Concatenated into the tournaments URL by name, e.g. filterBy=live.
    /// </summary>
    public enum TournamentFilterBys {
        live,           // only shows tournaments that are live (dates to current time)
        upcoming,
    }

    /// <summary>
    /// Static so it survives the panel being disabled while the game runs; Awake resets it, so a
    /// newly created instance always starts at RegOrAuth.
    /// </summary>
    public static StartStates startState = StartStates.RegOrAuth;

    #region PublicKeyEncryption
    /// <summary>
    /// Routes messages to the Unity console only when debugLogging is on.
    /// </summary>
    static void DebugLog(object message) {
        if (debugLogging) {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Generates a 1024-bit key pair and stores both halves together, so the public and private
    /// values in PlayerPrefs always come from the same call.
    /// </summary>
    private static void GeneratePublicAndPrivateKey() {
        DUELSEncryption.KeyPair keyPair = DUELSEncryption.KeyPair.Generate(1024);
        PlayerPrefs.SetString(playerPrefsKey_publicKey, keyPair.Public);
        PlayerPrefs.SetString(playerPrefsKey_privateKey, keyPair.Private);

        DebugLog("Generated + stored public key: " + keyPair.Public + "\nGenerated + stored private key.");
    }

    /// <summary>
    /// Generates the pair lazily on first read, so the first RegisterDevice call is where the keys
    /// are created.
    /// </summary>
    private static string publicKey {
        get {
            if( !PlayerPrefs.HasKey(playerPrefsKey_publicKey)) {
                GeneratePublicAndPrivateKey();
            }
            string value = PlayerPrefs.GetString(playerPrefsKey_publicKey);
            DebugLog("Public key is: " + value);
            return value;
        }
    }

    /// <summary>
    /// If only the private key is missing, both keys are regenerated, which replaces the stored
    /// public key as well.
    /// </summary>
    private static string privateKey {
        get {
            if( !PlayerPrefs.HasKey(playerPrefsKey_privateKey)) {
                GeneratePublicAndPrivateKey();
            }
            string value = PlayerPrefs.GetString(playerPrefsKey_privateKey);
            DebugLog("Private key loaded.");
            return value;
        }
    }

    /// <summary>
    /// Holds the token that RegisterDevice re-encrypted under the game key; PlayerPrefs returns an
    /// empty string before registration, and AuthenticateDevice sends this as encryptedPayload.
    /// </summary>
    private static string encryptedDeviceAppToken {
        get {
            return PlayerPrefs.GetString(playerPrefsKey_encryptedDeviceAppToken);
        }
        set {
            PlayerPrefs.SetString(playerPrefsKey_encryptedDeviceAppToken, value);
        }
    }

    /// <summary>
    /// Stored as an int: 0 reads false and any other value reads true; it is set true only after a
    /// successful registration.
    /// </summary>
    private static bool welcomeAccepted {
        get {
            return PlayerPrefs.GetInt(playerPrefsWelcomeAccepted, 0) == 0 ? false : true;
        }
        set {
            PlayerPrefs.SetInt(playerPrefsWelcomeAccepted, value ? 1 : 0);
        }
    }
    #endregion

    /// <summary>
    /// The Inspector value replaces this default; RegisterDevice encrypts outgoing payloads with
    /// it.
    /// </summary>
    [SerializeField]
    private string gamePublicKey = "<Your Public key from Tech Dashboard Here>";
    /// <summary>
    /// Sent as the x-api-key header on every request built in this class.
    /// </summary>
    [SerializeField]
    private string gameApiKey = "<Your API Key from Tech Dashboard Here>";

    [Header("Admin - Hierarchy")]
    [SerializeField]
    private GameObject adminHierarchy;

    [SerializeField]
    private Text adminConsoleText;

    /// <summary>
    /// Upper bound on the lines AddToLog keeps on screen.
    /// </summary>
    [SerializeField]
    private int adminConsoleTextLines = 32;

    [Header("Admin - Add Prizes")]
    [SerializeField]
    private AddPrizeListRequest prizesToAdd;

    [Header("Admin - Add Tournament")]
    public AddTournamentRequest[] tournamentsToAdd;

    [Header("Admin - Close Tournament")]
    [SerializeField]
    private string tournamentIdToClose = string.Empty;

    /// <summary>
    /// Resets the statics so a new instance never inherits a pending score or state, and reads the
    /// device id once for use as advertisingId.
    /// </summary>
    void Awake() {
        highestScore = 0;
        startState = StartStates.RegOrAuth;
        if(String.IsNullOrEmpty(deviceUniqueId)) {
            deviceUniqueId = SystemInfo.deviceUniqueIdentifier;
        }
    }

    /// <summary>
    /// The load must come before ResetUI: in RegOrAuth, ResetUI leads through authentication to
    /// CheckForRecentTournaments, which reads the list. In SubmitScore, ResetUI only hides screens,
    /// and the switch below submits instead.
    /// </summary>
    void OnEnable() {
        LoadMatchesRecentlyPlayed();            

        ResetUI();

        switch(startState) {
            case StartStates.RegOrAuth:
                break;
            case StartStates.SubmitScore:
                SubmitGameScore();
                startState = StartStates.RegOrAuth;         // Don't allow resubmission of scores
                break;
        }
    }

    /// <summary>
    /// Filled once in Awake from SystemInfo and sent as advertisingId in both register and auth.
    /// </summary>
    string deviceUniqueId;

    /// <summary>
    /// Null until AuthenticateDevice succeeds; it is set to whatever the auth response holds, even
    /// on failure.
    /// </summary>
    string currentSessionId;
    /// <summary>
    /// Set when the player picks a tournament; PopulateLeaderboard reads its title, so a tournament
    /// must be selected before a leaderboard is shown.
    /// </summary>
    public static DuelsManager.GetTournamentListResponse_Tournament lastTournamentEntered { get; private set; }

    /// <summary>
    /// One cache for URL downloads and Resources sprites, keyed by URL or by name respectively;
    /// entries are never evicted.
    /// </summary>
    private Dictionary<string, Texture> cachedImages = new Dictionary<string, Texture>();

    /// <summary>
    /// Latest tournament list, or null when the server returned none, which stops Update from
    /// polling.
    /// </summary>
    private GetTournamentListResponse_Tournament[] tournaments;
    /// <summary>
    /// tournamentId is set on selection. matchId comes from the recent list or from entering the
    /// tournament, and SubmitGameScore uses it.
    /// </summary>
    private MatchInfo currentMatch = new MatchInfo(null, null);

    /// <summary>
    /// Matches with a submitted score whose results have not yet been shown; this list is mirrored
    /// to PlayerPrefs on every change.
    /// </summary>
    private List<MatchInfo> matchesRecentlyPlayed = new List<MatchInfo>();

    /// <summary>
    /// Static so game code can record a score through the static GameHasFinished without a
    /// reference to this component.
    /// </summary>
    private static int highestScore;

    /// <summary>
    /// Number of DuelsRequest coroutines in flight; the busy popup stays visible while this is
    /// above zero.
    /// </summary>
    private int activeWebRequests;

    /// <summary>
    /// About once a second, while the browser or details screen is visible and no result popup is
    /// open, this looks for any listed tournament whose end date has passed. The first one found
    /// refreshes the list and checks recent matches for a result to show.
    /// </summary>
    void Update() {
        if( tournaments != null ) {
            // Check if a tournament we've opened has ended
            if(Time.time > tournamentEndCheckTime) {
                if( browseTournamentsScreen.activeInHierarchy || tournamentDetails.gameObject.activeInHierarchy ) {    // If we are on the screen displaying tournaments, check if one has finished.
                    if(!recentTournamentPopup.gameObject.activeInHierarchy) {
                        for (int i = 0; i < tournaments.Length; i++) {
                            // End time minus now, so the value turns negative once the tournament
                            // has ended; e.g. ended 10 s ago gives -10 and triggers the refresh.
                            TimeSpan timeSinceEnded = tournaments[i].GetEndDate().Subtract(DateTime.UtcNow);
                            if( timeSinceEnded.TotalSeconds < 0 ) {
                                // Passing false only hides the screens and zeroes the timer; it
                                // does not restart authentication. GetTournaments then shows the
                                // browser again.
                                ResetUI(false);
                                GetTournaments(TournamentFilterBys.live, Periods.all);          // Refresh the list to get the latest tournament data.
                                CheckForRecentTournaments();        // Check if the player is in any tournaments that ended recently, therefore they won, and they never saw the leaderboard at the time, so show it through popup.
                                break;
                            }
                        }
                        // Also runs after a refresh, so the next check comes one second later
                        // rather than on the next frame.
                        tournamentEndCheckTime = Time.time + 1f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A Time.time value; 0, as set by ResetUI, makes the next Update check at once.
    /// </summary>
    float tournamentEndCheckTime;

    /// <summary>
    /// Hides every screen and zeroes the request counter, so requests still in flight finish
    /// against a zero count that DuelsRequest clamps. With the flag set and state RegOrAuth, it
    /// removes the admin hierarchy and starts registration or authentication.
    /// </summary>
    void ResetUI(bool _performStartState = true) {
        busyPopup.SetActive(false);
        activeWebRequests = 0;

        welcomeScreen.SetActive(false);
        browseTournamentsScreen.SetActive(false);
        recentTournamentPopup.gameObject.SetActive(false);
        tournamentDetails.gameObject.SetActive(false);
        leaderboardScreen.gameObject.SetActive(false);
        placeholderGameScreen.SetActive(false);

        tournamentEndCheckTime = 0;

        if (_performStartState) {
            switch (startState) {
                case StartStates.RegOrAuth:
                    if (adminHierarchy != null) {
                        GameObject.Destroy(adminHierarchy);
                        adminHierarchy = null;
                    }
                    RegisterOrActivate();
                    break;
                case StartStates.SubmitScore:
                    break;
            }
        }
    }

    /// <summary>
    /// Milliseconds since 1970 UTC, truncated; e.g. 1970-01-01 00:00:01.5 UTC gives 1500.
    /// DateTime.Subtract ignores DateTimeKind, so pass a UTC value.
    /// </summary>
    public static long DateToLong(DateTime _dateTime) {
        return (long)_dateTime.Subtract(first1970).TotalMilliseconds;
    }

    /// <summary>
    /// Result has Kind Utc because first1970 does; e.g. 1500 gives 00:00:01.5 on 1970-01-01.
    /// </summary>
    public static DateTime LongToDate(long _long) {
        return first1970.Add(TimeSpan.FromMilliseconds(_long));
    }

    /// <summary>
    /// Formats days then zero-padded h:m:s, e.g. 1 day 2 h 3 min 4 s left gives "1d / 02:03:04";
    /// after the end date the parts go negative, e.g. "0d / 00:00:-05".
    /// </summary>
    public static string FormatTimeLeft(DateTime _endDate) {
        TimeSpan timeLeft = _endDate.Subtract(DateTime.UtcNow);
        return String.Format("{0}d / {1:00}:{2:00}:{3:00}", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
    }

    /// <summary>
    /// Sets interactable and mirrors it into the Animator's "Inactive" bool; a button without an
    /// Animator only gets interactable changed.
    /// </summary>
    public static void SetAnimatedButtonState(Button _button, bool _interactable) {
        _button.interactable = _interactable;
        Animator animator = _button.GetComponent<Animator>();
        if(animator!=null) {
            animator.SetBool("Inactive", !_interactable);       // "Inactive" must be a param in the button's animator controller.
        }
    }

    enum WebRequestTypes {
        GET,
        POST,
        PUT
    }

    #region Request Wrappers
    // Sends a GET request through WWW with the required headers
    private IEnumerator GetRequestWWW(string _url, string _apiKey, Action<string> _successCallback, Action<string> _failureCallback) {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("session-id", currentSessionId);
        headers.Add("content-type", "application/json");
        headers.Add("x-api-key", _apiKey);

        // A null postData makes WWW issue a GET carrying the given headers.
        WWW www = new WWW(_url, null, headers);

        string debugStr = "Sending web request, url = '" + www.url + "'";
        debugStr = debugStr + "\nHeader 'session-id' = '" + headers["session-id"] + "'";
        debugStr = debugStr + "\nHeader 'x-api-key' = '" + headers["x-api-key"] + "'";
        debugStr = debugStr + "\nHeader 'content-type' = '" + headers["content-type"] + "'";
        DebugLog(debugStr);

        yield return www;

        if (!String.IsNullOrEmpty(www.error)) {
            DebugLog("Failed Request\n" + www.error + "\n" + www.text);
            if (_failureCallback != null) {
                _failureCallback(www.error);
            }
        } else {
            _successCallback(www.text);
        }
    }

    // Calls a webrequest and waits for a response, called from DuelsGetRequest, DuelsPostRequest and DuelsPutRequest
    private IEnumerator DuelsRequest(WebRequestTypes _requestType, string _url, string _parameters, string _apiKey, bool _includeSessionId, Action <long, string> _successCallback, Action <long, string> _failureCallback ) {

        // The increment happens before the request is built so the busy popup shows at once; the
        // matching decrement runs after the send completes.
        activeWebRequests++;
        if( !busyPopup.activeSelf) {
            busyPopup.SetActive( true );
        }

        #region Creating Web Request
        UnityWebRequest webRequest = null;
        try {
            switch (_requestType) {
                case WebRequestTypes.GET:
                    webRequest = UnityWebRequest.Get(_url);
                    break;
                case WebRequestTypes.POST:
                    // Post with an empty form creates the request, and the raw JSON upload handler
                    // set below replaces its body; the content-type header is then overwritten
                    // with application/json.
                    webRequest = UnityWebRequest.Post(_url, new Dictionary<string, string>());
                    break;
                case WebRequestTypes.PUT:
                    webRequest = UnityWebRequest.Put(_url, _parameters);
                    break;
                default:
                    throw new UnityException("Unhandled Web Request type: " + _requestType);
            }

            // Sends a Content-Length header instead of chunked transfer encoding.
            webRequest.chunkedTransfer = false;

            // GET passes null here and so sends no body; POST and PUT get the parameters as raw
            // UTF-8 bytes.
            if (_parameters != null) {
                var uploadHandlerFormat = new UploadHandlerRaw(Encoding.UTF8.GetBytes(_parameters));
                webRequest.uploadHandler = uploadHandlerFormat;
            }

            // Register and auth pass false because no session exists yet.
            if (_includeSessionId) {
                webRequest.SetRequestHeader("session-id", currentSessionId);
            }

            webRequest.SetRequestHeader("x-api-key", _apiKey);
            webRequest.SetRequestHeader("content-type", "application/json");
        } catch ( Exception e) {
            Debug.LogException(e);
            if (_failureCallback != null) {
                _failureCallback(webRequest.responseCode, e.Message);
            }
        }
        #endregion

        if ( webRequest == null ) {
            throw new UnityException("Could not send request '" + _url + "' / '" + _parameters + "'");
        }

        string debugStr = "Sending web request, url = '" + webRequest.url + "'\nmethod = '" + webRequest.method + "'";
        debugStr = debugStr + "\nHeader 'session-id' = '" + webRequest.GetRequestHeader("session-id") + "'";
        debugStr = debugStr + "\nHeader 'x-api-key' = '" + webRequest.GetRequestHeader("x-api-key") + "'";
        debugStr = debugStr + "\nHeader 'content-type' = '" + webRequest.GetRequestHeader("content-type") + "'";
        DebugLog(debugStr);

        yield return webRequest.SendWebRequest();
        DebugLog("webRequest complete, response code = " + webRequest.responseCode);

        // Clamped at zero because ResetUI may have zeroed the counter mid-flight; e.g. two
        // requests in flight, then a reset, and each completion would otherwise drive the count
        // negative.
        activeWebRequests--;
        if( activeWebRequests <= 0) {
            activeWebRequests = 0;
            busyPopup.SetActive( false );
        }

        try {
            // A network error closes the panel through ShowError and calls neither callback. Codes
            // of 400 or above go to the failure callback only when one is given; otherwise the
            // success callback receives them. Most callers pass null, so their success callbacks
            // see error bodies too.
            if (webRequest.isNetworkError) {
                Debug.LogError(webRequest.error);
                ShowError("NETWORK ERROR", "Unable to reach network");
            } else {
                string resultingText = System.Text.Encoding.UTF8.GetString(webRequest.downloadHandler.data);
                if (webRequest.responseCode >= 400 && _failureCallback != null) {
                    _failureCallback(webRequest.responseCode, resultingText);
                } else {
                    _successCallback(webRequest.responseCode, resultingText);
                }
            }
        } finally {
            // Disposal runs even when a callback throws; the exception then propagates out of the
            // coroutine.
            webRequest.Dispose();
        }
        webRequest = null;
    }

    // Calls a webrequest of type GET with the required headers, calls DuelsRequest()
    private void DuelsGetRequest(string _url, string _apiKey, Action <long, string> _successCallback, Action <long, string> _failureCallback) {
        StartCoroutine(DuelsRequest(WebRequestTypes.GET, _url, null, _apiKey, true, _successCallback, _failureCallback));
    }

    // Calls a webrequest of type POST with the required headers+payload, calls DuelsRequest()
    private void DuelsPostRequest(string _url, string _parameters, string _apiKey, bool _includeSessionId, Action <long, string> _successCallback, Action <long, string> _failureCallback) {
        StartCoroutine(DuelsRequest(WebRequestTypes.POST, _url, _parameters, _apiKey, _includeSessionId, _successCallback, _failureCallback));
    }

    // Calls a webrequest of type PUT with the required headers+payload, calls DuelsRequest()
    private void DuelsPutRequest(string _url, string _parameters, string _apiKey, Action <long, string> _successCallback, Action <long, string> _failureCallback) {
        StartCoroutine(DuelsRequest(WebRequestTypes.PUT, _url, _parameters, _apiKey, true, _successCallback, _failureCallback));
    }
    #endregion

    // Triggered on welcome screen button click
    public void RegisterOrActivate() {
        // The flag is only set true after registration succeeds, so a failed or abandoned
        // registration shows the welcome screen again next time.
        if( !welcomeAccepted ) {
            DebugLog("First time, showing welcome screen.");
            welcomeScreen.SetActive(true);
        } else {
            DebugLog("Already registered, authenticating...");
            AuthenticateDevice();
        }
    }

    // Triggered by welcome screen button click
    public void WelcomeScreenAccepted() {
        // The name is saved before registering; it is sent later in AuthenticateDevice, not in the
        // register request.
        PlayerPrefs.SetString(playerPrefsKey_playerName, registerPlayerNameLabel.text);
        RegisterDevice();
    }

    // device registration is a new feature and has to be called once (and only once)
    // when the player first runs the game, or deletes the game or has switched devices.
    private void RegisterDevice() {
        // Reading publicKey here creates the key pair on the first run; the device's public key
        // travels encrypted under the game key.
        string encryptedPublicKey = DUELSEncryption.Crypto.Encrypt(gamePublicKey, publicKey);
        DebugLog("Player not yet registered with this device, registering now using encrypted public key: " + encryptedPublicKey);

        string url = baseUrl + "/players/register";

        RegisterResponse response = null;
        // JSON assembled by concatenation with just advertisingId and encryptedPayload.
        string parameters = "{\"advertisingId\":\"" + deviceUniqueId + "\",\"encryptedPayload\":\"" + encryptedPublicKey + "\"}";

        DebugLog("PERFORMING REGISTER POST...");
        DuelsPostRequest(url, parameters, gameApiKey, false, ((responseCode, text) => {
            DebugLog("...Register received json response: " + text);
            // Parsed before the code is checked, so an error body still yields a response whose
            // message is read below.
            response = JsonUtility.FromJson<RegisterResponse>(text);

            // invalid registry, success is false
            if (responseCode >= 400 || String.IsNullOrEmpty(response.encryptedPlayerToken)) {
                ShowError("NETWORK ERROR", response.message);
                welcomeAccepted = false;       // Needed to pass tests: 0411_regChanged, 0414_regFailure_responseCode
            } else {
                DebugLog("Decrypt encrypted player token '" + response.encryptedPlayerToken + "' with private key.");
                // The token is decrypted with the device private key and at once re-encrypted
                // under the game key; only the re-encrypted form is stored.
                string deviceAppToken = DUELSEncryption.Crypto.Decrypt(privateKey, response.encryptedPlayerToken);

                DebugLog("deviceAppToken decrypted, Encrypting this token with gamePublicKey");
                string encryptedPayload = DUELSEncryption.Crypto.Encrypt(gamePublicKey, deviceAppToken);
                DebugLog("Saving encrypted encryptedDeviceAppToken for future use: " + encryptedPayload);
                encryptedDeviceAppToken = encryptedPayload;

                // Set before AuthenticateDevice so the next run goes straight to authentication.
                welcomeAccepted = true;
                AuthenticateDevice();     // Now that we're registered, authenticate
            }

        }), null);
    }

    //  authenticate() has to be called every time the game is run.
    private void AuthenticateDevice() {
        // Authentication needs the saved token from a prior registration and runs on every start.
        // Success stores the session id and starts two parallel requests, the tournament list and
        // the recent-match check. A 400 with a missing device id or token clears welcomeAccepted
        // so the next start re-registers.
        welcomeScreen.SetActive(false);

        AuthPlayerRequest authPlayerRequest = new AuthPlayerRequest() {
            advertisingId = deviceUniqueId,    // device ID
            appBuildType = "release",     // must contain, ie. "Debug"  "Release"
            deviceOSType = "Android",           // must contain, ie. "Android" "iOS" "Windows"
            encryptedPayload = encryptedDeviceAppToken,
            playerName = PlayerPrefs.GetString(playerPrefsKey_playerName),
        };

        string url = baseUrl + "/players/auth";
        AuthPlayerResponse response = null;

        // JsonUtility uses the field names as JSON keys, so renaming an AuthPlayerRequest field
        // changes the payload.
        string parameters = JsonUtility.ToJson(authPlayerRequest);

        DuelsPostRequest(url, parameters, gameApiKey, false, ((responseCode, text) => {
            response = JsonUtility.FromJson<AuthPlayerResponse>(text);
            // Assigned before the check, so a failed auth leaves the session id null or empty for
            // later requests.
            currentSessionId = response.sessionId;

            if (String.IsNullOrEmpty(currentSessionId)) {

                DebugLog("Authentication error! responseCode = '" + responseCode + "', returned text = '" + text + "'");
                ShowError("NETWORK ERROR", response.message);
                if ( responseCode == 400 ) {    // If the record is corrupt, reset to the default 'Welcome' screen.
                    if ( String.IsNullOrEmpty(deviceUniqueId) || String.IsNullOrEmpty(encryptedDeviceAppToken) ) {
                        welcomeAccepted = false;
                    }
                }
                return;
            }
            DebugLog("Authentication complete, valid session = '" + currentSessionId + "'.\nFull response text: " + text);
            GetTournaments(TournamentFilterBys.live, Periods.all);
            CheckForRecentTournaments();
        }), null);
    }

    #region Image
    /// <summary>
    /// A cache hit sets the texture at once; a miss downloads it. Two misses for the same URL both
    /// download, and the later one overwrites the cache entry.
    /// </summary>
    public void GetImageFromURL(RawImage _rawImage, string _url) {
        if(cachedImages.ContainsKey(_url)) {
            _rawImage.texture = cachedImages[_url];
        } else {
            StartCoroutine(DownloadAndSetSprite(_rawImage, _url));
        }
    }

    IEnumerator DownloadAndSetSprite( RawImage _rawImage, string _url )
    {
        WWW www = new WWW(_url);

        yield return www;

        // Indexer assignment replaces an entry already added by another download of the same URL
        // instead of throwing.
        cachedImages[_url] = www.texture;

        _rawImage.texture = cachedImages[_url];
    }

    /// <summary>
    /// Loads "DuelsSprites/&lt;name&gt;" from Resources once and caches its texture under the bare
    /// name. On a failed load the RawImage keeps its current texture.
    /// </summary>
    public void GetImageByName(RawImage _rawImage, string _name) {
        if (!cachedImages.ContainsKey(_name)) {
            Sprite sprite = Resources.Load<Sprite>("DuelsSprites/" + _name);
            if( sprite == null ) {
                Debug.LogError("Could not load sprite named '" + _name + "' from Resources");
                return;
            }
            cachedImages.Add(_name, sprite.texture);
        }
        _rawImage.texture = cachedImages[_name];
    }
    #endregion

    /// <summary>
    /// Shows the browser, clears the previous list items, then fills the list from the server
    /// asynchronously.
    /// </summary>
    void GetTournaments(TournamentFilterBys _filter = TournamentFilterBys.live, Periods _period = Periods.all) {

        noTournamentsMessage.SetActive(false);
        browseTournamentsScreen.SetActive(true);
        tournamentListParent.gameObject.SetActive(true);

        //clean up existing Child objects
        for(int i = 0; i < tournamentListParent.childCount; i++ ) {
            GameObject existing = tournamentListParent.GetChild(i).gameObject;
            // Only instantiated items carry "(Clone)" in their name, so the template child is
            // kept. Destroy is deferred to the end of the frame, so childCount and indices stay
            // stable during this loop.
            if(existing.name.Contains("(Clone)")) {     // destroy clones only, don't destroy the template!
                Destroy(existing);
            }
        }

        // Enum names become the query text, e.g. live and all give
        // "/tournaments?filterBy=live&period=all".
        string url = baseUrl + "/tournaments?filterBy=" + _filter + "&period=" + _period;

        DuelsGetRequest(url, gameApiKey, ((responseCode, text) => {
            // 204 or an empty body means no tournaments; setting the array to null also stops
            // Update from polling end dates.
            if (responseCode == 204 || String.IsNullOrEmpty(text)) {
                DebugLog("Could not find any tournaments. Response code = '" + responseCode + "', text response = '" + text + "'");
                tournaments = null;
                noTournamentsMessage.SetActive(true);
                tournamentListParent.gameObject.SetActive(false);
            } else {
                GetDeveloperTournamentListResponse response = JsonUtility.FromJson<GetDeveloperTournamentListResponse>(text);
                tournaments = response.tournaments;
                if (tournaments == null) {
                    Debug.LogError("Valid '/tournaments' response but tournaments array is empty. Response code = '" + responseCode + "', text response = '" + text + "'");
                    noTournamentsMessage.SetActive(true);
                    tournamentListParent.gameObject.SetActive(false);
                } else {
                    DebugLog("Got " + tournaments.Length + " tournaments, populating list.\nText response = " + text);
                    for (int i = 0; i < tournaments.Length; i++) {
                        GameObject listItem = Instantiate(tournamentListItemPrefab, tournamentListParent);
                        // Putting item i at sibling index i keeps the list in server order ahead
                        // of the template. E.g. template at 0: item 0 goes to 0 and pushes the
                        // template to 1, then item 1 goes to 1.
                        listItem.transform.SetSiblingIndex(i);
                        TournamentListItem listItemComp = listItem.GetComponent<TournamentListItem>();
                        listItemComp.Init(this, tournaments[i]);
                    }
                }
            }
        }), null);
    }

    /// <summary>
    /// Sends one match-details GET per valid recent match, all in parallel. The first response to
    /// arrive for an ended tournament opens the result popup; later ones are ignored. Order follows
    /// arrival, not list order.
    /// </summary>
    void CheckForRecentTournaments() {

        // A local captured by every callback below, so it resets on each call and only guards the
        // requests of this call.
        bool recentTournamentBeingShown = false;

        // Cycle through each match id from the list.
        DebugLog("CheckForRecentTournaments(): Checking for finished matches in '" + matchesRecentlyPlayed.Count + "' recent ones");
        for( int i=0; i<matchesRecentlyPlayed.Count; i++ ) {
            // Declared inside the loop, so each callback captures its own match rather than the
            // last one.
            MatchInfo match = matchesRecentlyPlayed[i];

            // Double check the list doesn't have any junk matchIds in it somehow..?
            if(matchesRecentlyPlayed[i].IsValid()) {
                string url = baseUrl + "/matches/" + match.matchId;

                // Get the time left for each tournament
                DuelsGetRequest(url, gameApiKey, ((responseCode, text) => {
                    if(!recentTournamentBeingShown) {

                        if(String.IsNullOrEmpty(text)) {
                            Debug.LogError("Could not get GetMatchDetailsResponse for match '" + match.matchId + "', returned text was null.");
                        } else {
                            GetMatchDetailsResponse response = JsonUtility.FromJson<GetMatchDetailsResponse>(text);
                            // End minus now; negative means the tournament has ended. The response
                            // must contain tournamentDetails.
                            TimeSpan timeSinceEnded = response.tournamentDetails.GetEndDate().Subtract(DateTime.UtcNow);
                            // If the end date is less than the current time, the tournament has ended, so show the result popup screen.
                            if (timeSinceEnded.TotalMilliseconds < 0) {
                                DebugLog("Found recently finished match '" + match.matchId + "' in tournament '" + match.tournamentId + "', time left = '" + timeSinceEnded + "'");
                                recentTournamentBeingShown = true;
                                ShowRecentTournament(response);
                            }
                        }
                    }
                }), null);
            }
        }
    }

    void ShowRecentTournament(GetMatchDetailsResponse _matchDetails) {
        // Hiding first lets the activeSelf check after the loop tell whether any prize bundle
        // matched.
        recentTournamentPopup.gameObject.SetActive( false );

        // Becomes the current match so later popup actions and leaderboard views refer to this
        // finished match.
        currentMatch = new MatchInfo(_matchDetails.tournamentDetails.tournamentId, _matchDetails.matchId);

        DebugLog("ShowRecentTournament: Getting player's leaderboard rank for tournament '" + currentMatch.tournamentId + "', match '" + currentMatch.matchId + "'");

        // One neighbour is requested so the response includes currentPlayer with the player's
        // rank.
        string url = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?currentPlayerNeighbors=1";
        DuelsGetRequest(url, gameApiKey, ((responseCode, text) => {
            if (String.IsNullOrEmpty(text)) {
                throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");
            }

            GetMatchLeaderboardResponse response = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);     // Now we have the response, identify the PlayerPrizes section - a prize has been allocated for this player!
            if (response == null || response.currentPlayer == null) {
                throw new UnityException("Could not get or parse leaderboard\ntext = " + text);
            }

            DebugLog("Got valid leaderboard response, text = " + text);
            GetMatchDetailsResponse_PrizeBundle[] prizeBundles = _matchDetails.tournamentDetails.prizeBundles;
            int currentPlayerRank = response.currentPlayer.rank;
            for( int i=0; i<prizeBundles.Length; i++) {
                GetMatchDetailsResponse_PrizeBundle bundle = prizeBundles[i];
                // Each bundle whose inclusive range holds the rank re-initialises the popup, so
                // with overlapping ranges the last one wins; e.g. bundles 1–1 and 2–3 with rank 2
                // select the second.
                if( bundle.rankFrom <= currentPlayerRank && bundle.rankTo >= currentPlayerRank ) {
                    DebugLog("Player's rank (" + currentPlayerRank + ") matches prize '" + bundle.title + "'");
                    recentTournamentPopup.Init(this, _matchDetails.tournamentDetails, _matchDetails.matchId, response.currentPlayer.rank, bundle);
                    recentTournamentPopup.gameObject.SetActive( true );
                }
            }

            if(!recentTournamentPopup.gameObject.activeSelf) {
                DebugLog("Player's rank (" + currentPlayerRank + ") did not match any prizes.");
                // With no matching bundle the popup still opens, with a null bundle.
                recentTournamentPopup.Init(this, _matchDetails.tournamentDetails, _matchDetails.matchId, response.currentPlayer.rank, null);
                recentTournamentPopup.gameObject.SetActive(true);
            }
        }), null);
    }

    // Triggered by 'Close' back out button in the tournament browser
    public void CloseTournamentsBrowser() {
        CloseDuels();
    }

    // Trigged by the 'tournament list item' button
    public void TournamentSelected( GetTournamentListResponse_Tournament _tournament) {
        // Stores the tournament for later leaderboard titles and clears matchId. The lookup below
        // may refill matchId and start fetching the previous best score.
        lastTournamentEntered = _tournament;
        browseTournamentsScreen.SetActive(false);   // Hide the tournament browser screen
        currentMatch.tournamentId = lastTournamentEntered.tournamentId;
        currentMatch.matchId = null;
        tournamentDetails.Init(this, lastTournamentEntered);

        tournamentDetails.enableLeaderboardButton = CheckTournamentForRecentlyPlayedMatch(currentMatch.tournamentId);

        tournamentDetails.gameObject.SetActive(true);
    }

    /// <summary>
    /// Not a pure query: on a hit it sets currentMatch.matchId and starts fetching that match's
    /// score, and on a miss it resets highestScore to 0. The first entry for the tournament wins.
    /// </summary>
    bool CheckTournamentForRecentlyPlayedMatch(string _tournamentId) {
        for(int i=0; i<matchesRecentlyPlayed.Count; i++) {
            MatchInfo matchInfo = matchesRecentlyPlayed[i];
            if( matchInfo.tournamentId == _tournamentId ) { // A match played by a player is cached against a particular tournament.
                currentMatch.matchId = matchInfo.matchId;
                DebugLog("Found previous match '" + currentMatch.matchId + "' in tournament '" + _tournamentId + "', getting best score from this match");
                CheckMatchForHighestScore(currentMatch.matchId);
                return true;
            }
        }
        highestScore = 0;
        return false;
    }

    /// <summary>
    /// Sets highestScore to the server's score for the match when the response arrives; an empty
    /// body resets it to 0.
    /// </summary>
    void CheckMatchForHighestScore(string _matchId) {
        string url = baseUrl + "/matches/" + _matchId;

        DuelsGetRequest(url, gameApiKey, ((responseCode, text) => {
                    if (String.IsNullOrEmpty(text)) {
                        highestScore = 0;
                        Debug.LogError("Could not get GetMatchDetailsResponse, returned text was empty.");
                        return;
                    }

                    GetMatchDetailsResponse response = JsonUtility.FromJson<GetMatchDetailsResponse>(text);
                    highestScore = response.score;
                    DebugLog("Score from previous play of match '" + currentMatch.matchId + "' = '" + highestScore + "'\nResponse text = " + text);
                    
                }), null);
    }

    // Trigged by the 'play' button on the tournament details screen
    public void PlayTournamentMatch() {
        // A known matchId (from the recent list) re-enters that match with a body-less POST.
        // Otherwise the tournament is entered and a new matchId comes back. Both paths set
        // SubmitScore before starting gameplay, so re-enabling the panel afterwards submits the
        // score.
        if (currentMatch.IsValid()) {
            DebugLog("Already have a valid matchId '" + currentMatch.matchId + "', playing that one.");

            string url = baseUrl + "/matches/" + currentMatch.matchId + "/enter";

            DuelsPostRequest(url, null, gameApiKey, true, ((responseCode, text) => {
                if (String.IsNullOrEmpty(text)) {
                    throw new UnityException("Could not get EnterMatchResponse, returned text was null");
                }
                EnterMatchResponse enterMatchResponse = JsonUtility.FromJson<EnterMatchResponse>(text);
                // A mismatched id is only logged; the score is still submitted against
                // currentMatch.matchId.
                if(enterMatchResponse.matchId != currentMatch.matchId) {
                    Debug.LogError("Something's gone wrong, matchId in response doesn't match.\nResponse text = '" + text + "'");
                }

                tournamentDetails.gameObject.SetActive(false);
                startState = StartStates.SubmitScore;
                StartGameplay(enterMatchResponse.metadata);
            }), null);
        } else {
            // When we make an 'EnterTournamentRequest' to the server, if successful, we get a valid 'matchId', save this
            // and use it to re-enter this match later.
            EnterTournamentRequest enterTournamentRequest = new EnterTournamentRequest() {
                accessKey = "XXXX"
            };

            string url = baseUrl + "/tournaments/" + currentMatch.tournamentId + "/enter";

            EnterTournamentResponse response = null;

            string parameters = JsonUtility.ToJson(enterTournamentRequest);
            DuelsPostRequest(url, parameters, gameApiKey, true, ((responseCode, text) => {

                if (String.IsNullOrEmpty(text)) {
                    throw new UnityException("Could not get EnterTournamentRepsonse, returned text was null");
                }
                response = JsonUtility.FromJson<EnterTournamentResponse>(text);

                // The new matchId lives only in currentMatch; it joins the persisted recent list
                // only after a score submission succeeds.
                currentMatch.matchId = response.matchId;
                tournamentDetails.enableLeaderboardButton = true;

                DebugLog("Entered tournament '" + currentMatch.tournamentId + "', match ID '" + currentMatch.matchId + "', attemptsRemaining = " + response.attemptsRemaining + "\nFull response text = " + text);
                tournamentDetails.gameObject.SetActive(false);
                startState = StartStates.SubmitScore;
                StartGameplay(response.metadata);
            }), null);
        }
    }

    // Triggered by 'Close' back out button in tournament details screen
    public void CloseTournamentDetails() {
        // Replaces the current match with an empty one, so a later play or leaderboard view needs
        // a new selection.
        tournamentDetails.gameObject.SetActive( false );
        browseTournamentsScreen.SetActive(true);
        currentMatch = new MatchInfo();
    }

    // Called by tournament details overlay button
    public void ViewLeaderboard(int _currentPlayerNeighbors, int _limit) {
        // Clears old rows, then sends two parallel requests: a plain top list for the main
        // leaderboard and a neighbour list for the "your score" area. They may complete in either
        // order.
        DebugLog("Viewing leaderboard for tournament ID '" + currentMatch.tournamentId + "', matchId '" + currentMatch.matchId + "'");

        // Destroy any leftover leaderboard items
        while (leaderboardListParent.childCount > 1) {
            // Keeps child 0 and removes the rest from the end. DestroyImmediate is required
            // because the while condition depends on childCount dropping at once, which a deferred
            // Destroy would not do.
            DestroyImmediate(leaderboardListParent.GetChild(leaderboardListParent.childCount - 1).gameObject);
        }
        // Walks backwards because DestroyImmediate removes children immediately and would shift
        // later indices.
        for (int i = yourScoreListItemParent.childCount - 1; i >= 0; i--) {
            GameObject existing = yourScoreListItemParent.GetChild(i).gameObject;
            if (existing.name.Contains("(Clone)")) {     // destroy clones only, don't destroy the template!
                DestroyImmediate(existing);
            }
        }

        // The first request fills the leaderboard list
        string url = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?limit=" + _limit;
        DuelsGetRequest(url, gameApiKey, ((responseCode, text) => {
            if (String.IsNullOrEmpty(text)) {
                throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");
            }

            GetMatchLeaderboardResponse response = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
            if (response == null || response.currentPlayer == null) {
                throw new UnityException("Could not get or parse leaderboard\ntext = " + text);
            }

            // Log the response details.
            string log = "Got leaderboard, with current player '" + response.currentPlayer.playerName + "' rank '" + response.currentPlayer.rank + "'";
            if (response.leaderboard != null) {
                log = log + " and '" + response.leaderboard.Length + "' other items.";
            } else {
                log = log + " but no other items in the 'leaderboard' array.";
            }
            log = log + "\nfull response text: " + text;
            DebugLog(log);

            // Valid response from leaderboard endpoint
            PopulateLeaderboard(response, _currentPlayerNeighbors);
        }), null);

        // The second specifies a currentPlayerNeighbours - so the response will list the player +/- that many positions around the player
        url = baseUrl + "/matches/" + currentMatch.matchId + "/leaderboard?currentPlayerNeighbors=" + _currentPlayerNeighbors + "&limit=" + _limit;
        DuelsGetRequest(url, gameApiKey, ((responseCode, text) => {
            if (String.IsNullOrEmpty(text)) {
                throw new UnityException("Could not get GetMatchLeaderboardResponse, returned text was null");
            }

            GetMatchLeaderboardResponse response = JsonUtility.FromJson<GetMatchLeaderboardResponse>(text);
            if (response == null || response.currentPlayer == null) {
                throw new UnityException("Could not get or parse leaderboard\ntext = " + text);
            }

            string log = "Got leaderboard, with current player '" + response.currentPlayer.playerName + "' rank '" + response.currentPlayer.rank + "'";
            if (response.leaderboard != null) {
                log = log + " and '" + response.leaderboard.Length + "' other items.";
            } else {
                log = log + " but no other items in the 'leaderboard' array.";
            }
            log = log + "\nfull response text: " + text;
            DebugLog(log);

            // Valid response from leaderboard endpoint
            PopulateLeaderboard(response, _currentPlayerNeighbors, true);
        }), null);
    }

    public void ViewLeaderboard() {
        // Defaults to 1 neighbour on each side of the player and at most 25 rows.
        ViewLeaderboard(1, 25);
    }

    /// <summary>
    /// Both leaderboard responses land here: the first fills the main list and the second, with the
    /// flag set, fills the "your score" area. The rank and max-rank values below feed the debug
    /// log.
    /// </summary>
    void PopulateLeaderboard( GetMatchLeaderboardResponse _response, int _playerNeighbours, bool _isYourScore = false ) {
        tournamentDetails.gameObject.SetActive(false);

        if(leaderboardEventTitleLabel != null ) {
            // Reads the static set in TournamentSelected, so a tournament must have been selected.
            leaderboardEventTitleLabel.text = lastTournamentEntered.title;
        }

        leaderboardScreen.SetActive(true);

        if (_response.leaderboard != null) {
            int currentPlayerRank = _response.currentPlayer.rank;
            int rankMax = 0;

            for ( int i=0; i< _response.leaderboard.Length; i++) {
                GetMatchLeaderboardResponse_LeaderboardItem leaderboardItem = _response.leaderboard[i];
                if( leaderboardItem.isCurrentPlayer ) {
                    currentPlayerRank = leaderboardItem.rank;
                }
                if( leaderboardItem.rank > rankMax) {
                    rankMax = leaderboardItem.rank;
                }
            }

            DebugLog("currentPlayerRank = " + currentPlayerRank + ", rankMax = " + rankMax);

            if (currentPlayerRank == 0) {
                _playerNeighbours = Int32.MaxValue;
            } else if (rankMax > _playerNeighbours) {
                if( currentPlayerRank < _playerNeighbours ) {
                    currentPlayerRank = _playerNeighbours;
                } else if( currentPlayerRank > rankMax - _playerNeighbours ) {
                    currentPlayerRank = rankMax - _playerNeighbours;
                }
            }

            // Every returned entry gets a row, in response order.
            for (int i = 0; i < _response.leaderboard.Length; i++) {
                GetMatchLeaderboardResponse_LeaderboardItem entry = _response.leaderboard[i];
                PopulateLeaderboardItem(entry, _isYourScore);
            }
        } else {
            // Without a leaderboard array only the player's own entry is shown.
            PopulateLeaderboardItem(_response.currentPlayer, _isYourScore);
        }
    }

    void PopulateLeaderboardItem( GetMatchLeaderboardResponse_LeaderboardItem _player, bool _isYourScore = false ) {
        // The flag chooses the parent, and every row in the "your score" area is highlighted; in
        // the main list only the row flagged as the current player is.
        GameObject listItem = Instantiate(leaderboardListItemPrefab, (_isYourScore?yourScoreListItemParent:leaderboardListParent) );
        LeaderboardListItem listItemComp = listItem.GetComponent<LeaderboardListItem>();
        listItemComp.Init(this, _player, _isYourScore? true : _player.isCurrentPlayer);
    }

    public void CloseLeaderboardsScreen() {
        leaderboardScreen.SetActive(false);
        // Returns to the details screen, which PopulateLeaderboard hid.
        tournamentDetails.gameObject.SetActive(true);
    }

    // Called from a running game when it has finished, with the score it got.
    public static void GameHasFinished( int _score ) {
        // Keeps the maximum, so several attempts submit the best: with 120 stored, 90 leaves 120
        // and 150 raises it to 150.
        if( _score > highestScore ) {
            highestScore = _score;
        }
    }

    public void PlaceholderGameFinishPressed() {
        // Parses the typed score, records it, then calls OnEnable directly so the normal
        // SubmitScore path (ResetUI, then SubmitGameScore) runs. Non-numeric text throws.
        int scoreForMatch;
        if ( int.TryParse(placeholderScoreLabel.text, out scoreForMatch)) {
            GameHasFinished(scoreForMatch);
            placeholderGameScreen.SetActive(false);
            startState = StartStates.SubmitScore;
            OnEnable();
        } else {
            throw new UnityException("Could not parse '" + placeholderScoreLabel.text + "' into a valid number");
        }
    }

    // Submits the score for this instance of this match for this tournament.
    public void SubmitGameScore() {
        // PUTs the best score, e.g. 150 gives {"score":150}. On success the match is remembered as
        // recently played and the leaderboard opens; failure only logs.
        DebugLog("Submitting game score of " + highestScore);
        SubmitScoreRequest request = new SubmitScoreRequest() {
            score = highestScore
        };

        string url = baseUrl + "/matches/" + currentMatch.matchId + "/score";
        string parameters = JsonUtility.ToJson(request);
        DuelsPutRequest(url, parameters, gameApiKey, ((responseCode, text) => {
                            DebugLog("Submitted score for match '" + currentMatch.matchId +"', response text:\n" + text);
                            // Adding the match here lets the result popup appear later, once the
                            // tournament has ended.
                            SetMatchRecentlyPlayed(currentMatch);

                            ViewLeaderboard();
                        }), ((responseCode, text) => {
                            DebugLog("Failed to submitted score! Response text:\n" + text);
                        }));
    }

    void LoadMatchesRecentlyPlayed() {
        // Clears before loading so repeated OnEnable calls do not duplicate entries; a missing key
        // yields an empty string and an empty list.
        string json = PlayerPrefs.GetString(playerPrefsKey_matchesRecentlyPlayed);
        matchesRecentlyPlayed.Clear();
        if (!String.IsNullOrEmpty(json)) {
            MatchInfoArray matches = JsonUtility.FromJson<MatchInfoArray>(json);
            DebugLog("Matches recently played total = '" + matches.matches.Length + "', json = '" + json + "'");
            if (matches.matches != null && matches.matches.Length > 0) {
                matchesRecentlyPlayed.AddRange(matches.matches);
            }
        }
    }

    void SetMatchRecentlyPlayed( MatchInfo _matchInfo) {
        // Entries without both ids are rejected, and duplicates are detected by matchId.
        if(!_matchInfo.IsValid()) {
            Debug.LogError("Invalid tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "'");
        } else if(matchesRecentlyPlayed.Contains(_matchInfo)) {
            DebugLog("Match '" + _matchInfo.matchId + "' is already in the recently played list");
        } else {
            DebugLog("Adding tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' to matchesRecentlyPlayed");
            // A new instance is stored so later changes to currentMatch do not alter the saved
            // entry.
            matchesRecentlyPlayed.Add(new MatchInfo(_matchInfo.tournamentId, _matchInfo.matchId));
            SaveMatchesRecentlyPlayed();
        }
    }

    void SaveMatchesRecentlyPlayed() {
        // Wraps the list for JsonUtility and writes it at once with PlayerPrefs.Save, e.g.
        // {"matches":[{"tournamentId":"t","matchId":"m"}]}.
        MatchInfoArray matches = new MatchInfoArray() {
            matches = matchesRecentlyPlayed.ToArray()
        };
        string json = JsonUtility.ToJson(matches);
        DebugLog("Saving matchesRecentlyPlayed:\n" + json);
        PlayerPrefs.SetString(playerPrefsKey_matchesRecentlyPlayed, json);
        PlayerPrefs.Save();
    }

    public void AwardPrize(GetCommonResponse_PrizeBundle _prizeBundle, string _tournamentId, string _matchId ) {
        // Requires a bundle with at least one prize id. The reward itself is chosen by bundle
        // title in PrizeClaimed, and the popup closes whether or not the title was recognised.
        if ( _prizeBundle == null ) {
            throw new UnityException("Could not award prize, _prizeBundle is null");
        }
        if( _prizeBundle.prizeIds == null || _prizeBundle.prizeIds.Length == 0 ) {
            throw new UnityException("Could not award prize '" + _prizeBundle.title + "', it contains no valid prizeIds.");
        }

        if (!PrizeClaimed(_prizeBundle.title)) {
            Debug.LogError("Problem processing a prize");
        }

        CloseRecentTournamentDetails(_tournamentId, _matchId);        // Close this pop-up, and reset the browser.
    }

    public void CloseRecentTournamentDetails( string _tournamentId, string _matchId ) {
        // Removing the match stops its popup from appearing again. The refresh and the re-check
        // then show any other ended match, one at a time.
        RemoveMatchRecentlyPlayed(new MatchInfo(_tournamentId, _matchId));
        recentTournamentPopup.gameObject.SetActive(false);
        GetTournaments(TournamentFilterBys.live, Periods.all);          // Refresh the list to get the latest tournament data.
        CheckForRecentTournaments();        // The Player ended a recent match to get to here, see if they have any other wins to claim.
    }

    void RemoveMatchRecentlyPlayed(MatchInfo _matchInfo) {
        if(!_matchInfo.IsValid()) {
            Debug.LogError("Invalid tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "'");
        } else if( matchesRecentlyPlayed.Remove(_matchInfo) ) {
            DebugLog("Removed tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' from matchesRecentlyPlayed");
            SaveMatchesRecentlyPlayed();
        } else {
            Debug.LogError("Could not find tournament / match '" + _matchInfo.tournamentId + "' / '" + _matchInfo.matchId + "' to remove from recently played list");
        }
    }

    #region Navigation
    public void CloseDuels() {
        // Hides the tournament panel and shows the main menu.
        PanelManager.Instance.DisableScreen(PanelID.Duels);
        PanelManager.Instance.EnableScreen(PanelID.MainMenu);
    }

    void StartGameplay(string _tournamentMetaData) {

        // The panel is disabled first so the next enable runs OnEnable with the SubmitScore state
        // set by the caller.
        PanelManager.Instance.DisableScreen(PanelID.Duels);

        // Parse Metadata and play the corresponding minigame
        MinigameData minigameData = String.IsNullOrEmpty(_tournamentMetaData) ? new MinigameData() : JsonUtility.FromJson<MinigameData>(_tournamentMetaData);
        var payload = new Dictionary<string, object>();
        payload.Add("Event Type", minigameData.minigameType);
        AnalyticsManager.PayloadCustomEvent("Event_Played", payload);

        // A None type starts the main game; any other type starts the parsed minigame.
        if (minigameData.minigameType == MinigameManager.MinigameType.None) {
            UIManager.UI_MainMenu.StartGame();
        } else {
            MinigameManager.Instance.StartMinigame(minigameData);
        }
    }
    
    void ShowError(string _title, string _errorMessage) {
        // Queues a popup built from localized network-error ids, then closes the panel.
        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(LocIDs.Error_Network, null, LocIDs.Error_Network_Message, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default);
        PopupWindowUI.instance.PopupOrQueue(popup);
        CloseDuels();
    }

    public string GetClaimOrCloseText(bool claim) {
        // Chooses between the localized claim and close labels.
        return LocManager.instance.Get(claim? LocIDs.ClaimPrize : LocIDs.Prize_Close);
    }
    #endregion

    #region Admin
    private bool PrizeClaimed(string _prizeTitle) {
        // The exact title picks a multiplier and minimum from DesignManager. The amount added is
        // MultiplierBigIntByFloat's result for the owl reward and multiplier, or the minimum if
        // that is larger; e.g. a result of 1500 with a minimum of 2000 adds 2000. Unrecognised
        // titles add nothing and return false.
        bool validPrize = true;
        float owlMultiplier = 0;
        int min = 0;
        switch (_prizeTitle) {
            case "First Prize":
                owlMultiplier = DesignManager.Instance.firstPrizeOwlMultiplier;
                min = DesignManager.Instance.firstPrizeMinimum;
                break;
            case "Second Prize":
                owlMultiplier = DesignManager.Instance.secondPrizeOwlMultiplier;
                min = DesignManager.Instance.secondPrizeMinimum;
                break;
            case "Third Prize":
                owlMultiplier = DesignManager.Instance.thirdPrizeOwlMultiplier;
                min = DesignManager.Instance.thirdPrizeMinimum;
                break;
            default:
                validPrize = false;
                break;
        }
        if (validPrize) {
            var amount = GameManager.MultiplierBigIntByFloat(Player.Instance.upgradeSystem.CalculateRewardForOwl(), owlMultiplier);
            CurrencyManager.AddCurrency(amount >= min ? amount : min);
        }
        return validPrize;
    }

    // This isn't a UI feature, in any way. It logs to the developer monitor which is always on, only while
    // platform-coding game features.
    void AddToLog(string _text) {
        // Keeps the newest adminConsoleTextLines lines; e.g. with 32, the 33rd call drops the
        // oldest. One removal per call suffices because the list grows by one at a time.
        consoleLines.Add(_text);
        if (consoleLines.Count > adminConsoleTextLines) {
            consoleLines.RemoveAt(0);
        }

        // The whole text is rebuilt from the kept lines on each call, reusing one StringBuilder.
        consoleSb.Length = 0;
        for (int i = 0; i < consoleLines.Count; i++) {
            consoleSb.Append(consoleLines[i]);
            consoleSb.Append("\n");
        }
        adminConsoleText.text = consoleSb.ToString();

        if (debugLogging) {
            Debug.Log(_text);
        }
    }

    /// <summary>
    /// Backing store for AddToLog's rolling console text.
    /// </summary>
    private List<string> consoleLines = new List<string>();
    private StringBuilder consoleSb = new StringBuilder();

    // Called from the hierarchy in Unity inspector
    public void AddPrizes() {
        // Logs to the admin console when the Inspector list is empty.
        if ( prizesToAdd.prizes.Length == 0 ) {
            AddToLog("'Prizes To Add' not set in the Inspector!");
            return;
        }
    }

    public void AddTournament(int _index) {
        // Reads the Inspector entry at the index and logs when its title, description or either
        // date is unset.
        AddTournamentRequest tournament = tournamentsToAdd[_index];
        if(String.IsNullOrEmpty(tournament.title) || tournament.dateEnd == 0 || tournament.dateStart == 0 || String.IsNullOrEmpty(tournament.description)) {
            AddToLog("'Tournament' not set up in the Inspector!");
            return;
        }
    }

    public void CloseTournament() {
        // Logs to the admin console when no tournament id is set in the Inspector.
        if (String.IsNullOrEmpty(tournamentIdToClose)) {
            AddToLog("'Tournament Id To Close' not set up in the Inspector!");
            return;
        }
    }
    #endregion
}

/// <summary>
/// Groups 29 string constants whose values are all distinct, so no two names share a value; being
/// const, each value is compiled into the code that reads it.
/// </summary>
public class Keys
{
	/// <summary>
	/// Values are short and need not match the constant name, and changing one breaks the link to
	/// whatever was keyed by the old string.
	/// </summary>
	public const string HintDisabled = "hntdis";
	public const string MaxLevelCompleded = "mlc";
	public const string AllStarsString = "ass";
	public const string Currency = "cur";
	public const string LevelStars = "lsta";
	public const string LevelScore = "lsco";
	public const string UserRated = "urgm";
	public const string MainScreenCount = "msc";
	public const string GameOverCount = "goc";
	public const string PressedBoost = "prsbost";
	public const string StartSet = "strted";
	public const string ShowObjectivesFinger = "objfinger";
	public const string DidInstall = "ddinst";
	public const string SpecialOfferActive = "specof";
	/// <summary>
	/// Only this value repeats its constant's name exactly.
	/// </summary>
	public const string SwitchBallFirstTime = "SwitchBallFirstTime";
	public const string LastGameWon = "lstgmwn";
	public const string LastGiftLevel = "giftlvl";
	public const string WinBringDown = "winBringd";
	public const string InstallTime = "instme";
	public const string SpecialOfferTime = "offertime";
	public const string SpinTime = "spintime";
	public const string NoAds = "noads";
	public const string StartGameBoost = "sgboost";
	public const string LoseCount = "looscou";
	public const string LoseLevel = "looslvl";
	public const string TutorialSeenType = "tutsen";
	public const string RetentionDay = "retd";
	public const string RetentionWeek = "retw";
	public const string ZeroLivesStamp = "zls";
}

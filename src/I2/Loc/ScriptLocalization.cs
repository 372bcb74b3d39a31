/*
 * Exposes game text as static string properties, so calling code can read localized text by name
 * instead of passing term strings around. Every property passes its term string to Get, which
 * hands it to LocalizationManager.GetTermTranslation with FixForRTL left false. Nothing in this
 * class stores a result, so each read performs a fresh lookup against whatever state the manager
 * holds at that moment. Property names mirror the terms, and the properties are ordered
 * case-insensitively by term, which is why numbered groups such as the level titles read 1, 10,
 * 11, 12, 2.
 */
namespace I2.Loc
{
	/// <summary>
	/// The class has no fields, so it needs no setup of its own, and any required order of calls
	/// comes from LocalizationManager. Adding a term means adding one property whose string literal
	/// matches the key exactly, including case and punctuation.
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// This is the single entry point for lookups, and every property below calls it with one
		/// argument, so FixForRTL is true only when a caller invokes Get directly. Term is passed
		/// through unchanged, so callers can also use keys that have no property here; for example,
		/// Get("FREE!") makes the same call that FREE_ makes.
		/// </summary>
		public static string Get( string Term, bool FixForRTL=false ) {return LocalizationManager.GetTermTranslation(Term, FixForRTL); }
		
		/// <summary>
		/// Each getter is a pass-through: the string literal is the lookup key, and the property
		/// name is only the C# handle for it. Changing the literal changes which term is fetched
		/// while every caller still compiles, so keep the name and the literal in step.
		/// </summary>
		public static string ABouncyHelmet { get{ return Get("ABouncyHelmet"); } }
		
		public static string ADrillHelmet { get{ return Get("ADrillHelmet"); } }
		
		public static string ADVENTURE { get{ return Get("ADVENTURE"); } }
		
		public static string AndScored { get{ return Get("AndScored"); } }
		
		public static string ARevive { get{ return Get("ARevive"); } }
		
		/// <summary>
		/// Terms that exist in both an all-caps and a mixed-case form, such as BALLISTICS and
		/// BallisticsDescription, are distinct keys with their own properties; the capitals are
		/// part of the key, not formatting applied here.
		/// </summary>
		public static string BALLISTICS { get{ return Get("BALLISTICS"); } }
		
		public static string BallisticsDescription { get{ return Get("BallisticsDescription"); } }
		
		public static string BeatLevelToUnlock { get{ return Get("BeatLevelToUnlock"); } }
		
		public static string BouncyHint { get{ return Get("BouncyHint"); } }
		
		public static string BouncyTutorial1 { get{ return Get("BouncyTutorial1"); } }
		
		public static string BouncyTutorial2 { get{ return Get("BouncyTutorial2"); } }
		
		public static string BulletBoyCharacterTitle { get{ return Get("BulletBoyCharacterTitle"); } }
		
		public static string BUY { get{ return Get("BUY"); } }
		
		public static string Cannoncity { get{ return Get("Cannoncity"); } }
		
		public static string CheckLeaderboard { get{ return Get("CheckLeaderboard"); } }
		
		public static string CHRISTMAS { get{ return Get("CHRISTMAS"); } }
		
		/// <summary>
		/// The twelve Christmas level titles run from 1 to 12 but appear in the order 1, 10, 11,
		/// 12, then 2 to 9, because the list is sorted as text. Code that needs a title by index
		/// must build the key, for example "ChristmasLevelTitle" + 7, and call Get, since no
		/// property takes a number.
		/// </summary>
		public static string ChristmasLevelTitle1 { get{ return Get("ChristmasLevelTitle1"); } }
		
		public static string ChristmasLevelTitle10 { get{ return Get("ChristmasLevelTitle10"); } }
		
		public static string ChristmasLevelTitle11 { get{ return Get("ChristmasLevelTitle11"); } }
		
		public static string ChristmasLevelTitle12 { get{ return Get("ChristmasLevelTitle12"); } }
		
		public static string ChristmasLevelTitle2 { get{ return Get("ChristmasLevelTitle2"); } }
		
		public static string ChristmasLevelTitle3 { get{ return Get("ChristmasLevelTitle3"); } }
		
		public static string ChristmasLevelTitle4 { get{ return Get("ChristmasLevelTitle4"); } }
		
		public static string ChristmasLevelTitle5 { get{ return Get("ChristmasLevelTitle5"); } }
		
		public static string ChristmasLevelTitle6 { get{ return Get("ChristmasLevelTitle6"); } }
		
		public static string ChristmasLevelTitle7 { get{ return Get("ChristmasLevelTitle7"); } }
		
		public static string ChristmasLevelTitle8 { get{ return Get("ChristmasLevelTitle8"); } }
		
		public static string ChristmasLevelTitle9 { get{ return Get("ChristmasLevelTitle9"); } }
		
		/// <summary>
		/// ChristmasTutorial1 and ChristmasTutorial2 are separate keys; nothing here joins them or
		/// counts tutorial steps, so any sequencing belongs to the caller.
		/// </summary>
		public static string ChristmasTutorial1 { get{ return Get("ChristmasTutorial1"); } }
		
		public static string ChristmasTutorial2 { get{ return Get("ChristmasTutorial2"); } }
		
		public static string ChristmasWorldTitle { get{ return Get("ChristmasWorldTitle"); } }
		
		public static string CLICK { get{ return Get("CLICK"); } }
		
		public static string COINDOUBLER { get{ return Get("COINDOUBLER"); } }
		
		public static string CoinDoublerDescription { get{ return Get("CoinDoublerDescription"); } }
		
		/// <summary>
		/// CoinsQuantity and CoinsQuantityExclamation return their stored text as is; this class
		/// inserts no numbers and does no formatting, so any placeholders in the returned text must
		/// be filled by the caller.
		/// </summary>
		public static string CoinsQuantity { get{ return Get("CoinsQuantity"); } }
		
		public static string CoinsQuantityExclamation { get{ return Get("CoinsQuantityExclamation"); } }
		
		public static string CoinStoreTitle { get{ return Get("CoinStoreTitle"); } }
		
		public static string ComboMessage { get{ return Get("ComboMessage"); } }
		
		public static string ComboQuantity { get{ return Get("ComboQuantity"); } }
		
		public static string Congratulations { get{ return Get("Congratulations"); } }
		
		public static string CUSTOMIZE { get{ return Get("CUSTOMIZE"); } }
		
		public static string DIVE { get{ return Get("DIVE"); } }
		
		public static string DiveDescription { get{ return Get("DiveDescription"); } }
		
		public static string DiveTutorial { get{ return Get("DiveTutorial"); } }
		
		public static string DiveTutorialWeb { get{ return Get("DiveTutorialWeb"); } }
		
		/// <summary>
		/// The two download message keys use different stems, DownloadingMessage1 and
		/// DownloadMessage2, so building keys as "DownloadingMessage" + n reaches only the first
		/// one.
		/// </summary>
		public static string DownloadingErrorMessage { get{ return Get("DownloadingErrorMessage"); } }
		
		public static string DownloadingMessage1 { get{ return Get("DownloadingMessage1"); } }
		
		public static string DownloadMessage2 { get{ return Get("DownloadMessage2"); } }
		
		public static string DrillHintTutorial { get{ return Get("DrillHintTutorial"); } }
		
		/// <summary>
		/// DrillTutorial runs from 1 to 6 with no gaps, so Get("DrillTutorial" + n) matches a
		/// property for each n from 1 to 6; ElderIntro below runs from 1 to 5 and EndlessIntro from
		/// 1 to 2.
		/// </summary>
		public static string DrillTutorial1 { get{ return Get("DrillTutorial1"); } }
		
		public static string DrillTutorial2 { get{ return Get("DrillTutorial2"); } }
		
		public static string DrillTutorial3 { get{ return Get("DrillTutorial3"); } }
		
		public static string DrillTutorial4 { get{ return Get("DrillTutorial4"); } }
		
		public static string DrillTutorial5 { get{ return Get("DrillTutorial5"); } }
		
		public static string DrillTutorial6 { get{ return Get("DrillTutorial6"); } }
		
		public static string ElderIntro1 { get{ return Get("ElderIntro1"); } }
		
		public static string ElderIntro2 { get{ return Get("ElderIntro2"); } }
		
		public static string ElderIntro3 { get{ return Get("ElderIntro3"); } }
		
		public static string ElderIntro4 { get{ return Get("ElderIntro4"); } }
		
		public static string ElderIntro5 { get{ return Get("ElderIntro5"); } }
		
		/// <summary>
		/// Endless-mode terms come in pairs such as EndlessMines and EndlessMinesUnformatted. The
		/// class treats both as plain keys and applies no formatting, so any difference between
		/// them lies only in the text stored under each key.
		/// </summary>
		public static string ENDLESS { get{ return Get("ENDLESS"); } }
		
		public static string EndlessBestScore { get{ return Get("EndlessBestScore"); } }
		
		public static string EndlessCityButton { get{ return Get("EndlessCityButton"); } }
		
		public static string EndlessCityUnformatted { get{ return Get("EndlessCityUnformatted"); } }
		
		public static string EndlessIntro1 { get{ return Get("EndlessIntro1"); } }
		
		public static string EndlessIntro2 { get{ return Get("EndlessIntro2"); } }
		
		public static string EndlessMines { get{ return Get("EndlessMines"); } }
		
		public static string EndlessMinesUnformatted { get{ return Get("EndlessMinesUnformatted"); } }
		
		public static string EndlessRuins { get{ return Get("EndlessRuins"); } }
		
		public static string EndlessRuinsUnformatted { get{ return Get("EndlessRuinsUnformatted"); } }
		
		public static string EndlessUnlockMessage { get{ return Get("EndlessUnlockMessage"); } }
		
		public static string EndlessWreck { get{ return Get("EndlessWreck"); } }
		
		public static string EndlessWreckUnformatted { get{ return Get("EndlessWreckUnformatted"); } }
		
		public static string EQUIP { get{ return Get("EQUIP"); } }
		
		public static string FacebookConnect { get{ return Get("FacebookConnect"); } }
		
		public static string FacebookLoginToCompeteMessage { get{ return Get("FacebookLoginToCompeteMessage"); } }
		
		/// <summary>
		/// FREE and FREE_ are two different keys: FREE looks up "FREE", while FREE_ looks up
		/// "FREE!".
		/// </summary>
		public static string FREE { get{ return Get("FREE"); } }
		
		/// <summary>
		/// When a key contains characters that cannot appear in a C# identifier, each such
		/// character becomes one underscore in the property name: "FREE!" becomes FREE_, "Later..."
		/// becomes Later___, "NEW!!!" becomes NEW___, and "Reward:" becomes Reward_. The literal,
		/// not the name, is what reaches the lookup.
		/// </summary>
		public static string FREE_ { get{ return Get("FREE!"); } }
		
		public static string Friends { get{ return Get("Friends"); } }
		
		public static string GetMoreRevives { get{ return Get("GetMoreRevives"); } }
		
		public static string Global { get{ return Get("Global"); } }
		
		public static string GreatButton { get{ return Get("GreatButton"); } }
		
		public static string HighScores { get{ return Get("HighScores"); } }
		
		public static string HighStakes { get{ return Get("HighStakes"); } }
		
		public static string HoldToRotate { get{ return Get("HoldToRotate"); } }
		
		public static string InviteFriends { get{ return Get("InviteFriends"); } }
		
		/// <summary>
		/// The three underscores stand for the three dots in the key "Later...".
		/// </summary>
		public static string Later___ { get{ return Get("Later..."); } }
		
		public static string LevelComplete { get{ return Get("LevelComplete"); } }
		
		public static string LEVELS { get{ return Get("LEVELS"); } }
		
		public static string Loading { get{ return Get("Loading"); } }
		
		public static string LoginToFacebookToCompete { get{ return Get("LoginToFacebookToCompete"); } }
		
		public static string LoginToKongregateMessage { get{ return Get("LoginToKongregateMessage"); } }
		
		/// <summary>
		/// logout keeps the all-lowercase spelling of its key instead of following the capitalized
		/// names around it.
		/// </summary>
		public static string logout { get{ return Get("logout"); } }
		
		public static string MetersLeft { get{ return Get("MetersLeft"); } }
		
		public static string MetersQuantity { get{ return Get("MetersQuantity"); } }
		
		public static string Mines { get{ return Get("Mines"); } }
		
		/// <summary>
		/// This follows the same mapping as FREE_: the three exclamation marks become three
		/// underscores.
		/// </summary>
		public static string NEW___ { get{ return Get("NEW!!!"); } }
		
		public static string NewPieceCollected { get{ return Get("NewPieceCollected"); } }
		
		public static string NoThanks { get{ return Get("NoThanks"); } }
		
		public static string OK { get{ return Get("OK"); } }
		
		public static string Oops { get{ return Get("Oops"); } }
		
		public static string OWNED { get{ return Get("OWNED"); } }
		
		public static string Paused { get{ return Get("Paused"); } }
		
		public static string PinguinoCharacterTitle { get{ return Get("PinguinoCharacterTitle"); } }
		
		public static string PinguinoUnlockMessage { get{ return Get("PinguinoUnlockMessage"); } }
		
		public static string POWERUPS { get{ return Get("POWERUPS"); } }
		
		public static string PowerUpsTutorial1 { get{ return Get("PowerUpsTutorial1"); } }
		
		public static string PowerUpsTutorial2 { get{ return Get("PowerUpsTutorial2"); } }
		
		public static string RateUsMessage { get{ return Get("RateUsMessage"); } }
		
		public static string ReleaseToFire { get{ return Get("ReleaseToFire"); } }
		
		public static string RestorePurchases { get{ return Get("RestorePurchases"); } }
		
		/// <summary>
		/// REVIVE_ reads "REVIVE!" and is a separate key from ReviveTutorial1 and ReviveTutorial2
		/// below.
		/// </summary>
		public static string REVIVE_ { get{ return Get("REVIVE!"); } }
		
		public static string ReviveTutorial1 { get{ return Get("ReviveTutorial1"); } }
		
		public static string ReviveTutorial2 { get{ return Get("ReviveTutorial2"); } }
		
		/// <summary>
		/// The colon in "Reward:" is part of the key, so the property returns whatever text is
		/// stored under that exact key; nothing here appends or strips the colon.
		/// </summary>
		public static string Reward_ { get{ return Get("Reward:"); } }
		
		public static string Ruins { get{ return Get("Ruins"); } }
		
		public static string SKIP { get{ return Get("SKIP"); } }
		
		public static string SLOWMO { get{ return Get("SLOWMO"); } }
		
		public static string SlowMoDescription { get{ return Get("SlowMoDescription"); } }
		
		public static string SlowMoHint { get{ return Get("SlowMoHint"); } }
		
		public static string SlowMoTutorialWeb { get{ return Get("SlowMoTutorialWeb"); } }
		
		public static string StartPlaying { get{ return Get("StartPlaying"); } }
		
		/// <summary>
		/// Statue parts are grouped by statue number, again in text order, so Statue10 to Statue15
		/// come before Statue1. Statues 2 through 15 each have Part1 to Part7, while statue 1 has
		/// only Part1 to Part5.
		/// </summary>
		public static string Statue10Part1 { get{ return Get("Statue10Part1"); } }
		
		public static string Statue10Part2 { get{ return Get("Statue10Part2"); } }
		
		public static string Statue10Part3 { get{ return Get("Statue10Part3"); } }
		
		public static string Statue10Part4 { get{ return Get("Statue10Part4"); } }
		
		public static string Statue10Part5 { get{ return Get("Statue10Part5"); } }
		
		public static string Statue10Part6 { get{ return Get("Statue10Part6"); } }
		
		public static string Statue10Part7 { get{ return Get("Statue10Part7"); } }
		
		public static string Statue11Part1 { get{ return Get("Statue11Part1"); } }
		
		public static string Statue11Part2 { get{ return Get("Statue11Part2"); } }
		
		public static string Statue11Part3 { get{ return Get("Statue11Part3"); } }
		
		public static string Statue11Part4 { get{ return Get("Statue11Part4"); } }
		
		public static string Statue11Part5 { get{ return Get("Statue11Part5"); } }
		
		public static string Statue11Part6 { get{ return Get("Statue11Part6"); } }
		
		public static string Statue11Part7 { get{ return Get("Statue11Part7"); } }
		
		public static string Statue12Part1 { get{ return Get("Statue12Part1"); } }
		
		public static string Statue12Part2 { get{ return Get("Statue12Part2"); } }
		
		public static string Statue12Part3 { get{ return Get("Statue12Part3"); } }
		
		public static string Statue12Part4 { get{ return Get("Statue12Part4"); } }
		
		public static string Statue12Part5 { get{ return Get("Statue12Part5"); } }
		
		public static string Statue12Part6 { get{ return Get("Statue12Part6"); } }
		
		public static string Statue12Part7 { get{ return Get("Statue12Part7"); } }
		
		public static string Statue13Part1 { get{ return Get("Statue13Part1"); } }
		
		public static string Statue13Part2 { get{ return Get("Statue13Part2"); } }
		
		public static string Statue13Part3 { get{ return Get("Statue13Part3"); } }
		
		public static string Statue13Part4 { get{ return Get("Statue13Part4"); } }
		
		public static string Statue13Part5 { get{ return Get("Statue13Part5"); } }
		
		public static string Statue13Part6 { get{ return Get("Statue13Part6"); } }
		
		public static string Statue13Part7 { get{ return Get("Statue13Part7"); } }
		
		public static string Statue14Part1 { get{ return Get("Statue14Part1"); } }
		
		public static string Statue14Part2 { get{ return Get("Statue14Part2"); } }
		
		public static string Statue14Part3 { get{ return Get("Statue14Part3"); } }
		
		public static string Statue14Part4 { get{ return Get("Statue14Part4"); } }
		
		public static string Statue14Part5 { get{ return Get("Statue14Part5"); } }
		
		public static string Statue14Part6 { get{ return Get("Statue14Part6"); } }
		
		public static string Statue14Part7 { get{ return Get("Statue14Part7"); } }
		
		public static string Statue15Part1 { get{ return Get("Statue15Part1"); } }
		
		public static string Statue15Part2 { get{ return Get("Statue15Part2"); } }
		
		public static string Statue15Part3 { get{ return Get("Statue15Part3"); } }
		
		public static string Statue15Part4 { get{ return Get("Statue15Part4"); } }
		
		public static string Statue15Part5 { get{ return Get("Statue15Part5"); } }
		
		public static string Statue15Part6 { get{ return Get("Statue15Part6"); } }
		
		public static string Statue15Part7 { get{ return Get("Statue15Part7"); } }
		
		/// <summary>
		/// Statue1 is the only group with five parts. A loop building "Statue" + s + "Part" + p for
		/// p from 1 to 7 lines up with the properties here for every statue except 1, where Part6
		/// and Part7 have no property.
		/// </summary>
		public static string Statue1Part1 { get{ return Get("Statue1Part1"); } }
		
		public static string Statue1Part2 { get{ return Get("Statue1Part2"); } }
		
		public static string Statue1Part3 { get{ return Get("Statue1Part3"); } }
		
		public static string Statue1Part4 { get{ return Get("Statue1Part4"); } }
		
		public static string Statue1Part5 { get{ return Get("Statue1Part5"); } }
		
		public static string Statue2Part1 { get{ return Get("Statue2Part1"); } }
		
		public static string Statue2Part2 { get{ return Get("Statue2Part2"); } }
		
		public static string Statue2Part3 { get{ return Get("Statue2Part3"); } }
		
		public static string Statue2Part4 { get{ return Get("Statue2Part4"); } }
		
		public static string Statue2Part5 { get{ return Get("Statue2Part5"); } }
		
		public static string Statue2Part6 { get{ return Get("Statue2Part6"); } }
		
		public static string Statue2Part7 { get{ return Get("Statue2Part7"); } }
		
		public static string Statue3Part1 { get{ return Get("Statue3Part1"); } }
		
		public static string Statue3Part2 { get{ return Get("Statue3Part2"); } }
		
		public static string Statue3Part3 { get{ return Get("Statue3Part3"); } }
		
		public static string Statue3Part4 { get{ return Get("Statue3Part4"); } }
		
		public static string Statue3Part5 { get{ return Get("Statue3Part5"); } }
		
		public static string Statue3Part6 { get{ return Get("Statue3Part6"); } }
		
		public static string Statue3Part7 { get{ return Get("Statue3Part7"); } }
		
		public static string Statue4Part1 { get{ return Get("Statue4Part1"); } }
		
		public static string Statue4Part2 { get{ return Get("Statue4Part2"); } }
		
		public static string Statue4Part3 { get{ return Get("Statue4Part3"); } }
		
		public static string Statue4Part4 { get{ return Get("Statue4Part4"); } }
		
		public static string Statue4Part5 { get{ return Get("Statue4Part5"); } }
		
		public static string Statue4Part6 { get{ return Get("Statue4Part6"); } }
		
		public static string Statue4Part7 { get{ return Get("Statue4Part7"); } }
		
		public static string Statue5Part1 { get{ return Get("Statue5Part1"); } }
		
		public static string Statue5Part2 { get{ return Get("Statue5Part2"); } }
		
		public static string Statue5Part3 { get{ return Get("Statue5Part3"); } }
		
		public static string Statue5Part4 { get{ return Get("Statue5Part4"); } }
		
		public static string Statue5Part5 { get{ return Get("Statue5Part5"); } }
		
		public static string Statue5Part6 { get{ return Get("Statue5Part6"); } }
		
		public static string Statue5Part7 { get{ return Get("Statue5Part7"); } }
		
		public static string Statue6Part1 { get{ return Get("Statue6Part1"); } }
		
		public static string Statue6Part2 { get{ return Get("Statue6Part2"); } }
		
		public static string Statue6Part3 { get{ return Get("Statue6Part3"); } }
		
		public static string Statue6Part4 { get{ return Get("Statue6Part4"); } }
		
		public static string Statue6Part5 { get{ return Get("Statue6Part5"); } }
		
		public static string Statue6Part6 { get{ return Get("Statue6Part6"); } }
		
		public static string Statue6Part7 { get{ return Get("Statue6Part7"); } }
		
		public static string Statue7Part1 { get{ return Get("Statue7Part1"); } }
		
		public static string Statue7Part2 { get{ return Get("Statue7Part2"); } }
		
		public static string Statue7Part3 { get{ return Get("Statue7Part3"); } }
		
		public static string Statue7Part4 { get{ return Get("Statue7Part4"); } }
		
		public static string Statue7Part5 { get{ return Get("Statue7Part5"); } }
		
		public static string Statue7Part6 { get{ return Get("Statue7Part6"); } }
		
		public static string Statue7Part7 { get{ return Get("Statue7Part7"); } }
		
		public static string Statue8Part1 { get{ return Get("Statue8Part1"); } }
		
		public static string Statue8Part2 { get{ return Get("Statue8Part2"); } }
		
		public static string Statue8Part3 { get{ return Get("Statue8Part3"); } }
		
		public static string Statue8Part4 { get{ return Get("Statue8Part4"); } }
		
		public static string Statue8Part5 { get{ return Get("Statue8Part5"); } }
		
		public static string Statue8Part6 { get{ return Get("Statue8Part6"); } }
		
		public static string Statue8Part7 { get{ return Get("Statue8Part7"); } }
		
		public static string Statue9Part1 { get{ return Get("Statue9Part1"); } }
		
		public static string Statue9Part2 { get{ return Get("Statue9Part2"); } }
		
		public static string Statue9Part3 { get{ return Get("Statue9Part3"); } }
		
		public static string Statue9Part4 { get{ return Get("Statue9Part4"); } }
		
		public static string Statue9Part5 { get{ return Get("Statue9Part5"); } }
		
		public static string Statue9Part6 { get{ return Get("Statue9Part6"); } }
		
		public static string Statue9Part7 { get{ return Get("Statue9Part7"); } }
		
		/// <summary>
		/// StatueCompleteMessage and StatueCompleteRewardMessage follow the numbered statue groups
		/// because "StatueC" sorts after "Statue9" in a case-insensitive comparison.
		/// </summary>
		public static string StatueCompleteMessage { get{ return Get("StatueCompleteMessage"); } }
		
		public static string StatueCompleteRewardMessage { get{ return Get("StatueCompleteRewardMessage"); } }
		
		public static string StayTunedMessage { get{ return Get("StayTunedMessage"); } }
		
		/// <summary>
		/// The key is spelled "StoreEror", exactly like the property name; any code that builds
		/// this key by hand must use the same spelling for the lookup to match.
		/// </summary>
		public static string StoreEror { get{ return Get("StoreEror"); } }
		
		public static string StoreUnavailable { get{ return Get("StoreUnavailable"); } }
		
		public static string StoreUpdating { get{ return Get("StoreUpdating"); } }
		
		/// <summary>
		/// Sweet_ and TAP_ below follow the same rule: each key has one trailing "!", which becomes
		/// one underscore in the name.
		/// </summary>
		public static string Sweet_ { get{ return Get("Sweet!"); } }
		
		public static string TAP_ { get{ return Get("TAP!"); } }
		
		public static string ThanksForPlaying { get{ return Get("ThanksForPlaying"); } }
		
		public static string THANKSGIVING { get{ return Get("THANKSGIVING"); } }
		
		/// <summary>
		/// The Thanksgiving level titles run from 1 to 7 in straight order because no number
		/// reaches two digits, unlike the Christmas titles.
		/// </summary>
		public static string ThanksgivingLevelTitle1 { get{ return Get("ThanksgivingLevelTitle1"); } }
		
		public static string ThanksgivingLevelTitle2 { get{ return Get("ThanksgivingLevelTitle2"); } }
		
		public static string ThanksgivingLevelTitle3 { get{ return Get("ThanksgivingLevelTitle3"); } }
		
		public static string ThanksgivingLevelTitle4 { get{ return Get("ThanksgivingLevelTitle4"); } }
		
		public static string ThanksgivingLevelTitle5 { get{ return Get("ThanksgivingLevelTitle5"); } }
		
		public static string ThanksgivingLevelTitle6 { get{ return Get("ThanksgivingLevelTitle6"); } }
		
		public static string ThanksgivingLevelTitle7 { get{ return Get("ThanksgivingLevelTitle7"); } }
		
		public static string ThanksgivingWorldTitle { get{ return Get("ThanksgivingWorldTitle"); } }
		
		public static string TryAgain { get{ return Get("TryAgain"); } }
		
		/// <summary>
		/// TryAgain, TryAgainWithDrill and TryAgainWithDrillAndBouncy are three independent keys;
		/// deciding which one to show is left to the caller.
		/// </summary>
		public static string TryAgainWithDrill { get{ return Get("TryAgainWithDrill"); } }
		
		public static string TryAgainWithDrillAndBouncy { get{ return Get("TryAgainWithDrillAndBouncy"); } }
		
		public static string TurkeyCharacterTitle { get{ return Get("TurkeyCharacterTitle"); } }
		
		public static string TurkeyLockedMessage { get{ return Get("TurkeyLockedMessage"); } }
		
		public static string Unavailable { get{ return Get("Unavailable"); } }
		
		public static string UNEQUIP { get{ return Get("UNEQUIP"); } }
		
		public static string WreckersYard { get{ return Get("WreckersYard"); } }
		
		/// <summary>
		/// x1Free begins with a lowercase letter because its key does.
		/// </summary>
		public static string x1Free { get{ return Get("x1Free"); } }
		
		public static string YeahSure { get{ return Get("YeahSure"); } }
		
		public static string YouAreAwesome { get{ return Get("YouAreAwesome"); } }
		
		public static string YouCanDoBetter { get{ return Get("YouCanDoBetter"); } }
		
		public static string YouGot { get{ return Get("YouGot"); } }
		
		/// <summary>
		/// The list ends here with no fallback property, so a term not listed above can be reached
		/// only by passing its key string to Get.
		/// </summary>
		public static string YouTravelled { get{ return Get("YouTravelled"); } }
	}
}

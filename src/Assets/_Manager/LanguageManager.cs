/*
 * Loads the game's translation text, hands it to the dfLanguageManager components in the scene,
 * and answers text lookups with English fallbacks. LoadLanguage first picks a language code, then
 * either sends one forced download or uses the cached copy and downloads fresh files. The download
 * callbacks share _commonLocalizationText, the cache kept in GalmetecPrefs, and the loaded flags
 * that IsFilesLoaded reports. The static helpers then fill localized names and descriptions into
 * heroes, skills, items and modifiers from that text. ParseDescription expands $ placeholders in
 * descriptions, and its regexes exist only after Start has run.
 */
using Assets._Others.Tools;
using Assets._OutGame;
using Assets._Inventory.New;
using Assets.ResourceObjects;
using Assets.ResourceObjects.OutGame;
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using _GUI._Daikon.Layout;
using Client.Inventory;

namespace Assets._Manager
{
	/// <summary>
	/// Persistent singleton, so the static helpers below reach its fields through instance. Almost
	/// all state is static and is shared by every caller, whichever object it came from.
	/// </summary>
	public class LanguageManager : PersistentSingleton<LanguageManager>
	{
		/// <summary>
		/// Appended to a language code to form a file name and cache key. For example,
		/// dfLanguageCode.DE gives "DE.csv".
		/// </summary>
		public const string LanguageFileNameExt = ".csv";

		/// <summary>
		/// Inspector switch. When false, InitLanguageCode sets the code to None, no file is
		/// requested, and the per-item localizers return without changing anything.
		/// </summary>
		public bool LoadLanguages;
		/// <summary>
		/// Inspector value. Awake copies it into the static _useDummyText, which the static lookups
		/// read.
		/// </summary>
		public bool UseDummyText;
		/// <summary>
		/// When true, both GetLocalizedString overloads return DummyText for every key.
		/// </summary>
		private static bool _useDummyText = false;
		/// <summary>
		/// When true, InitLanguageCode uses the inspector's ForcedLanguageCode ahead of the saved
		/// preference and the system language.
		/// </summary>
		public bool ForceLanguageRefresh = false;
		/// <summary>
		/// Set by InitLanguageCode or by a forced LoadLanguage, for example to "EN.csv". It is both
		/// the last part of the download URL and the GalmetecPrefs key under which the file's text
		/// is cached.
		/// </summary>
		public static string LanguageFileName = string.Empty;
		public static string LanguageFolderName = "languages";
		/// <summary>
		/// Server folder for language files. The integer 6 is appended as text, so a DataDir of
		/// "data/" gives "data/languages6/".
		/// </summary>
		public static string LanguageFileServerPath
		{
			get
			{
				return UpdateManager.DataDir + LanguageFolderName + 6 + "/";
			}
		}
		/// <summary>
		/// Server file listing the languages, one per line. OnAvailableLanguagesDownload reads it
		/// into availableLanguages.
		/// </summary>
		public static string LanguagesAvailableFilename = "languagesAvailable.csv";
		/// <summary>
		/// Refilled on each OnAvailableLanguagesDownload call with the newline-split lines of the
		/// language list.
		/// </summary>
		public List<string> availableLanguages = new List<string>();

		/// <summary>
		/// Font set that GetFontForLanguage searches when the atlas name contains "Updater".
		/// </summary>
		public List<dfFont> UpdaterFonts;

		/// <summary>
		/// Raised once every dfLanguageManager found in the forced load path has reported that its
		/// language is loaded. Subscribers must tolerate a null check. The event is raised only
		/// when someone is attached.
		/// </summary>
		public static Action LanguageLoaded;

		/// <summary>
		/// Used as the chosen code when ForceLanguageRefresh is set. InitLanguageCode always
		/// overwrites it with the code it finally picks.
		/// </summary>
		[HideInInspector] public dfLanguageCode ForcedLanguageCode;

		public List<TextAsset> fileLanguagesToUpload;

		/// <summary>
		/// Lists that ClearLocalizationData replaces with new empty lists.
		/// </summary>
		public List<HeroTranslation> HeroTranslations = new List<HeroTranslation>();
		public List<ItemTranslation> ItemTranslations = new List<ItemTranslation>();

		private static string _heroLocalizationFilePrefix = "Heroes";
		private static string _itemsLocalizationFilePrefix = "Items";
		private static string _playerPrefCommonLocCode = "commonLocalization.csv";
		
		/// <summary>
		/// Completion flags shared by every instance. AllFilesLoaded sets all three. The forced
		/// path sets only _isLanguageFileLoaded.
		/// </summary>
		private static bool _isLanguageFileLoaded;
		private static bool _isCharactersLanguageFileLoaded;
		private static bool _isItemsLanguageFileLoaded;

		/// <summary>
		/// Raw text of the current language file. It comes from a download or from the
		/// GalmetecPrefs cache, and it is what gets passed to each dfLanguageManager.LoadLanguage.
		/// </summary>
		private string _commonLocalizationText = string.Empty;
		/// <summary>
		/// Current code. None means "not localized": the string lookup and the Localize helpers
		/// then return early. OnFileDownload also resets it to None when neither a download nor a
		/// cache exists.
		/// </summary>
		private dfLanguageCode _languageCode;

		#region Localized descriptions

		/// <summary>
		/// Created in Start. ParseDescription and SplitDescription use them, so calling either
		/// before Start finds a null regex.
		/// </summary>
		private static Regex LocalizationDescriptionsRegex;
		private static Regex LocalizationCommonRegex;
		/// <summary>
		/// Names of the regex capture groups. They must match the group names written in the
		/// patterns built in Start.
		/// </summary>
		private static string descNumLocKey = "descNumLocKey";
		private static string commonLocKey = "commonLocKey";

		#endregion

		/// <summary>
		/// English fallback text, used by GetLocalizedString when the loaded language file has no
		/// value for a key. Each key may appear only once; a duplicate makes this initializer throw
		/// when the type is first initialized.
		/// </summary>
		public static Dictionary<LocalizationKey, string> hardcodedStrings = new Dictionary<LocalizationKey, string>()
		{
			{LocalizationKey.POPUP_RETRIEVING_DATA, "Retrieving data..."},
			{LocalizationKey.POPUP_CONNECTING, "Connecting"},
			{LocalizationKey.POPUP_RECONNECTING_ROOM, "Reconnecting"},
			{LocalizationKey.POPUP_OFFLINE_MODE, "Connection error!\nEntering offline mode."},
			{LocalizationKey.POPUP_CANT_CONNECT, "Can't connect!"},
			{LocalizationKey.POPUP_WRONG_LOGIN_PASSWORD, "Wrong login/password!"},
			{LocalizationKey.POPUP_LOGIN_ERROR, "Couldn't connect to server.\nPlease try again."},
			{LocalizationKey.POPUP_ROOM_FULL, "This room is full!"},
			{LocalizationKey.POPUP_ROOM_ALREADY_EXISTS, "Room already exists!"},
			{LocalizationKey.POPUP_NO_AVAILABLE_SERVERS, "No available servers!"},
			{LocalizationKey.POPUP_DISCONNECTED,"Disconnected from the server.\nCheck your internet connection."},
			{LocalizationKey.POPUP_CRITICAL_SERVER_ERROR, "Can't connect to database!"},
			{LocalizationKey.POPUP_RECONNECT_REQUEST, "Reconnect to your game?"},
			{LocalizationKey.POPUP_GAME_ENDED, "Your game has ended!"},
			{LocalizationKey.POPUP_PLAYER_NAME_EXISTS, "Player name already exists!"},
			{LocalizationKey.POPUP_UPDATE_FAILED, "Downloading updates failed!\nPlease check your internet connection."},
			{LocalizationKey.POPUP_UPDATE_BY_3G, "You are not connected to WiFi.\nDownloading the update can incur charges for data usage."},
			{LocalizationKey.POPUP_NOT_ENOUGH_DISK_SPACE, "You have not enough free disk space!\nPlease remove unnecessary data."},
			{LocalizationKey.POPUP_AWAY_FROM_DEVICE, "Disconnected due to inactivity!"},
			{LocalizationKey.POPUP_CONNECTION_DISRUPTED, "Connection disrupted.. Reconnecting.."},
			{LocalizationKey.POPUP_DO_YOU_WANT_TO_PLAY_COOP, "There are not enough players at this time. Do you want to play COOP mode instead, or keep on searching?"},
			{LocalizationKey.POPUP_DO_YOU_WANT_TO_PLAY_SOLO, "There are not enough players at this time. Do you want to play Practice mode instead, or keep on searching?"},
			{LocalizationKey.POPUP_INVALID_USERNAME, "Your name contains invalid characters!"},
			{LocalizationKey.POPUP_NEW_VERSION_AVAILABLE, "Please update game to play online!"},
			{LocalizationKey.POPUP_DO_YOU_WANT_TO_QUIT, "Do you really want to quit?"},
			{LocalizationKey.POPUP_INCOMPATIBLE_DEVICE, "Your device is not compatible, sorry!"},
			{LocalizationKey.POPUP_QUALITY_CHANGE, "Quality settings for your device have been changed. Please restart the appliaction." },
			{LocalizationKey.POPUP_CANT_PLAY_OVERFLOW, "You cannot play the game with items in the overflow!"},
			{LocalizationKey.POPUP_GO_TO_WEBPAGE, "Do you want to visit the web page?"},
			{LocalizationKey.POPUP_CANT_CREATE_ACCOUNT, "Could not create a new account, please try again later."},
			{LocalizationKey.POPUP_OFFLINE_TWEAK_PROFICIENCIES, "While in offline mode, you can still tweak your proficiencies and organize inventory, but keep in mind that these settings won't be stored online."},
			{LocalizationKey.POPUP_CANT_SALVAGE, "Salvage items to receive resources. Real money purchases do not return ingredients.\nReclaim these items for free in the shop."},
			{LocalizationKey.POPUP_SALVAGE, "Tapping this button salvages the item. You will gain resources but it will be destroyed."},
			{LocalizationKey.POPUP_DROP_SALVAGE, "After dropping items onto the salvage icon, they will be destroyed and you will be awarded with a certain amount of resources."},
			{LocalizationKey.POPUP_SELECT_CHARACTER, "Tap a character to select their profile. Each character has their own level, which can be increased by playing the game with them." },
			{LocalizationKey.POPUP_SELECT_CHARACTER_PAD, "Tap a character to select their profile. Each character has their own level, which can be increased by playing the game with them."},
			{LocalizationKey.POPUP_CUSTOMIZE_SKILLS, "You can customize your skills to suit your needs in combat.\nMove the sliders left and right to change the skill effects."},
			{LocalizationKey.POPUP_CUSTOMIZE_SKILLS_PAD, "You can customize your skills to suit your needs in combat.\nMove the sliders left and right to change the skill effects."},
			{LocalizationKey.POPUP_INVENTORY, "This is your inventory, here you can customize your character's equipment. It's shared between all of your heroes.\n"+
				"Simply drag your equipment onto your character to equip them.\n\n"+
				"Armor and weapons change the apperance of your character.\nGloves, belts and boots change your combat effectiveness. Potions and bombs give you different combat options."},
			{LocalizationKey.POPUP_REWARD_SCREEN, "Here is some tutorial reward screen text" },
			{LocalizationKey.POPUP_INVENTORY_PAD, "This is your inventory, here you can customize your character's equipment. It's shared between all of your heroes.\n"+
				"Simply drag your equipment onto your character to equip them.\n\n"+
				"Armor and weapons change the apperance of your character.\nGloves, belts and boots change your combat effectiveness. Potions and bombs give you different combat options."},
			{LocalizationKey.POPUP_CP, "Blinking stone obelisk next to your character is called a �Conquest Point'. Stand within the octagonal area for a few seconds to capture it. You can see the capturing progress on the obelisk itself, or on the progress bar that will appear at the top of the screen." },
			{LocalizationKey.POPUP_CP_PAD, "Blinking stone obelisk next to your character is called a �Conquest Point'. Stand within the octagonal area for a few seconds to capture it. You can see the capturing progress on the obelisk itself, or on the progress bar that will appear at the top of the screen."},
			{LocalizationKey.POPUP_LEVELING, "As your character increases in level they gain skill points.\n\nTap the (+) symbol to level up your proficiencies.\n\nHigher item proficiency allows you to use better items.\nSkill proficiency allows you to customize your skills more." },
			{LocalizationKey.POPUP_LEVELING_PAD, "As your character increases in level they gain skill points.\n\nTap the (+) symbol to level up your proficiencies.\n\nHigher item proficiency allows you to use better items.\nSkill proficiency allows you to customize your skills more."},
			{LocalizationKey.POPUP_TAP_SCREEN, "Tap the ground to move your character. Try reaching the blinking area by tapping the ground within it!" },
			{LocalizationKey.POPUP_TAP_SCREEN_PAD, "Tap the ground to move your character. Try reaching the blinking area by tapping the ground within it!"},
			{LocalizationKey.POPUP_POTINS, "These are your potions and bombs, tap them to use them.\nRefill them at the yellow markers on the map." },
			{LocalizationKey.POPUP_POTINS_PAD, "These are your potions and bombs, <use> them to use them.\nRefill them at the yellow markers on the map."},
			{LocalizationKey.POPUP_PURCHASE_INGAME, "Welcome to the shop! You can enhance your equipment here by buying certain enhancements for it. "+
				"Tap the chosen item to view it��s stats, tap the green price button to purchase a desired item. Try buying the sword now." },
			{LocalizationKey.POPUP_PURCHASE_INGAME_PAD, "Welcome to the shop! You can enhance your equipment here by buying certain enhancements for it. "+
				"Tap the chosen item to view it��s stats, tap the green price button to purchase a desired item. Try buying the sword now."},
			{LocalizationKey.POPUP_UPGRADE, "Tap (+) icon to upgrade skill."},
			{LocalizationKey.POPUP_UPGRADE_PAD, "Tap (+) icon to upgrade skill."},
			{LocalizationKey.POPUP_AUTH_CHECKING, "Authorizing device..."},
			{LocalizationKey.POPUP_AUTH_FAILED, "Authorization failed. Please check your internet connection."},
			{LocalizationKey.POPUP_AUTH_NOTAUTH, "Your device UUID has not been authorized yet!"},
			{LocalizationKey.POPUP_GO_TO_SHOP, "You need to unlock characters to access them."},
			{LocalizationKey.POPUP_ID_CONFLICT, "ID conflict, you cannot use multiple devices simultaneously."},
			{LocalizationKey.POPUP_BUTTON_OK, "OK"},
			{LocalizationKey.POPUP_BUTTON_QUIT, "Quit"},
			{LocalizationKey.POPUP_BUTTON_RETRY, "Retry"},
			{LocalizationKey.POPUP_BUTTON_CANCEL, "Cancel"},
			{LocalizationKey.POPUP_BUTTON_CLOSE, "Close"},
			{LocalizationKey.POPUP_BUTTON_CHANGE_MODE, "Change Mode"},
			{LocalizationKey.POPUP_BUTTON_KEEP_SEARCHING, "Keep searching.."},
			{LocalizationKey.POPUP_BUTTON_YES, "Yes"},
			{LocalizationKey.POPUP_BUTTON_NO, "No"},
			{LocalizationKey.POPUP_BUTTON_UPDATE_PLAY_GAMES, "Play Store"},
			{LocalizationKey.POPUP_BUTTON_SHOP, "Shop"},
			{LocalizationKey.POPUP_BUTTON_OFFLINE, "Offline"},
			{LocalizationKey.HUD_CAPTURING,"Capturing..."},
			{LocalizationKey.HUD_NEUTRALISING,"Neutralising..."},
			{LocalizationKey.HUD_INTEL_STOLEN, "has stolen Intel!"},
			{LocalizationKey.HUD_INTEL_CAPTURED, "has captured Intel!"},
			{LocalizationKey.HUD_CONQUEST_CAPTURED, "has captured Control Point!"},
			{LocalizationKey.HUD_BOUNTY_HUNTING_END, "has won Bounty Hunting!"},
			{LocalizationKey.HUD_PLAYER_LEFT, "has left the game!"},
			{LocalizationKey.HUD_PLAYER_RECONNECT, "has reconnected to the game!"},
			{LocalizationKey.HUD_SELECT_TARGET, "Please select target\n(tap item icon to cancel)"},
			{LocalizationKey.HUD_SILENCED, "You are silenced or stunned!"},
			{LocalizationKey.HUD_NOT_ENOUGH_MANA, "You have not enough mana to use "},
			{LocalizationKey.HUD_NOT_ENOUGH_LEADERSHIP, "You have not enough leadership to use "},
			{LocalizationKey.HUD_NOT_ENOUGH_FOCUS, "You have not enough focus to use "},
			{LocalizationKey.HUD_NOT_ENOUGH_STAMINA, "You have not enough stamina to use "},
			{LocalizationKey.HUD_NOT_ENOUGH_RAGE, "You have not enough Rage to use "},
			{LocalizationKey.HUD_MINIONS_SPAWNING, "Minions spawning in"},
			{LocalizationKey.HUD_GAME_STARTS, "Game starts in"},
			{LocalizationKey.HUD_PAD_SELECT_TARGET, "Use (X) to autocast skill,\nor use Analog Sticks to select the skill direction,\nand execute them with [RT]"},
			{LocalizationKey.MENU_MATCHMAKING_SEARCHING, "Searching for a match..." },
			{LocalizationKey.MENU_MATCHMAKING_ETA, "ETA:" },
			{LocalizationKey.MENU_MATCHMAKING_WAITING, "You are waiting for more people to enter the game..." },
			{LocalizationKey.MENU_MATCHMAKING_WAITING_TIME, "Waiting time:" },
			{LocalizationKey.MENU_MATCHMAKING_EXTENDING, "Extending search for a match..." },
			{LocalizationKey.MENU_MATCHMAKING_SERVER_FULL, "All servers are full at the moment..." },
			{LocalizationKey.MENU_MATCHMAKING_QUEUE, "Your place in queue:" },
			{LocalizationKey.INVENTORY_WEIGHT_LIGHT, "Light"}, 
			{LocalizationKey.INVENTORY_WEIGHT_MEDIUM, "Medium" },
			{LocalizationKey.INVENTORY_WEIGHT_HEAVY, "Heavy" },
			{LocalizationKey.INVENTORY_WEIGHT_LIGHT_N_MEDIUM, "Light/Medium"},
			{LocalizationKey.INVENTORY_WEIGHT_MEDIUM_N_HEAVY, "Medium/Heavy" },
			{LocalizationKey.INVENTORY_TIER0, "Common" },
			{LocalizationKey.INVENTORY_TIER1, "Rare" },
			{LocalizationKey.INVENTORY_TIER2, "Epic" },
			{LocalizationKey.INVENTORY_TIER3, "Legendary" },
			{LocalizationKey.POPUP_NO_PREFS_IN_ONLINE_MODE, "An internet connection is required to activate the game.\nPlease re-start the application." },
			{LocalizationKey.POPUP_GAMECENTER_LOGIN_LEVELUP, "You just gained a level.\nDo you want to log into Game Center to gain access to additional game features?"},
			{LocalizationKey.POPUP_CONNECTING_GAMECENTER, "Connecting to Game Center..." },
			{LocalizationKey.POPUP_DOWNLOAD_FAIL, "Failed to dowanlod base game files.\nPlease connect device to internet to download them."},
			{LocalizationKey.GOOGLEPLAYSERV_LOGIN_FAIL, "Google Play Game Services login failed.\nThe game will use your local account."},
			{LocalizationKey.GOOGLEPLAYSERV_LOGIN_FAIL_TRY, "Google Play Game Services login failed.\nPlease try again later."},
			{LocalizationKey.CHARACTER_STATS,"CHARACTER STATS"},
			{LocalizationKey.CHARACTER_ART,"CHARACTER ART"},
			{LocalizationKey.POPUP_GAMESERVICES_LOGIN_LEVELUP, "You just gained a level.\nDo you want to log into Google Play Game Services to gain access to additional game features?"},
			{LocalizationKey.POPUP_CONNECTING_GAMESERVICES, "Connecting to Google Play Game Services..."},
			{LocalizationKey.POPUP_GAMESERVICES_OVERRIDE, "Creating a Google Play Game Services account will save your progress.\nLogging into an existing account will override local data.\nDo you want to continue?"},
			{LocalizationKey.CHARACTER_MODEL,"CHARACTER MODEL"},
			{LocalizationKey.SHOP_PURCHASING, "Purchasing..." },
			{LocalizationKey.SHOP_REFRESHING, "Refreshing..." },
			{LocalizationKey.SHOP_REFRESHING_FAILED, "Refreshing failed" },
			{LocalizationKey.SHOP_REFRESHING_HEROES, "Refreshing heroes..." },
			{LocalizationKey.SHOP_REFRESHING_ITEMS, "Refreshing items..." },
			{LocalizationKey.SHOP_X_OF_Y, " of " },
			{LocalizationKey.SHOP_TRANSACTION_SUCCESS, "Transaction Success!" },
			{LocalizationKey.SHOP_TRANSACTION_FAILED, "Transaction Failed!\n" },
			{LocalizationKey.SHOP_NOT_ENOUGH_REAGENTS, "You don't have enough reagents!" },
			{LocalizationKey.SHOP_NOT_ENOUGH_REAGENTS_CASH, "You don't have enough reagents!\nDo You want to buy it real money?" },
			{LocalizationKey.SHOP_PURCHASE, "Purchase" },
			{LocalizationKey.SHOP_FOR, "for:" },
			{LocalizationKey.STATS_VISIBILITY_RANGE, "Visibility Range" },
			{LocalizationKey.SHOP_OUTDATED_PLAY_GAMES, "You need to be logged to updated Google Play Games app before making any purchases." },
			{LocalizationKey.STATS_CHANCE_TO_BE_SEEN, "Chance to be seen" },
			{LocalizationKey.TeamEast, "Team East" },
			{LocalizationKey.TeamWest, "Team West" },
			{LocalizationKey.EMPTY_SLOT, "(EMPTY)" },
			{LocalizationKey.Medium, "Medium" },
			{LocalizationKey.Hard, "Hard" },
			{LocalizationKey.PER_LEVEL, " per level" },
			{LocalizationKey.INVENTORY_EXPANDER, "Inventory Expander!" },
			{LocalizationKey.TRANSACTION_START_FAILED, "Transaction start failed." },
			{LocalizationKey.PURCHASE_WAS_INTERRUPTED, "Purchase was interrupted. Try again." },
			{LocalizationKey.PRODUCT_TYPE_IS_INCORRECT, "Product type is incorrect." },
			{LocalizationKey.TRANSACTION_FAILED_WRONG_USER, "Transaction faild. Wrong user." },
			{LocalizationKey.NOT_ENOUGH_SPACE_INVENTORY, "You don't have enough space in the inventory." },
			{LocalizationKey.ALREADY_OWN_THIS_PRODUCT, "You already own this product." },
			{LocalizationKey.YOU_HAVE_REACHED_MAX_INV, "You have reached maximum inventory size." },
			{LocalizationKey.UNEXPECTED_ERROR, "Unexpected error occurred." },
			{LocalizationKey.CANT_CONNECT_TO_DB, "Can't connect to the database.\nPlease check your internet connection and try again." },
			{LocalizationKey.UNIFNISHED_TRANSACTION_ON_OTHER_DEVICE, "You have an unfinished transaction on another device. To finish the pending transaction login to the device you started it on. If you think this is an error please contact support - support@game-support.example." },
			{LocalizationKey.YOU_DONT_OWN, "You don't own " },
			{LocalizationKey.STILL_WANT_TO_CONTINUE, "Do you still want to continue?" },
			{LocalizationKey.BUY_INVENTORY_EXPANDER, "Buy an inventory expander or rearange your inventory." },
			{LocalizationKey.RESTORING, "Restoring..." },
			{LocalizationKey.RESTORED, "Restored " },
			{LocalizationKey.RESTORE_SUCCESS, "Restore success!" },
			{LocalizationKey.RESTORE_FAILED, "Restore failed!" },
			{LocalizationKey.ERROR_WHEN_PURCHASING, "Error when purchasing" },
			{LocalizationKey.RESTORE_TRANSACTION, "Do you want to restore your transactions?" },
			{LocalizationKey.NO_TRANSACTIONS_TO_RESTORE, "No transactions to restore" },
			{LocalizationKey.EQUIPMENT_PAGE, "Equipment Page" },
			{LocalizationKey.SKILLS, "Skills" },
			{LocalizationKey.PASSIVE, "Passive" },
			{LocalizationKey.REAGENTS, "Reagents" },
			{LocalizationKey.POPUP_CONNECTING_GC, "Connecting to Game Center..." },
			{LocalizationKey.POPUP_GAMECENTER_OVERRIDE, "Creating a Game Center account will save your progress.\nLogging into an existing account will override local data.\nDo you want to continue?" },
			{LocalizationKey.SHOP_COULDNT_COMPLETE_PURCHASE, "Couldn't complete purchase. Please try again." },
			{LocalizationKey.UNFINISHED_TRANSACTION_POPUP, "You have an unfinished transaction on another device, please finish the pending transaction on your other device. Alternatively please contact support - support@game-support.example." },
			{LocalizationKey.POPUP_SESSION_EXPIRED, "You have been disconnected!" },
			{LocalizationKey.UNFINISHED_TRANSACTION_REOPEN_APP_POPUP, "You have an unfinished transaction, please reopen the application to redeem the product. Alternatively please contact support - support@game-support.example." },
			{LocalizationKey.TRANSACTION_AWAITING_CONFIRMATION, "Transaction is awaiting confirmation from iTunes Store." },
			{LocalizationKey.ERROR_FINISHING_TRANSACTION, "Something went wrong with finishing your transaction.\nPlease contact support - support@game-support.example." },
			{LocalizationKey.TRANSACTION_IS_PENDING, "Transaction is pending." },
			{LocalizationKey.TRANSACTION_CANCELED, "Transaction cancelled." },
			{LocalizationKey.ERROR_WHEN_RESTORING_ITEMS, "Error when adding restored items. \nPlease try again or contact with support - support@game-support.example." },
			{LocalizationKey.NOT_SUPPORTED_PLATFORM, "Not Supported platform!" },
			{LocalizationKey.NOT_IMPLEMENTED_PLATFORM, "Not Implemented platform!" },
			{LocalizationKey.NO_ONE_IS_TARGETED, "No one is targeted!" },
			{LocalizationKey.YOU_CANNOT_TARGET_ENEMY, "You cannot target your enemy!" },
			{LocalizationKey.YOU_CANNOT_TARGET_ALLY, "You cannot target your ally!" },
			{LocalizationKey.YOU_HAVE_TO_DRAW_LINE_FIRST, "You have to draw line first!" },
			{LocalizationKey.YOU_HAVE_NOT_ENOUGH_MANA, "You have not enough mana points" },
			{LocalizationKey.YOU_HAVE_NOT_ENOUGH_LEADERSHIP, "You have not enough leadership points" },
			{LocalizationKey.YOU_HAVE_NOT_ENOUGH_FOCUS, "You have not enough focus points" },
			{LocalizationKey.YOU_HAVE_NOT_ENOUGH_STAMINA, "You have not enough stamina points" },
			{LocalizationKey.LAST_SALVAGE_NOT_RECIEVED, "Salvaging last item, please wait." },
			{LocalizationKey.RECIEVED_BACK_LAST_ITEM, "Couldn't salvage the item. It has been placed back in the inventory." },
			{LocalizationKey.POPUP_BUTTON_RECONNECT, "Reconnect" },
			{LocalizationKey.POPUP_ASSETS_REDOWNLOAD, "Switching to this quality will result in assets redownload.\nDo you want to proceed?" },
			{LocalizationKey.POPUP_LOADING, "Loading..." },
			{LocalizationKey.WAITING_FOR,"Waiting for" },
			{LocalizationKey.PLAYER,"player" },
			{LocalizationKey.PLAYERS,"players" },
			{LocalizationKey.PAYMENT_VERIFICATION_FAILED, "Payment verification failed. Please restart application to retry transaction." },
			{LocalizationKey.TRANSACTION_RECOVERY_FAILED,"Some of the transactions did not recover properly, please restart the game" },
			{LocalizationKey.TRANSACTION_FAILED, "Purchase failed. Please try again." },
			{LocalizationKey.AUTHORIZATING_CODE, "Authorizing code..." },
			{LocalizationKey.REEDEM_CODE_SUCCESS, "Redeeming code success" },
			{LocalizationKey.REEDEM_CODE_FAILED, "Redeeming code failed!" },
			{LocalizationKey.POPUP_LOBBY_SELECT_HERO, "Please select your hero and then press start to confirm your selection" },
			{LocalizationKey.REEDEM_CODE_INVALID, "Code is invalid" },
			{LocalizationKey.REEDEM_CODE_EXPIRED, "Code expired" },
			{LocalizationKey.REEDEM_CODE_USED, "Code used" },
			{LocalizationKey.REEDEM_CODE_SOME_ITEMS_ALREADY_USED, "Some items already used" },
			{LocalizationKey.POPUP_USERNAME_NULL_OR_EMPTY, "Your name is empty!" },
			{LocalizationKey.POPUP_USERNAME_TOO_LONG, "Your name is too long!" },
			{LocalizationKey.POPUP_USERNAME_TOO_SHORT, "Your name is too short!" },
			{LocalizationKey.POPUP_GAMECENTER_ACCOUNT_CONFLICT, "You are logged in to a new Game Center profile.\nDo you want to create a new game account\nor switch to your current one?"},
			{LocalizationKey.POPUP_GAMESERVICES_ACCOUNT_CONFLICT, "You are logged in to a new Game Services profile.\nDo you want to create a new game account\nor switch to your current one?"},
			{LocalizationKey.TUTORIAL_ADRESS, "http://youtube.com/watch?v=8TJwD0wg720" },
			{LocalizationKey.ONLINE, "ONLINE" },
			{LocalizationKey.OFFLINE, "OFFLINE" },
			{LocalizationKey.INGAME, "IN GAME" },
			{LocalizationKey.MANA_POINTS, "Mana Points" },
			{LocalizationKey.STAMINA_POINTS, "Stamina Points" },
			{LocalizationKey.FOCUS_POINTS, "Focus Points" },
			{LocalizationKey.MANAREGEN_POINTS, "Mana Regen/sec" },
			{LocalizationKey.STAMINAREGEN_POINTS, "Stamina Regen/sec" },
			{LocalizationKey.FOCUSREGEN_POINTS, "Focus Regen/sec" },
			{LocalizationKey.PARTY_CANCELED, "Party has been canceled" },
			{LocalizationKey.POPUP_WELCOME, "Welcome to The Witcher Battle Arena gameplay tutorial! These instructions will get you through the game basics, teaching you how to play the game. Hone the skills learned here and you'll become a master of the arena in no time!" },
			{LocalizationKey.POPUP_WELCOME_PAD, "Welcome to The Witcher Battle Arena gameplay tutorial! These instructions will get you through the game basics, teaching you how to play the game. Hone the skills learned here and you'll become a master of the arena in no time!" },
			{LocalizationKey.POPUP_GAME_GOAL, "To win the game you need to deplete enemy team's points pool. Every captured conquest point will decrease it's amount every few seconds. The more conquest points you control, the more points they will lose. Just remember that it works the same for enemy team as well! Try following your teammates now, time to clash with the other team!" },
			{LocalizationKey.POPUP_GAME_GOAL_PAD, "To win the game you need to deplete enemy team's points pool. Every captured conquest point will decrease it's amount every few seconds. The more conquest points you control, the more points they will lose. Just remember that it works the same for enemy team as well! Try following your teammates now, time to clash with the other team!" },
			{LocalizationKey.POPUP_FIRST_EXPERIENCE, "Nice fight. This was your first combat experience. If you're out of your consumables remember that you can refill them in certain points on the arena, they are marked on the map. With that, you just got everything covered to play the game. Good luck!" },
			{LocalizationKey.POPUP_FIRST_EXPERIENCE_PAD, "Nice fight. This was your first combat experience. If you're out of your consumables remember that you can refill them in certain points on the arena, they are marked on the map. With that, you just got everything covered to play the game. Good luck!" },
			{LocalizationKey.POPUP_LEVELUP_SKILL, "Tap the blinking plus icon, to level up your skill. Throughout the game you will be able to select those every time you gain a level. Remember to keep the track of any unspent points!" },
			{LocalizationKey.POPUP_LEVELUP_SKILL_PAD, "Tap the blinking plus icon, to level up your skill. Throughout the game you will be able to select those every time you gain a level. Remember to keep the track of any unspent points!" },
			{LocalizationKey.POPUP_ENEMY_NEAR, "Look out, the enemy draws near! Whenever you want to attack them, just tap them and your character will follow, and strike them on their own! For now though, try using your skills and consumables to gain advantage in combat." },
			{LocalizationKey.POPUP_ENEMY_NEAR_PAD, "Look out, the enemy draws near! Whenever you want to attack them, just tap them and your character will follow, and strike them on their own! For now though, try using your skills and consumables to gain advantage in combat." },
			{LocalizationKey.POPUP_HOLD_SKILL, "Now that you've obtained a skill, you can learn how does it work by reading it's tooltip.  Touch and hold a skill icon to read it's description." },
			{LocalizationKey.POPUP_HOLD_SKILL_PAD, "Now that you've obtained a skill, you can learn how does it work by reading it's tooltip.  Touch and hold a skill icon to read it's description." },
			{LocalizationKey.POPUP_UNLOCKED_CAMERA, "If you prefer to, you can play with unlocked camera. It gives you a better grasp of the situation. Tap the button to unlock the camera, tap it again to lock it back." },
			{LocalizationKey.POPUP_UNLOCKED_CAMERA_PAD, "If you prefer to, you can play with unlocked camera. It gives you a better grasp of the situation. Tap the button to unlock the camera, tap it again to lock it back." },
			{LocalizationKey.POPUP_LOOK_AT_MAP, "Take a look at the map. It shows the placement of your enemies and various points of interests, like spawn and conquest points." },
			{LocalizationKey.POPUP_LOOK_AT_MAP_PAD, "Take a look at the map. It shows the placement of your enemies and various points of interests, like spawn and conquest points." },
			{LocalizationKey.POPUP_ON_DEATH, "You were bested. Now you need to wait for a few seconds until you'll get resurrected. You've got nothing to do anyway, so check out the shop in the meantime. Remember that you can access the shop whenever you're dead or on your fountain." },
			{LocalizationKey.POPUP_ON_DEATH_LIGHTNING, "How unfortunate! You were just struck by lightning and you died! It totally wasn��t schemed. Now you need to wait for a few seconds until you��ll get resurrected. You��ve got nothing to do anyway, so check out the shop in the meantime. Remember that you can access the shop whenever you��re dead or on your fountain." },
			{LocalizationKey.NO_FRIENDS_ONLINE, "No friends online" },
			{LocalizationKey.HUD_CAMERA_LOCKED,"Camera is now in a locked mode" },
			{LocalizationKey.HUD_CAMERA_FREE, "Camera is now in a free mode\nYou can move it around with you finger" },
			{LocalizationKey.NO_FRIENDS_IN_PARTY, "No friends in party" },
			{LocalizationKey.NO_FRIENDS_IN_GAME, "No friends in game" },
			{LocalizationKey.MUST_WAIT_BEFORE_NEW_GAME,"You must wait few seconds before starting new game." },
			{LocalizationKey.POPUP_DO_YOU_WANT_TO_REMOVE_FRIEND, "Do you want to remove friend:" },
			{LocalizationKey.SEARCH_FOR_PLAYERS, "SEARCH FOR PLAYERS" },
			{LocalizationKey.POPUP_CANT_CHANGE_LANGUAGE_OFFLINE, "You can't switch to this language in offline mode." },
			{LocalizationKey.HUD_PING, "Tap a target to ping" },
			{LocalizationKey.SEARCH_FOR_FRIEND, "Search for friend" },
			{LocalizationKey.COULDNT_FIND_PLAYER, "Couldn't find any matching players" },
			{LocalizationKey.FRIENDS_LIST_IS_EMPTY, "Your friends list is empty" },
			{LocalizationKey.NO_PENDING_INVITES, "No pending invites" },
			{LocalizationKey.ADD_TO_FRIENDS_LIST, "Add to friends list" },
			{LocalizationKey.INVITE_PENDING, "INVITE PENDING" },
			{LocalizationKey.START_PVP_GAME, "START PVP GAME" },
			{LocalizationKey.START_COOP_GAME, "START COOP GAME" },
			{LocalizationKey.CAN_INVITE_ONLY_2_PLAYERS, "You can invite only two players to party" },
			{LocalizationKey.CANNOT_HAVE_MORE_CONTACTS, "You cannot have more than" },
			{LocalizationKey.CONTACTS, "contacts" },
			{LocalizationKey.LOADING_FIRENDS, "Loading friends list" },
			{LocalizationKey.SHARING, "Sharing..." },
			{LocalizationKey.REWARDS_SHARED, "Your rewards have been shared!" },
			{LocalizationKey.SEE_MY_REWARDS, "See my rewards!" },
			{LocalizationKey.DO_YOU_LIKE_GAME, "Do you like this game?" },
			{LocalizationKey.PLEASE_REVIEW, "Please review the game if you do!" },
			{LocalizationKey.ERROR_TRYAGAIN, "An error occured. Please try again later." },
			{LocalizationKey.SCORES_SHARED, "Your scores have been shared!" },
			{LocalizationKey.FRIENDS_INVITED, "Your friends have been invited!" },
			{LocalizationKey.FACEBOOK_INVITE_TITLE, "Invite your friends!" },
			{LocalizationKey.FACEBOOK_INVITE_MESSAGE, "Play with me!" },
			{LocalizationKey.POPUP_TUTORIAL_WIN_GAME, "You��ve just won your first match. In few seconds you�ll see the summary screen and rewards interface. Check the CHARACTERS menu to spend the proficiency points to customize your character and equip items you��ve obtained!" },
			{LocalizationKey.ACCOUNT_STATS_ACCOUNT_CREATED, "Account Created" },
			{LocalizationKey.ACCOUNT_STATS_TIME_PLAYED, "Time Played" },
			{LocalizationKey.ACCOUNT_STATS_TIME_PLAYED_VALUE, "{0}h {1}m" },
			{LocalizationKey.ACCOUNT_STATS_FAVORITE_CHARACTER, "Favorite Character" },
			{LocalizationKey.ACCOUNT_STATS_FAVORITE_CLASS, "Favorite Class" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_MATCHES_IN_MAP, "Total Matches in {0}" },
			{LocalizationKey.ACCOUNT_STATS_MATCHES_AS_CHARACTER, "Matches as {0}" },
			{LocalizationKey.ACCOUNT_STATS_KILLS_AS_CHARACTER, "Kills as {0}" },
			{LocalizationKey.ACCOUNT_STATS_DEATHS_AS_CHARACTER, "Deaths as {0}" },
			{LocalizationKey.ACCOUNT_STATS_WINS_AS_CHARACTER, "Wins as {0}" },
			{LocalizationKey.ACCOUNT_STATS_LOSES_AS_CHARACTER, "Loses as {0}" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_MATCHES, "Total Matches" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_KILLS, "Total Kills" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_DEATHS, "Total Deaths" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_WINS, "Total Wins" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_LOSES, "Total Loses" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_EXPERIENCE, "Total Experience" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_CROWNS_EARNED, "Total Crowns earned" },
			{LocalizationKey.ACCOUNT_STATS_TOTAL_CROWNS_SPENT, "Total Crowns spent" },
			{LocalizationKey.ACCOUNT_TITLE_SUMMARY, "Summary" },
			{LocalizationKey.ACCOUNT_TITLE_MATCH_HISTORY, "Match history" },
			{LocalizationKey.ACCOUNT_TITLE_AVATARS, "Avatars" },
			{LocalizationKey.ACCOUNT_TITLE_COLLECTIONS, "Collections" },
			{LocalizationKey.ACCOUNT_AVATRA_RANK_ANY, "Any rank" },
			{LocalizationKey.ACCOUNT_AVATRA_RANK_LVL, "Rank {0}" },
			{LocalizationKey.ACCOUNT_AVATRA_REQUIREMENTS, "Requirements" },
			{LocalizationKey.DAILY_DAY1, "Day 1" },
			{LocalizationKey.DAILY_DAY2, "Day 2" },
			{LocalizationKey.DAILY_DAY3, "Day 3" },
			{LocalizationKey.DAILY_DAY4, "Day 4" },
			{LocalizationKey.DAILY_DAY5, "Day 5" },
			{LocalizationKey.DAILY_DAY6, "Day 6" },
			{LocalizationKey.DAILY_DAY7, "Day 7+" },
			{LocalizationKey.SEE_MY_SCORES, "See my scores!" },
			{LocalizationKey.NOTIFICATION_DAILY, "Log in and claim your daily reward! Get free {0} crowns and {1} more rewards for the first win of the day!" },
			{LocalizationKey.NOTIFICATION_WEEKLY, "Miss the arena? Log in and join the fight once more!" },
			{LocalizationKey.SEE_MY_PROFILE ,"See my profile!" },
			{LocalizationKey.PROFILE_SHARED , "Your profile has been shared!" },
			{LocalizationKey.POPUP_POWERUP, "Noticed this shiny thing on the ground? It's one of the animal spirits. Walk through them to obtain a buff that will help you in battle for a short time!" },
			{LocalizationKey.POPUP_POWERUP_PAD, "Noticed this shiny thing on the ground? It's one of the animal spirits. Walk through them to obtain a buff that will help you in battle for a short time!" },
			{LocalizationKey.ACCOUNT_COllECTION_PROGRESS, "Collection progress" },
			{LocalizationKey.COULDNT_FIND_USER , "Could not find user" },
			{LocalizationKey.RANK_UP ,"You've just earned a rank up! Tap your profile icon to open up account summary, where you can change your avatar, view match history and go through your statistics." },
			{LocalizationKey.POPUP_DISCONNECT_DUE_TO_INACTIVITY,"You will be disconnected due to inactivity in {0} seconds" },
			{LocalizationKey.RANKED_GAME, "Ranked" },
			{LocalizationKey.NON_RANKED_GAME, "PVP" },
			{LocalizationKey.PRACTICE_GAME, "Practice" },
			{LocalizationKey.COULDNT_FIND_PLAYERS_WITH_RANK, "Couldn't find players with selected rank" },
			{LocalizationKey.FIRST_TO_ACHIEVE_RANK, "First to achieve rank " },
			{LocalizationKey.POPUP_WELCOME_DEATHMATCH, "This game mode is slightly different than usual conquest mode. The only thing you�ll need to focus on is to stay alive and kill as many enemies as possible. First team to reach the 20 kills count will win!" },
			{LocalizationKey.YOUR_RANK_WITH_FRIENDS, "Your rank compared to your friends" },
			{LocalizationKey.PVP_UNRANKED_GAME, "PvP Unranked" },
			{LocalizationKey.Easy, "Easy" },
			{LocalizationKey.COOP, "COOP"},
		};

		/// <summary>
		/// Returned by both lookup overloads while dummy mode is on.
		/// </summary>
		public static readonly string DummyText = "Dummy text";

		/// <summary>
		/// Maps each LocalizationKey to its enum name, which is the string id used to query
		/// dfLanguageManager. The static constructor fills it.
		/// </summary>
		public static Dictionary<LocalizationKey, string> keysStrings = new Dictionary<LocalizationKey, string>();

		/// <summary>
		/// Counts the dfLanguageManager instances that have reported back in the forced path. It is
		/// reset to zero when LanguageLoaded fires.
		/// </summary>
		private int _dfLangManagerCount;

		/// <summary>
		/// Runs once before any static member is used, so keysStrings is complete before the first
		/// lookup.
		/// </summary>
		static LanguageManager()
		{
			Array values = Enum.GetValues(typeof(LocalizationKey));
			foreach (object val in values)
			{
				// Stores each enum name as text. For example, POPUP_BUTTON_OK maps to
				// "POPUP_BUTTON_OK".
				keysStrings.Add((LocalizationKey)val, val.ToString());
			}
		}
			
		/// <summary>
		/// Resolves a key in this order: dummy text, then the loaded language file, then
		/// hardcodedStrings, then the enum name itself. Unlike the string overload, it does not
		/// check for a None language code.
		/// </summary>
		public static string GetLocalizedString(LocalizationKey key)
		{
			if (_useDummyText)
				return DummyText;
				
			// Looks up the enum name as the file key. keysStrings holds every enum value, so the
			// indexer finds every key.
			var localization = dfLanguageManager.GetValue(keysStrings[key]);

			// TryGetValue is evaluated only when the file gave no text. On failure it leaves
			// localization null, and the enum name is used instead. For example, a key missing
			// from both sources comes back as its own name.
			if (localization.IsEmptyOrNull() && !hardcodedStrings.TryGetValue(key, out localization))
			{
				localization = key.ToString();
			}

			return localization;
		}

		/// <summary>
		/// Looks up a free-form key, such as "FooHeroName" built by the Localize helpers. It reads
		/// instance, so the singleton must exist.
		/// </summary>
		public static string GetLocalizedString(string key)
		{
			if (_useDummyText)
				return DummyText;

			// With no language chosen, the key itself is returned unchanged.
			if (instance._languageCode == dfLanguageCode.None)
				return key;
			
			// A value found in the file is returned as it is.
			var localization = dfLanguageManager.GetValue(key);
			if (!localization.IsEmptyOrNull()) return localization;

			// Reverse search: finds the LocalizationKey whose enum name equals the text, so that
			// its English fallback can be used. When nothing matches, FirstOrDefault gives a
			// default pair, and its Key is the enum's default value.
			var localizationKey = keysStrings.FirstOrDefault(s => s.Value == key).Key;
			// When the reverse search yields None, the method returns null rather than the key.
			// Callers then receive null for names that are neither in the file nor in the enum.
			if (localizationKey == LocalizationKey.None) return null;
			// Fallback English text. If the entry is empty, the method falls back to the key.
			localization = hardcodedStrings[localizationKey];
			return localization.IsEmptyOrNull() ? key : localization;
		}

		/// <summary>
		/// Copies the inspector's dummy-text choice into the static field after the base singleton
		/// setup.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			// The static lookups cannot read the instance field directly while they may run, so
			// the value is mirrored into the static field here.
			_useDummyText = UseDummyText;
		}

		// Use this for initialization
		public void Start()
		{
			// ExplicitCapture keeps only the named groups, so the inner unnamed (\w) and (\d)
			// groups capture nothing.
			var regexOptions = RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant;
			// Matches "$" followed by word characters, for example "$3" or "$Fire". Digits are
			// word characters, so this pattern also matches every "$<number>".
			LocalizationDescriptionsRegex = new Regex(@"\$(?<descNumLocKey>(\w)+)", regexOptions);
			// Matches "$" followed by digits only, for example "$12".
			LocalizationCommonRegex = new Regex(@"\$(?<commonLocKey>(\d)+)", regexOptions);
		}

		/// <summary>
		/// Entry point for loading a language. With forceLoad, the given code is used directly and
		/// only the forced callback runs. Without it, the code argument is ignored and InitLanguage
		/// picks the code. Both arguments are saved first so that failure callbacks can call this
		/// method again with the same arguments.
		/// </summary>
		public void LoadLanguage(bool forceLoad = false, dfLanguageCode code = dfLanguageCode.EN)
		{
			// Read by the download callbacks when they retry.
			currentForceLoad = forceLoad;
			currentLanguageCode = code;

			// Forced path: sets the file name and code from the argument, for example code RU
			// gives "RU.csv". It asks for the file with a daily cache type, and
			// OnForceLocalizationDownload handles the result.
			if(forceLoad)
			{
				LanguageFileName = code + LanguageFileNameExt;
				_languageCode = code;
				FileDownloader.instance.DownloadFile(UpdateManager.baseDataUrl + LanguageFileServerPath + LanguageFileName, OnForceLocalizationDownload, (int)CacheType.DailyChange);
			}
            else
            {
                // Sets _languageCode and LanguageFileName, which the cache lookups below depend
                // on. This call must come before them.
                InitLanguage();
                if (LoadLanguages)
                {
                    // Offline: no download. The cached text, if any, becomes the common text, and
                    // all three loaded flags are set at once. The cached text is not handed to
                    // dfLanguageManager here.
                    if (NetworkManager.isOfflineMode)
                    {
                        // The cache key is the file name, for example "EN.csv". It is written by
                        // OnFileDownload after a successful download.
                        if(GalmetecPrefs.HasKey(LanguageFileName))
                        {
                            var cached = GalmetecPrefs.GetString(LanguageFileName);
                            if (!cached.IsEmptyOrNull())
                            {
                                _commonLocalizationText = cached;
                            }
                        }
                        // Marks loading complete whether or not a cache existed.
                        AllFilesLoaded();
                    }
                    else
                    {
                        // Online: a cached copy, if present, is applied to every dfLanguageManager
                        // in the scene right away, before the fresh download finishes.
                        if (GalmetecPrefs.HasKey(LanguageFileName))
                        {
                            var cached = GalmetecPrefs.GetString(LanguageFileName);
                            if (!cached.IsEmptyOrNull())
                            {
                                _commonLocalizationText = cached;
                                // FindObjectsOfType returns only active objects present at this
                                // moment. Managers created later do not receive this text.
                                var langManagers = FindObjectsOfType<dfLanguageManager>().ToList();
                                foreach (var langManager in langManagers)
                                {
                                    langManager.LoadLanguage(LanguageCode, _commonLocalizationText);
                                }
                            }
                        }

                        // Two independent downloads. The language list and the language file
                        // complete in whatever order the downloader finishes them.
                        FileDownloader.instance.DownloadFile(UpdateManager.baseDataUrl + LanguageFileServerPath + LanguagesAvailableFilename, OnAvailableLanguagesDownload, (int)CacheType.DailyChange);
                        FileDownloader.instance.DownloadFile(UpdateManager.baseDataUrl + LanguageFileServerPath + LanguageFileName, OnCommonLocalizationDownload, (int)CacheType.DailyChange);
                    }
                }
                else
                {
                    // LoadLanguages is off. The code is None and nothing is loaded, but the flags
                    // are set so that IsFilesLoaded stops blocking.
                    AllFilesLoaded();
                }
            }
		}

		/// <summary>
		/// Sets the three flags that IsFilesLoaded combines. It is called from the offline,
		/// disabled and successful normal download paths, but not from the forced path.
		/// </summary>
		private void AllFilesLoaded()
		{
			_isLanguageFileLoaded = true;
			_isCharactersLanguageFileLoaded = true;
			_isItemsLanguageFileLoaded = true;
		}

		/// <summary>
		/// Returns true once the language, character and item flags are set.
		/// </summary>
		public static bool IsFilesLoaded()
		{
			return _isLanguageFileLoaded && _isCharactersLanguageFileLoaded && _isItemsLanguageFileLoaded;
		}

		/// <summary>
		/// True after AllFilesLoaded or after a forced file has been accepted.
		/// </summary>
		public static bool IsLanguageFileLoaded
		{
			get
			{
				return _isLanguageFileLoaded;
			}
		}

		/// <summary>
		/// Last text accepted from a download or from the cache. It is empty until one of those
		/// paths runs.
		/// </summary>
		public string CommonLocalizationText
		{
			get
			{
				return _commonLocalizationText;
			}
		}

		/// <summary>
		/// The setter changes only the stored code. It does not update LanguageFileName and does
		/// not reload anything.
		/// </summary>
		public dfLanguageCode LanguageCode
		{
			get
			{
				return _languageCode;
			}
			set
			{
				_languageCode = value;
			}
		}

		/// <summary>
		/// Prefix for hero localization data names. Together with a code it forms keys such as
		/// "HeroesEN".
		/// </summary>
		public static string HeroLocalizationFilePrefix
		{
			get
			{
				return _heroLocalizationFilePrefix;
			}
		}

		public static bool IsCharactersLanguageFileLoaded
		{
			get
			{
				return _isCharactersLanguageFileLoaded;
			}
		}

		public static string ItemsLocalizationFilePrefix
		{
			get
			{
				return _itemsLocalizationFilePrefix;
			}
		}

		/// <summary>
		/// For example, with _languageCode EN this gives "HeroesEN".
		/// </summary>
		private string HeroLocDataPlayerPrefKey
		{
			get
			{
				return _heroLocalizationFilePrefix + _languageCode;
			}
		}

		/// <summary>
		/// For example, with LanguageCode DE this gives "ItemsDE".
		/// </summary>
		private string ItemsLocDataPlayerPrefKey
		{
			get
			{
				return _itemsLocalizationFilePrefix + LanguageCode;
			}
		}

		/// <summary>
		/// This is the bare code name, for example "EN". Note that it is not the "EN.csv" key that
		/// the download cache uses.
		/// </summary>
		private string CommonLocDataPlayerPrefKey
		{
			get
			{
				return _languageCode.ToString();
			}
		}
		
		/// <summary>
		/// Replaces both lists with new empty ones. Any other holder of the old list keeps its
		/// contents.
		/// </summary>
		public void ClearLocalizationData()
		{
			HeroTranslations = new List<HeroTranslation>();
			ItemTranslations = new List<ItemTranslation>();
		}

        /// <summary>
        /// Arguments of the last LoadLanguage call, used by the callbacks to retry.
        /// </summary>
        private dfLanguageCode currentLanguageCode;
        private bool currentForceLoad;
        // Set while a corrupted forced file is asked for again, so that it is asked for once.
        private bool redownloadingCorruptedFile;

		/// <summary>
		/// Download callback for the language list. Fresh text is cached under
		/// "LanguagesAvailable". On error, the cached copy is used, or an empty string if there is
		/// none.
		/// </summary>
		private void OnAvailableLanguagesDownload(string url, WWW www)
		{
			var list = string.Empty;
			// A successful download is judged only by the error text being empty; the body is not
			// checked.
			if (www.error.IsEmptyOrNull())
			{
				list = www.text;
				GalmetecPrefs.SetString("LanguagesAvailable", list);
				GalmetecPrefs.Save();
			}
			else
			{
				// Falls back to the list saved by an earlier successful download.
				if (GalmetecPrefs.HasKey("LanguagesAvailable"))
				{
					list = GalmetecPrefs.GetString("LanguagesAvailable");
					Debug.LogError("Couldn't download available translations, loading from cache");
				}
				else
				{
					Debug.LogError("Couldn't download available translations");
				}
			}

			// Replaces the list on every call. It is never appended across calls.
			availableLanguages.Clear();
			// Splits on '\n' only. "EN\nDE" gives ["EN","DE"], but a "\r\n" file leaves a trailing
			// '\r' on each line. An empty list string gives a single empty entry.
			availableLanguages.AddRange(list.Split(new char[] { '\n' }));
		}

		/// <summary>
		/// Normal-path callback for the language file. When OnFileDownload reports usable text, the
		/// three flags are set; otherwise the whole LoadLanguage is run again.
		/// </summary>
		private void OnCommonLocalizationDownload(string url, WWW www)
		{
			if (OnFileDownload(url, www, LanguageFileName))
			{
				// The text is used only for logging here; OnFileDownload has already stored it.
				if (www.text != null)
				{
					// Long files are logged in shortened form. For a 1000-character text this is
					// the first 100 characters, "[...]", then characters 900 to 999.
					if (www.text.Length > 300)
					{
						Debug.LogWarning("Downloaded common localization file:\n" + www.text.Substring(0, 100) + "[...]" + www.text.Substring(www.text.Length - 100));
					}
					else
					{
						Debug.LogWarning("Downloaded common localization file:\n" + www.text);
					}

					// The new text is stored and cached, but this callback does not pass it to the
					// dfLanguageManager instances.
					AllFilesLoaded();
				}
			}
			else
			{
				// No download and no cache. OnFileDownload has set the code to None, and
				// LoadLanguage then re-derives the code and issues both downloads again.
				LoadLanguage(currentForceLoad, currentLanguageCode);
			}
		}

		/// <summary>
		/// Forced-load callback. The text must be longer than 90000 characters to be accepted.
		/// Shorter text, including a cached copy, is treated as corrupted and the load is requested
		/// again once with the same arguments; the server's file changes only daily, so a second
		/// short copy is not loaded.
		/// </summary>
		private void OnForceLocalizationDownload(string url, WWW www)
		{
			// OnFileDownload fills _commonLocalizationText from the download or the cache, and the
			// size check below judges that text.
			if (OnFileDownload(url, www, LanguageFileName))
			{
				// Only text longer than 90000 characters is accepted. A cached copy of the same
				// short text fails this check as well.
				if (_commonLocalizationText != null && _commonLocalizationText.Length > 90000)
				{
					if (www.text.Length > 300)
					{
						Debug.LogWarning("Downloaded common localization file:\n" + www.text.Substring(0, 100) + "[...]" + www.text.Substring(www.text.Length - 100));
					}
					else
					{
						Debug.LogWarning("Downloaded common localization file:\n" + www.text);
					}
					
					_isLanguageFileLoaded = true;
					redownloadingCorruptedFile = false;
					// The list must be assigned before the subscriptions, because the completion
					// handler compares its count with this list's Count.
					_localDFLanguageManagers = FindObjectsOfType<dfLanguageManager>().ToList();
					foreach (var languageManager in _localDFLanguageManagers)
					{
						// The handler unsubscribes itself, so each manager is counted once per
						// load.
						languageManager.OnLanguageLoaded += OnLanguageLoadedToDfLanguageManager;
						languageManager.LoadLanguage(LanguageCode, _commonLocalizationText);
					}

					// Runs after every manager has been asked to load, whether or not they have
					// reported back yet.
					PersistentSingleton<InitDataManager>.instance.LoadLocalizationData();
				}
				else if (!redownloadingCorruptedFile)
				{
					// First short result: the flag is set, and the load is requested once more
					// with the saved arguments.
					redownloadingCorruptedFile = true;
					Debug.LogWarning("Language file is corrupted! Redownloading...");
					LoadLanguage(currentForceLoad, currentLanguageCode);
				}
				else
				{
					// Second short result in a row: the flag is cleared so that a later forced
					// load gets its own retry, and nothing is applied.
					redownloadingCorruptedFile = false;
					Debug.LogWarning("Language file is corrupted!");
				}
			}
			else
			{
				// Neither a download nor a cache existed, so the forced load is requested again.
				LoadLanguage(currentForceLoad, currentLanguageCode);
			}
		}

		/// <summary>
		/// Managers targeted by the last forced load. Its Count is the number of reports needed
		/// before LanguageLoaded fires.
		/// </summary>
		List<dfLanguageManager> _localDFLanguageManagers = new List<dfLanguageManager>();
		/// <summary>
		/// Called by each dfLanguageManager when it finishes loading. For example, with three
		/// managers, the third call resets the counter and raises LanguageLoaded.
		/// </summary>
		private void OnLanguageLoadedToDfLanguageManager(dfLanguageCode languageCode, dfLanguageManager languageManager)
		{
			// Unsubscribing keeps a manager that loads again later from adding to the count of a
			// later load.
			languageManager.OnLanguageLoaded -= OnLanguageLoadedToDfLanguageManager;
			_dfLangManagerCount++;

			// Uses >= so the event still fires if the count overshoots the list size.
			if(_dfLangManagerCount >= _localDFLanguageManagers.Count)
			{
				// Resetting before raising the event lets a handler start a new forced load with a
				// fresh count.
				_dfLangManagerCount = 0;
				if(LanguageLoaded != null)
					LanguageLoaded();
			}
		}

		/// <summary>
		/// Returns true when usable text exists. On success the text becomes the common text and is
		/// cached under prefKey. On
		/// failure, a cached copy becomes the common text. With no cache, the language code is
		/// reset to None and false is returned, which makes the callers retry.
		/// </summary>
		private bool OnFileDownload(string url, WWW www, string prefKey)
		{
			// Success is judged by the error text alone; an empty body is still stored and cached.
			if (www.error.IsEmptyOrNull())
			{
				_commonLocalizationText = www.text;
				GalmetecPrefs.SetString(prefKey, www.text);
				GalmetecPrefs.Save();
			}
			else
			{
				// Download failed: a copy saved earlier under the same key, for example "EN.csv",
				// is used instead.
				if (GalmetecPrefs.HasKey(prefKey))
				{
					var cached = GalmetecPrefs.GetString(prefKey);
					_commonLocalizationText = cached;
					Debug.LogWarning("Can't load language" + _languageCode + " from www, loading from cache");
					return true;
				}
				else
				{
					Debug.LogError("Can't load language" + _languageCode + " from www");
					// Clears the code so that the string lookups and Localize helpers treat the
					// game as unlocalized until a retry succeeds.
					_languageCode = dfLanguageCode.None;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only picks the language code; no file is read here.
		/// </summary>
		private void InitLanguage()
		{
			InitLanguageCode();
		}

		/// <summary>
		/// Chooses the code in priority order: disabled gives None; a forced refresh gives the
		/// inspector code; then the saved "ForcedLanguage" preference; then the device language.
		/// </summary>
		private void InitLanguageCode()
		{
			// LanguageFileName then becomes "None.csv", the enum name of None plus the extension.
			if (!LoadLanguages)
			{
				_languageCode = dfLanguageCode.None;
			}
			else if (ForceLanguageRefresh)
			{
				// Uses whatever the inspector set, including None.
				_languageCode = ForcedLanguageCode;
			}
			else if (PlayerPrefs.HasKey("ForcedLanguage"))
			{
				// The saved preference is the enum name as text, for example "DE".
				string languageS = PlayerPrefs.GetString("ForcedLanguage");
				// An empty value or "AUTO" falls back to English rather than to the device
				// language.
				if (languageS.IsEmptyOrNull() || languageS == "AUTO") languageS = "EN";
				// Enum.Parse throws an ArgumentException for a name that is not a dfLanguageCode
				// member.
				var language = (dfLanguageCode)Enum.Parse(typeof(dfLanguageCode), languageS);

				_languageCode = language;
			}
			else
			{
				var systemLanguage = Application.systemLanguage;
				_languageCode = dfLanguageManager.SystemLanguageToLanguageCode(systemLanguage);
			}

			// Records the chosen code so that the inspector shows the result.
			ForcedLanguageCode = _languageCode;
			// For example, code PL gives "PL.csv". This is the download name and the cache key
			// used by LoadLanguage.
			LanguageFileName = _languageCode + LanguageFileNameExt;
		}

		/// <summary>
		/// Returns the font variant for the language. It uses "RU" for Russian and "EU" for every
		/// other language. Candidate fonts must contain that text and have the same second
		/// '-'-separated part as the base font. For example, base "Title-Large-EU" with RU selects
		/// "Title-Large-RU" from the matching list.
		/// </summary>
		public static dfFontBase GetFontForLanguage(dfFontBase baseFont, string atlasName, dfLanguageCode language)
		{
			if (baseFont == null || instance == null || !Application.isPlaying)
				return baseFont;

			// Base font names are expected to have a part after the first '-'; splits[1] is read
			// below.
			var splits = baseFont.name.Split(new char[] { '-' });
			// Every language except RU shares the "EU" set.
			var languageSubstring = "EU";
			if (language == dfLanguageCode.RU)
			{
				languageSubstring = "RU";
			}

			List<dfFont> fonts;
			// Atlas names are tested in this order and the first match wins. A name containing
			// both "Menu" and "HUD" uses the menu fonts.
			if (atlasName.Contains("Menu"))
			{
				fonts = UIMenuLayout.instance.MenuFonts;
			}
			else
			if (atlasName.Contains("Common"))
			{
				fonts = UICommonLayout.instance.CommonFonts;
			}
			else
			if (atlasName.Contains("HUD"))
			{
				fonts = UIGameLayout.instance.HUDFonts;
			}
			else
			if (atlasName.Contains("Updater"))
			{
				fonts = instance.UpdaterFonts;
			}
			else
			{
				return baseFont;
			} 

			// Takes the first font whose name contains the language text and whose second segment
			// matches the base font's.
			var font = fonts.FirstOrDefault(f => f.name.Contains(languageSubstring) && f.name.Split(new char[] { '-' })[1] == splits[1]);
			// With no match, the base font is kept.
			return font ?? baseFont;
		}
		
		/// <summary>
		/// Fills a hero's localized name and description from keys built from its entity name. For
		/// example, "Foo" gives "FooHeroName" and "FooHeroDescription". It then localizes the
		/// hero's skills.
		/// </summary>
		public static void LocalizeHeroInitValues(HeroInitValues heroInitValues)
		{
			if (instance._languageCode == dfLanguageCode.None)
				return;

			// GetLocalizedString(string) may return null here when the key is neither in the file
			// nor an enum name.
			heroInitValues.LocalizedEntityName = GetLocalizedString(heroInitValues.entityName + "HeroName");
			heroInitValues.LocalizedDescription = GetLocalizedString(heroInitValues.entityName + "HeroDescription");
			LocalizeHeroSkills(heroInitValues);
		}

		/// <summary>
		/// Localizes an equipment item by its DefId. Its type and tier enum names are used directly
		/// as keys.
		/// </summary>
		public static void LocalizeOutGameItem(EquipmentItem outGameItem)
		{
			if (instance._languageCode == dfLanguageCode.None)
				return;

			// For example, DefId "Sword1" gives the key "Sword1OutGameItemName".
			outGameItem.LocalizedItemName = GetLocalizedString(outGameItem.DefId + "OutGameItemName");
			outGameItem.LocalizedDescription = GetLocalizedString(outGameItem.DefId + "OutGameItemDescription");
			// Enum names such as the type and tier names are looked up as they are.
			outGameItem.LocalizedItemType = GetLocalizedString(outGameItem.ItemType.ToString());
			outGameItem.LocalizedProficiencyTier = GetLocalizedString(outGameItem.ProficiencyTier.ToString()); 
		}

		/// <summary>
		/// Localizes an in-game item. The keys are the item id's value plus a fixed suffix.
		/// </summary>
		public static void LocalizeInGameItem(Assets._Inventory.New.Item inGameItem)
		{
			if (instance._languageCode == dfLanguageCode.None)
				return;

			// Note the description suffix is "InGameDescription", not "InGameItemDescription".
			inGameItem.Name = GetLocalizedString(inGameItem.Id.Value + "InGameItemName");
			inGameItem.Description = GetLocalizedString(inGameItem.Id.Value + "InGameDescription");
		}
		/// <summary>
		/// The modifier's definition id is itself the lookup key.
		/// </summary>
		public static void LocalizeItemsModifiers(EquipmentItemModifier modifier)
		{
			if (instance._languageCode == dfLanguageCode.None)
				return;

			modifier.Name = GetLocalizedString(modifier.ModifierDefId);
		}

		/// <summary>
		/// Localizes each of the hero's four skills with the same steps: name, description, and
		/// every customization element's description.
		/// </summary>
		private static void LocalizeHeroSkills(HeroInitValues heroInitValues)
		{
			if (instance._languageCode == dfLanguageCode.None)
				return;

			// Heroes not marked as used in game are skipped.
			if (!heroInitValues.isUsedInGame)
				return;

			// Skill data is fetched by name from InitDataManager, and the localized text is
			// written into that shared object.
			var skillData = PersistentSingleton<InitDataManager>.instance.GetSkillByName(heroInitValues.skill1);

			skillData.LocalizedDescription = GetLocalizedString(skillData.skillName + "SkillDescription");
			skillData.LocalizedSkillName = GetLocalizedString(skillData.skillName + "Skill");

			// Each customization's description text is itself used as the lookup key.
			foreach (var customizationElement in skillData.customization)
			{
				customizationElement.LocalizedDescription = GetLocalizedString(customizationElement.description);
			}

			// Second skill, localized the same way as the first.
			skillData = PersistentSingleton<InitDataManager>.instance.GetSkillByName(heroInitValues.skill2);

			skillData.LocalizedDescription = GetLocalizedString(skillData.skillName + "SkillDescription");
			skillData.LocalizedSkillName = GetLocalizedString(skillData.skillName + "Skill");

			foreach (var customizationElement in skillData.customization)
			{
				customizationElement.LocalizedDescription = GetLocalizedString(customizationElement.description);
			}

			skillData = PersistentSingleton<InitDataManager>.instance.GetSkillByName(heroInitValues.skill3);

			skillData.LocalizedDescription = GetLocalizedString(skillData.skillName + "SkillDescription");
			skillData.LocalizedSkillName = GetLocalizedString(skillData.skillName + "Skill");

			foreach (var customizationElement in skillData.customization)
			{
				customizationElement.LocalizedDescription = GetLocalizedString(customizationElement.description);
			}

			skillData = PersistentSingleton<InitDataManager>.instance.GetSkillByName(heroInitValues.skill4);

			skillData.LocalizedDescription = GetLocalizedString(skillData.skillName + "SkillDescription");
			skillData.LocalizedSkillName = GetLocalizedString(skillData.skillName + "Skill");

			foreach (var customizationElement in skillData.customization)
			{
				customizationElement.LocalizedDescription = GetLocalizedString(customizationElement.description);
			}
		}
		
		/// <summary>
		/// Expands the placeholders in a description in two passes. It needs Start to have created
		/// both regexes.
		/// </summary>
		public static string ParseDescription(string description, DescriptionList heroTranslation)
		{
			// First pass: every "$<word>" that parses as a number becomes that entry of the
			// translation's Descriptions. For example, "$2" becomes Descriptions[2].
			var localizedDescriptionNumbers = LocalizeDescription(description, heroTranslation);

			// Second pass: "$<digits>" still present, which comes from inserted texts or from the
			// numeric start of a non-numeric "$word", is looked up as a file key. For example,
			// "$12abc" is left alone by pass one, and here its "$12" becomes the value for key
			// "12".
			var localizedDescription = LocalizeCommonWords(localizedDescriptionNumbers);

			return localizedDescription;
		}

		/// <summary>
		/// Replaces each "$&lt;digits&gt;" with the file's value for those digits. String.Replace
		/// changes every occurrence of the matched text in the working string.
		/// </summary>
		private static string LocalizeCommonWords(string description)
		{
			// Matches are collected from the original text, not from the text after each
			// replacement.
			var regexMatches = LocalizationCommonRegex.Matches(description);

			var localizedDescription = description;
			foreach (Match matchElement in regexMatches)
			{
				// The group holds the digits without the "$". For example, "$7" is looked up as
				// "7".
				localizedDescription = localizedDescription.Replace(matchElement.Value, dfLanguageManager.GetValue(matchElement.Groups[commonLocKey].Value));
			}
			return localizedDescription;
		}

		/// <summary>
		/// Replaces each numeric "$&lt;n&gt;" with heroTranslation.Descriptions[n]. Non-numeric
		/// placeholders stay in the text.
		/// </summary>
		private static string LocalizeDescription(string description, DescriptionList heroTranslation)
		{
			// Matches come from the input string, while replacements are applied to the working
			// copy.
			var regexMatches = LocalizationDescriptionsRegex.Matches(description);

			var localizedDescription = description;
			var locNumber = -1;
			foreach (Match matchElement in regexMatches)
			{
				// A placeholder that is not a number is left as it is.
				if (!int.TryParse(matchElement.Groups[descNumLocKey].Value, out locNumber) || locNumber < 0)
				{
					continue;
				}
				// Replace acts on every occurrence of the matched text, so a placeholder repeated
				// in the description is replaced everywhere by its first match.
				localizedDescription = localizedDescription.Replace(matchElement.Value, heroTranslation.Descriptions[locNumber]);
			}
			return localizedDescription;
		}

		/// <summary>
		/// Returns every "$&lt;word&gt;" placeholder in order, including duplicates, with the "$"
		/// kept. For example, "A $1 B $x" gives ["$1", "$x"]. It needs Start to have run.
		/// </summary>
		public static List<string> SplitDescription(string description)
		{
			var result = new List<string>();

			// Uses the word pattern, so both numeric and named placeholders are included.
			var regexMatches = LocalizationDescriptionsRegex.Matches(description);
			// Logs every description it is given.
			Debug.Log("Try description: " + description);
			foreach (Match matchElement in regexMatches)
			{
				result.Add(matchElement.Value);
			}

			return result;
		}
	}
}

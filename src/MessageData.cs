/*
 * Defines the integer ids that tag every MessageBase sent through the UniRx MessageBroker, grouped
 * in blocks of one hundred per subsystem: main menu, sound, scenes, game flow, store, ads, screen
 * lock, decorations and localization. Publishers pass one of these constants to
 * MessageBase.Create, and subscribers filter the shared stream with Where on the same constant.
 */
using UniRx;
using UnityEngine;

/// <summary>
/// Every subscriber receives the whole MessageBase stream and tells messages apart by id alone, so
/// each value must stay unique across all groups.
/// </summary>
public class MessageData
{
	public MessageData()
	{
	}

	//Message ids:

	//101-199 Main menu
	public const int EVENT_SHOW_MAIN_MENU = 101;
	public const int EVENT_UPDATE_LEVEL_ACCESSIBILITY = 102;
	public const int EVENT_SHOW_RATEUS = 103;

	//200-299 Sound
	public const int EVENT_SWITCH_MUSIC = 201;
	public const int EVENT_PLAY_SOUND = 202;
	public const int EVENT_SET_MUSIC = 203;
	public const int EVENT_STOP_CONT_SOUND = 204;
	public const int EVENT_PLAY_CONT_SOUND = 205;
	public const int EVENT_PLAY_SUCCESS_SOUND = 206;
	public const int EVENT_PLAY_FAIL_SOUND = 207;

	//300-399 Scene management
	public const int EVENT_LOAD_SCENE = 301;
	public const int EVENT_GET_LOADED_SCENES_LIST = 302;

	//400-499 Game management
	public const int EVENT_SET_GAME_STAGES = 401;
	public const int EVENT_MARIE_SPEECH_FINISHED = 402;
	public const int EVENT_KITCHEN_SPARKLING_FINISHED = 403;
	public const int EVENT_SWITCH_BUTTON_DONE = 404;
	public const int EVENT_STAGE_FINISHED = 405;
	public const int EVENT_SHOW_SPEECH_BUBBLE = 406;
	public const int EVENT_SWITCH_TIP = 407;

	//500-599 Store
	public const int EVENT_STORE_PRODUCT_PURCHASED = 501;
	/// <summary>
	/// Carries a List&lt;string&gt; of store product ids in data.
	/// </summary>
	public const int EVENT_STORE_PRODUCTS_RETRIEVED = 502;
	public const int EVENT_STORE_PURCHASE_PRODUCT = 503;
	public const int EVENT_UPDATE_STORE = 504;
	public const int EVENT_SWITCH_STORE = 505;

	//600-699 Ads
	public const int EVENT_SHOW_REWARDED_AD = 601;
	public const int EVENT_REWARDED_AD_FINISHED = 602;
	public const int EVENT_SHOW_AD = 603;
	public const int EVENT_AD_FINISHED = 604;
	public const int EVENT_REWARDED_AD_AVAILABLE = 605;
	public const int EVENT_AD_AVAILABLE = 606;
	public const int EVENT_AD_ABORTED_OR_FAILED = 607;
	public const int EVENT_AD_MANAGER_IS_BUSY = 608;
	public const int EVENT_ADS_PURCHASED = 609;
	public const int EVENT_APP_RATED = 610;

	//700-799 Screen
	public const int EVENT_SWITCH_LOCK_SCREEN = 701;

	//800-899 Decorations
	public const int EVENT_ADD_DECORATIONS = 801;
	public const int EVENT_DECORATIONS_PURCHASED = 802;

	//900-999 Localization
	public const int EVENT_LOCALIZE_SCENE = 901;
	/// <summary>
	/// Published with the Text component itself as data.
	/// </summary>
	public const int EVENT_LOCALIZE_TEXT = 902;

}

/*
 * Maps each GAEvent value to the lowercase string under which it is reported, and name() returns
 * that string for a value. The enum declares the set of events, and categoryList pairs each value
 * with its text. A lookup never throws, so a value with no dictionary entry gives null instead.
 * The strings do not always follow the enum names. The FIRST and CYCLE variants of single purchase
 * and of purchased item share one string, so callers cannot tell those pairs apart by text alone.
 */
using System.Collections.Generic;

/// <summary>
/// Event identifiers. A value added here without a matching categoryList entry makes name() return
/// null for it.
/// </summary>
public enum GAEvent
{
    APP_LOAD,
    LOGIN,
    REGISTER,

    BUY_STAMINA_REFILL,
    BUY_STAMINA_REFILL_SUCCESS,

    CHEAT_SKIP_LEVEL,
    CHEAT_SKIP_LEVEL_FAIL,
    SHARE_AT_FACEBOOK,

    CALL_REST_SUCCESS,
    CALL_REST_FAIL,

    EVO_COMPLETE,
    EVO_LESS_LEVEL,

    ENTER_DUNGEON_SUCCESS,
    ENTER_DUNGEON_FAIL,
    ENTER_ADVENTURE_SUCCESS,
    ENTER_ADVENTURE_FAIL,

    LEVELUP_SUCCESS,

    QuestComplete,

    SUBMIT_START,
    SUBMIT_FINISH,

    TUTORIAL_START,
    TUTORIAL_FINISH,

	SINGLE_PURCHASE_FIRST,
	SINGLE_PURCHASE_CYCLE,

    PURCHASED_ITEM_FIRST,
    PURCHASED_ITEM_CYCLE,

    ONE_TIME_SAGA_CHAPTER_STARTED,
    ONE_TIME_SAGA_CHAPTER_COMPLETE,

    ONE_TIME_ADVENTURE_CHAPTER_STARTED,
    ONE_TIME_ADVENTURE_CHAPTER_COMPLETE,

    ENTER_HOME,

    MAIN_LIBRARY_OPENED,
    MAIN_ARMORY_OPENED,
    MAIN_TEMPLE_OPENED,
    MAIN_SAGA_OPENED,
    MAIN_TAVERN_OPENED,
    MAIN_ADVENTURE_OPENED,

    EXITED_APP_AT_BATTLE,

    NOTIF_GOLD_SEEKER_CAMP_OPENED,

    PurchaseOpenStore,
    PurchaseStart,
    PayingPlayer,
}

public class EnumClassGAEvent
{
    /// <summary>
    /// Static table built once, when the class is first used. Keys must be unique, because a
    /// duplicate key in a collection initializer throws during type initialization. Some texts
    /// differ from their names: TUTORIAL_FINISH maps to tutorial_complete, QuestComplete to
    /// quest_completed and EVO_COMPLETE to evolution_complete.
    /// </summary>
    public static Dictionary<GAEvent, string> categoryList = new Dictionary<GAEvent, string>()
	{
		{ GAEvent.APP_LOAD                   , "app_load"                   },
	    { GAEvent.LOGIN, "login" },
        { GAEvent.REGISTER                   , "register"                   },

        { GAEvent.BUY_STAMINA_REFILL         , "stamina_refill"             },
    	{ GAEvent.BUY_STAMINA_REFILL_SUCCESS , "stamina_refill_success"     },

		{ GAEvent.CHEAT_SKIP_LEVEL           , "skip_level"                 },
		{ GAEvent.CHEAT_SKIP_LEVEL_FAIL      , "skip_level_fail"            },
		{ GAEvent.SHARE_AT_FACEBOOK          , "share_at_facebook"          },

		{ GAEvent.CALL_REST_SUCCESS          , "call_rest_success"          },
		{ GAEvent.CALL_REST_FAIL             , "call_rest_fail"             },

		{ GAEvent.EVO_COMPLETE               , "evolution_complete"         },
		{ GAEvent.EVO_LESS_LEVEL             , "evolution_less_level"       },

        { GAEvent.ENTER_DUNGEON_SUCCESS      , "enter_dungeon_success"      },
        { GAEvent.ENTER_DUNGEON_FAIL         , "enter_dungeon_fail"         },
        { GAEvent.ENTER_ADVENTURE_SUCCESS    , "enter_adventure_success"    },
        { GAEvent.ENTER_ADVENTURE_FAIL       , "enter_adventure_fail"       },

		{ GAEvent.LEVELUP_SUCCESS             , "levelup_success"            },

		{ GAEvent.QuestComplete                  , "quest_completed"            },

		{ GAEvent.SUBMIT_START               , "submit_start"              },
		{ GAEvent.SUBMIT_FINISH              , "submit_finish"             },

        { GAEvent.TUTORIAL_START             , "tutorial_start"            },
        { GAEvent.TUTORIAL_FINISH            , "tutorial_complete"         },

        { GAEvent.SINGLE_PURCHASE_FIRST      , "single_purchase"           },
		{ GAEvent.SINGLE_PURCHASE_CYCLE      , "single_purchase"           },

		{ GAEvent.PURCHASED_ITEM_FIRST       , "purchase_item"             },
		{ GAEvent.PURCHASED_ITEM_CYCLE       , "purchase_item"             },

		{ GAEvent.ONE_TIME_SAGA_CHAPTER_STARTED , "saga_started"           },
		{ GAEvent.ONE_TIME_SAGA_CHAPTER_COMPLETE, "saga_completed"         },

        { GAEvent.ONE_TIME_ADVENTURE_CHAPTER_STARTED , "adventure_started"           },
        { GAEvent.ONE_TIME_ADVENTURE_CHAPTER_COMPLETE, "adventure_completed"         },

        { GAEvent.ENTER_HOME, "enter_home" },

        { GAEvent.MAIN_LIBRARY_OPENED, "library_open" },
        { GAEvent.MAIN_ARMORY_OPENED, "armory_open" },
        { GAEvent.MAIN_TEMPLE_OPENED, "temple_open" },
        { GAEvent.MAIN_SAGA_OPENED, "saga_open" },
        { GAEvent.MAIN_TAVERN_OPENED, "tavern_open" },
        { GAEvent.MAIN_ADVENTURE_OPENED, "adventure_open" },

        { GAEvent.EXITED_APP_AT_BATTLE, "exited_app_at_battle" },

        { GAEvent.NOTIF_GOLD_SEEKER_CAMP_OPENED, "notif_gold_seeker_camp_opened" },

        { GAEvent.PurchaseOpenStore, "purchase_open_store" },
        { GAEvent.PurchaseStart, "purchase_start" },
        { GAEvent.PayingPlayer, "paying_player" },
	};

    /// <summary>
    /// Looks the value up with TryGetValue. On a missing key the out variable is left null and that
    /// null is returned. Example: SceneAdventures.CompleteQuest appends an underscore and the quest
    /// id to name(GAEvent.QuestComplete), which gives quest_completed_ followed by the id.
    /// </summary>
    public static string name(GAEvent unit)
    {
        string name;
        categoryList.TryGetValue(unit, out name);
        return name;
    }
}

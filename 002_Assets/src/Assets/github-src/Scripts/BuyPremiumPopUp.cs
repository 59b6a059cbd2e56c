/*
 * Runs the premium shop popup and the whole in-app purchase flow on top of OpenIAB. Show first
 * loads the pack catalog from the game server, maps every pack SKU to its store SKU and starts
 * billing once. billingSupportedEvent then calls Show again, which queries the store inventory.
 * The inventory callback updates prices, drops packs the store does not know, and hands a pending
 * purchase to ValidatePurchase, which asks the server to validate it. on_validated grants the
 * reward and consumes or re-queries, so the query, validate and consume loop repeats until no
 * purchases remain. Data, skus, mappedSKUs, _inventory, purchase and mode are the state these
 * steps share.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using OnePF;

using Saga.Common;
using Saga.Database.Entities;

using AE;

/// <summary>
/// A lazily created singleton component that holds the shop UI references and subscribes to the
/// OpenIAB event manager while enabled.
/// </summary>
public class BuyPremiumPopUp : MonoBehaviour
{

    /// <summary>
    /// on_validated compares a validated Gems SKU with this value; a match sets infinite stamina
    /// and removes the pack from the list.
    /// </summary>
    static public readonly string inappInfiniteStamina = "gems_00";
    /// <summary>
    /// The value differs by platform: one on iPhone, another everywhere else. ValidatePurchase
    /// compares it with the result of SkuForStoreSku to clear squad debuffs, and on_validated
    /// compares it to grant trap immunity.
    /// </summary>
    static public string inappTrapImmune
    {
		get{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				return "gems12";
			}
			return "gems11";
		}
	}

    private static BuyPremiumPopUp instance;
    /// <summary>
    /// When no instance exists, this loads the prefab at the Resources path "OpenIABEventManager"
    /// and instantiates it. The new object's Awake also claims the static field.
    /// </summary>
    static public BuyPremiumPopUp Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<BuyPremiumPopUp>("OpenIABEventManager"));
            }
            return instance;
        }
    }

    /// <summary>
    /// Destroys the live GameObject and clears the reference, so the next Instance access builds a
    /// fresh popup.
    /// </summary>
    static public void Destroy()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    public AEPopup Popup;
    public AEScrollViewHandler scrollView;

    public TMPro.TextMeshPro lb_title;
    public TMPro.TextMeshPro lb_purchase_confirm_title;

    public GameObject icon_gems;
    public GameObject icon_keys;

    public BuyPremiumPopUpButton bt_cgems;
    public BuyPremiumPopUpButton bt_ckeys;
    public BuyPremiumPopUpButton bt_cdeals;

    /// <summary>
    /// on_validated resets this to 0 on every valid validation, then sets it to the pack's
    /// GemsCount in Gems and Deals mode; in Keys mode it stays 0.
    /// </summary>
    public int LastBoughtGems
    {
        get;
        private set;
    }
    /// <summary>
    /// A running total of LastBoughtGems over this component's lifetime. Nothing in this class
    /// resets it.
    /// </summary>
    public int AllBoughtGems
    {
        get;
        private set;
    }

    /// <summary>
    /// Selects which of Data's three pack lists feeds the scroll view, purchase lookup and
    /// validation branch. queryInventorySucceededEvent uses None as its starting value when it
    /// classifies an SKU.
    /// </summary>
    public enum Mode
    {
        None,
        Gems,
        Keys,
        Deals
    }

    public GameObject panel_reward;
    public SpriteRenderer rewardIcon;
    public Mode mode
    {
        get;
        private set;
    }
    /// <summary>
    /// Invoked after a successful server validation with the current mode and the pack's GemsCount.
    /// </summary>
    public delegate void voidModeInt(Mode mode, int count);
    public voidModeInt del_OnBuyValid;

    /// <summary>
    /// Stays null until the GemPacks request returns. Show, ItemsCount and SetItemAtRow treat null
    /// as "catalog not loaded yet".
    /// </summary>
    RequestGemPacks.Data Data;

    /// <summary>
    /// Wires the scroll view to this class's row callbacks. The ReloadData here yields zero rows,
    /// because Data is still null.
    /// </summary>
    void Awake()
    {
        // The first instance claims the singleton; any later copy destroys its own GameObject.
        if (instance == null) instance = this;
        else Destroy(gameObject);

        // Gems is the default tab until Show sets a mode.
        mode = Mode.Gems;

        scrollView.del_ItemsCount = ItemsCount;
        scrollView.del_SetItemAtRow = SetItemAtRow;

        scrollView.ReloadData();
    }

    void Start()
    {
        bt_cgems.Active = true;
        bt_ckeys.Active = true;
        bt_cdeals.Active = true;
    }
    /// <summary>
    /// Subscribes to every billing callback. The restore events are added only on iPhone, because
    /// only there does QueryInventory go through restoreTransactions.
    /// </summary>
    void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

        // The same platform check appears in OnDisable, so each += here has a matching -=.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenIABEventManager.transactionRestoredEvent += transactionRestoredEvent;
            OpenIABEventManager.restoreSucceededEvent += restoreSucceededEvent;
            OpenIABEventManager.restoreFailedEvent += restoreFailedEvent;
        }


        Popup.OnDidHide += OnPopDidHide;

    }


    /// <summary>
    /// Mirrors OnEnable's subscriptions, unbinds the billing service and clears _isInitialized.
    /// After this, Show treats billing as not ready until billingSupportedEvent fires again.
    /// </summary>
    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;


        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenIABEventManager.transactionRestoredEvent -= transactionRestoredEvent;
            OpenIABEventManager.restoreSucceededEvent -= restoreSucceededEvent;
            OpenIABEventManager.restoreFailedEvent -= restoreFailedEvent;
        }

        Popup.OnDidHide -= OnPopDidHide;

        OpenIAB.unbindService();
        _isInitialized = false;
    }

    void OnDestroy()
    {
        instance = null;
    }
    /// <summary>
    /// Polls two public flags that other code sets. Each flag is cleared on the frame it is seen,
    /// fixes which layout showPopup uses (false shows the reward panel), and opens the popup. Data
    /// must already be loaded when either flag is set.
    /// </summary>
    void Update() {
        if (showWithRewardPanel) {
            showWithRewardPanel = false;
            Data.receivedFirstInappReward = false;
            showPopup();
        }
        if (showWithOUTRewardPanel) {
            showWithOUTRewardPanel = false;
            Data.receivedFirstInappReward = true;
            showPopup();
        }
    }

    /// <summary>
    /// Becomes true only in billingSupportedEvent. Show uses it to choose between querying the
    /// inventory and simply showing the popup.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// The last inventory from a successful query. on_validated asks it whether the validated SKU
    /// is still owned.
    /// </summary>
    private Inventory _inventory;
    /// <summary>
    /// The purchase last handed to ValidatePurchase. on_validated and purchaseFailedEvent read it
    /// later.
    /// </summary>
    private Purchase purchase;

    void OnPopWillShow()
    {
    }

    void OnPopDidHide()
    {
    }

    /// <summary>
    /// Guards InitInAppsOnce so the options are built and OpenIAB.init is called at most once per
    /// component.
    /// </summary>
    private bool inappsInited;

    /// <summary>
    /// Used only as the Google store key in the options built by InitInAppsOnce.
    /// </summary>
    private readonly string androidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// MapSKU prepends this to each SKU for the iOS store and also stores the prefixed form in
    /// mappedSKUs, so reverse lookup accepts both forms.
    /// </summary>
    private readonly string skuPrefix_iOS = "ios_";
	/// <summary>
	/// MapSKU prepends this to the SKU sent to the Samsung store only; mappedSKUs keeps just the
	/// plain SKU for Samsung.
	/// </summary>
	private readonly string skuPrefix_SAMSUNG = "P10000100597/";

    /// <summary>
    /// Maps each internal SKU to the identifiers a store may report back for it. Dictionary.Add
    /// throws on a repeated key, so SKUs must be unique across the gem, key and deal lists.
    /// </summary>
    Dictionary<string, List<string>> mappedSKUs = new Dictionary<string, List<string>>();
    /// <summary>
    /// Every internal SKU, in gem, key, deal order. It stays null until the first catalog load, and
    /// Show uses null as its "mapping not built" test.
    /// </summary>
    string[] skus;
    /// <summary>
    /// Set when a purchase is tapped with exactly two fingers. on_validated then adds "_debug" to
    /// analytics names.
    /// </summary>
    bool buyAsDev;
    /// <summary>
    /// Builds OpenIAB options for the current platform and store, then starts billing. The outcome
    /// arrives through billingSupportedEvent or billingNotSupportedEvent. On WP8, or for an Android
    /// store outside the three cases, the options keep their defaults.
    /// </summary>
    void InitInAppsOnce()
    {
        if (!inappsInited)
        {
            inappsInited = true;



            print("BuyPremiumPopup.InitInAppsOnce => Store : "+R.GetStoreID);

            Options options = new Options();

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    // All three Android branches share the timeouts, skip inventory checking and
                    // verification, and restrict discovery to a single store.
                    switch (R.GetStoreID)
                    {
                        case StoreID.Amazon:
                            options.checkInventoryTimeoutMs = 20000;
                            options.discoveryTimeoutMs = 10000;
                            options.checkInventory = false;
                            options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
                            options.prefferedStoreNames = new [] { OpenIAB_Android.STORE_AMAZON };
                            options.availableStoreNames = new [] { OpenIAB_Android.STORE_AMAZON };
                            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
                            break;
                        case StoreID.Samsung:
                            options.checkInventoryTimeoutMs = 20000;
                            options.discoveryTimeoutMs = 10000;
                            options.checkInventory = false;
                            options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
                            options.prefferedStoreNames = new [] { OpenIAB_Android.STORE_SAMSUNG };
                            options.availableStoreNames = new [] { OpenIAB_Android.STORE_SAMSUNG };
                            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
                            // Samsung also forces the Samsung store and passes 1 as its IAP mode
                            // in debug builds and 0 otherwise.
                            OpenIAB.samsungForcedMode(true);
                            OpenIAB.samsungIapMode(Debug.isDebugBuild ? 1 : 0);
                            break;
                        case StoreID.Google:
                            options.checkInventoryTimeoutMs = 20000;
                            options.discoveryTimeoutMs = 10000;
                            options.checkInventory = false;
                            options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
                            options.prefferedStoreNames = new [] { OpenIAB_Android.STORE_GOOGLE };
                            options.availableStoreNames = new [] { OpenIAB_Android.STORE_GOOGLE };
                            // Only the Google branch supplies a store key.
                            options.storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, androidPublicKey } };
                            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
                            break;
                    }
                    break;
                case RuntimePlatform.IPhonePlayer:
                    options.checkInventoryTimeoutMs = 20000;
                    options.discoveryTimeoutMs = 10000;
                    options.checkInventory = false;
                    options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
                    options.prefferedStoreNames = new [] { OpenIAB_iOS.STORE };
                    options.availableStoreNames = new [] { OpenIAB_iOS.STORE };
                    options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
                    break;
            }

            // Start billing service
            OpenIAB.init(options);

            OpenIAB.enableDebugLogging(Debug.isDebugBuild);
        }
    }

    /// <summary>
    /// Does nothing before skus is built. On iPhone, transactions are restored first and
    /// restoreSucceededEvent then issues the inventory query; elsewhere the query starts at once.
    /// Either way the result comes back through queryInventorySucceededEvent.
    /// </summary>
    void QueryInventory()
    {
        if (skus == null) return;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            OpenIAB.restoreTransactions();
        }
        else
        {
            OpenIAB.queryInventory(skus);
        }
    }
    /// <summary>
    /// Row count for the scroll view: the size of the current mode's list, or 0 when the catalog is
    /// missing or the mode is None.
    /// </summary>
    int ItemsCount()
    {
        if (Data == null)
        {
            return 0;
        }

        switch (mode)
        {
            case Mode.Gems:
                return Data.GemPacks.Count;
            case Mode.Keys:
                return Data.KeyPacks.Count;
            case Mode.Deals:
                return Data.DealPacks.Count;
            default: return 0;
        }
    }
    /// <summary>
    /// Fills a row from the current mode's list. index must be below ItemsCount for the same mode,
    /// so each mode change needs a ReloadData before rows are read.
    /// </summary>
    void SetItemAtRow(GameObject obj, int index)
    {
        if (Data == null)
            return;
        switch (mode)
        {
            case Mode.Gems:

                obj.GetComponent<BuyPremiumPopupItem>().SetItem(Data.GemPacks[index], index);
                break;
            case Mode.Keys:
                obj.GetComponent<BuyPremiumPopupItem>().SetItem(Data.KeyPacks[index], index);
                break;
            case Mode.Deals:
                obj.GetComponent<BuyPremiumPopupItem>().SetItem(Data.DealPacks[index], index);
                break;
        }
    }

    /// <summary>
    /// Registers one SKU with OpenIAB and records its reverse mapping, then always appends the
    /// plain SKU to skuList. For example, on iPhone "gems11" becomes store SKU "ios_gems11" with
    /// the list {"gems11","ios_gems11"}. An Android store outside the three cases maps nothing, but
    /// the SKU is still added.
    /// </summary>
    void MapSKU(string sku, List<string> skuList)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                switch (R.GetStoreID)
                {
                    case StoreID.Google:
                        OpenIAB.mapSku(sku, OpenIAB_Android.STORE_GOOGLE, sku);
                        mappedSKUs.Add(sku, new List<string>() { sku });
                        break;
                    case StoreID.Samsung:
                        OpenIAB.mapSku(sku, OpenIAB_Android.STORE_SAMSUNG, skuPrefix_SAMSUNG + sku);
                        mappedSKUs.Add(sku, new List<string>() { sku });
                        break;
                    case StoreID.Amazon:
                        OpenIAB.mapSku(sku, OpenIAB_Android.STORE_AMAZON, sku);
                        mappedSKUs.Add(sku, new List<string>() { sku });
                        break;
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                OpenIAB.mapSku(sku, OpenIAB_iOS.STORE, skuPrefix_iOS + sku);
                mappedSKUs.Add(sku, new List<string>() { sku, skuPrefix_iOS + sku });
                break;
        }
        skuList.Add(sku);
    }

    /// <summary>
    /// Reverse lookup: scans skus in order and returns the first internal SKU whose mapped list
    /// contains storeSku, or null. On iPhone "ios_gems12" and "gems12" both resolve to "gems12".
    /// Callers call Equals on the result, so it must resolve.
    /// </summary>
    string SkuForStoreSku(string storeSku)
    {
        for (int i = 0; i < skus.Length; i++)
        {
            if (mappedSKUs.ContainsKey(skus[i]))
            {
                var list = mappedSKUs[skus[i]];
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j].Equals(storeSku))
                    {
                        return skus[i];
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Lays out and opens the popup in one of two layouts. Without the reward panel the area's top
    /// edge is 14.0 and the visible length 26.6. With it the top drops to 8.0 and the length to
    /// 20.6; both shrink by the same 6 units, which leaves room for the panel.
    /// </summary>
    void showPopup()
    {

        var scfitlayAddon = scrollView.GetComponent<AEFitScreenLayoutAddon>();

        if (Data.receivedFirstInappReward)
        {
            scfitlayAddon.eMin = new Vector3(-10.7f, -12.6f, 0.0f);
            scfitlayAddon.eMax = new Vector3(10.7f, 14.0f, 0.0f);
            // Refresh must run before ReloadData so rows are laid out against the new bounds.
            scfitlayAddon.Refresh();
            scrollView.ScrollView.VisibleAreaLength = 26.6f;
            scrollView.ReloadData();
    
            panel_reward.SetActive(false);
        }
        else
        {
            scfitlayAddon.eMin = new Vector3(-10.7f, -12.6f, 0.0f);
            scfitlayAddon.eMax = new Vector3(10.7f, 8.0f, 0.0f);
            scfitlayAddon.Refresh();
            scrollView.ScrollView.VisibleAreaLength = 20.6f;
            scrollView.ReloadData();
            panel_reward.SetActive(true);

            CalcAndSetRewardIcon();
        }
        if (!Popup.Visible)
        {
            Popup.Show();
        }
        // A final reload after Show, so rows are built for the popup as it is now shown.
        scrollView.ReloadData();
    }

    /// <summary>
    /// Picks the reward icon from the player's units in Data.highestMercTier. Fewer than 8 gives
    /// that tier's unit token, and 8 or more gives the gem icon. For example, 5 Tier2 units select
    /// "itm_icon_token_unit2". A tier outside Tier1–Tier4 with fewer than 8 units leaves the icon
    /// unchanged.
    /// </summary>
    void CalcAndSetRewardIcon()
    {
        Tier tier = Data.highestMercTier;

        var unitsOfTier = PlayerData.PlayerUnits.units.FindAll(obj => obj.Tier == tier);
        if (unitsOfTier.Count < 8)
        {            
            AE.Utils.printFormat("BuyPremium as Reward will receive unit of tier {0}!", tier);
            switch (tier)
            {
                case Tier.Tier1:
                    AE.Utils.SetSplitSprite(rewardIcon, AE.Utils.GetSpriteIconByItemType("itm_icon_token_unit", RewardItemType.Consumeable));
                    break;
                case Tier.Tier2:
                    AE.Utils.SetSplitSprite(rewardIcon, AE.Utils.GetSpriteIconByItemType("itm_icon_token_unit2", RewardItemType.Consumeable));
                    break;
                case Tier.Tier3:
                    AE.Utils.SetSplitSprite(rewardIcon, AE.Utils.GetSpriteIconByItemType("itm_icon_token_unit3", RewardItemType.Consumeable));
                    break;
                case Tier.Tier4:
                    AE.Utils.SetSplitSprite(rewardIcon, AE.Utils.GetSpriteIconByItemType("itm_icon_token_unit4", RewardItemType.Consumeable));
                    break;
            }
        }
        else
        {
            AE.Utils.printFormat("BuyPremium as Reward will receive gems!");            
            AE.Utils.SetSplitSprite(rewardIcon, AE.Utils.GetSpriteIconByItemType("itm_icon_curr_gem", RewardItemType.Consumeable));
        }
    }

    /// <summary>
    /// The entry point, which billingSupportedEvent also re-enters. With no catalog it loads one
    /// and starts billing. With a catalog and billing ready it queries the inventory, and the
    /// inventory callback shows the popup. Otherwise it shows the popup with the server's prices.
    /// </summary>
    public void Show(Mode mode = Mode.Gems)
    {
        print("BuyPremium.Show mode : "+ mode);
        this.mode = mode;

        scrollView.SetScrollToItem(0);

        bt_cgems.Highlighted = mode == Mode.Gems;
        bt_ckeys.Highlighted = mode == Mode.Keys;
        bt_cdeals.Highlighted = mode == Mode.Deals;

        switch (mode)
        {
            case Mode.Gems:
                lb_title.text = LocalLang.findTextWithStringId("buy_premium_lb_title");
                icon_gems.SetActive(true);
                icon_keys.SetActive(false);
                break;
            case Mode.Keys:
                lb_title.text = LocalLang.findTextWithStringId("buy_premium_lb_title1");
                icon_gems.SetActive(false);
                icon_keys.SetActive(true);
                break;
            case Mode.Deals:
                lb_title.text = LocalLang.findTextWithStringId("buy_premium_lb_title2");
                icon_gems.SetActive(true);
                icon_keys.SetActive(false);
                break;
        }
        // Opening analytics are sent only when the popup is not already visible, so re-entry
        // through billingSupportedEvent does not log twice.
        if (!Popup.Visible)
        {
            GoogleAnaliticsComponent.Instance.LogScreen("popup_buy_" + mode.ToString().ToLower());
            GA.EventDesign(EnumClassGAEvent.name(GAEvent.PurchaseOpenStore) + (SceneBattle.self.Active ? "_battle" : "_none_battle"));
        }

        print("BuyPremium.Show initialized : "+ _isInitialized+" ,data null : "+(Data == null));
        if (Data == null)
        {
            BuyPremiumPopUpLoadingScreen.self.Show(LocalLang.findTextWithStringId("iap_lb_title"), LocalLang.findTextWithStringId("iap_lb_desc_get"));
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendRequest(RequestMode.GemPacks);
            // Clears only the SkipEvents bit and leaves the other request options as they are.
            UnifiedRequest.Instance.Options &= ~SagaRequest.Options.SkipEvents;
            UnifiedRequest.Instance.Send((data) =>
            {
                Data = data.GemPacks;

                // Поправка для аналитик : все покупки по нормальной стоимости
                for (int i = 0; i < Data.GemPacks.Count; i++) { Data.GemPacks[i].Cost = Data.GemPacks[i].CostAnalitics; }

                scrollView.ReloadData();

                // The mapping is built only once, because a second pass would hit duplicate keys
                // in mappedSKUs.Add.
                if (skus == null)
                {
                    List<string> _skus = new List<string>();
                    for (int i = 0; i < Data.GemPacks.Count; i++)
                    {
                        MapSKU(Data.GemPacks[i].SKU, _skus);
                    }
                    for (int i = 0; i < Data.KeyPacks.Count; i++)
                    {
                        MapSKU(Data.KeyPacks[i].SKU, _skus);
                    }
                    for (int i = 0; i < Data.DealPacks.Count; i++)
                    {
                        MapSKU(Data.DealPacks[i].SKU, _skus);
                    }
                    skus = _skus.ToArray();

                    print("request skus : "+ string.Join(",",skus));
                    // Only these platforms start billing. Any other platform logs an error and
                    // shows the popup with server prices, with purchasing left inactive.
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
                    {
                        InitInAppsOnce();

                    }
                    else
                    {
                        BuyPremiumPopUpLoadingScreen.self.Hide();
                        Debug.LogError("InApps NOT supported! Wrong platform : " + Application.platform);
                        showPopup();
                    }

                    // On supported platforms the loading screen stays up here. It is hidden later
                    // by billingSupportedEvent and by the inventory callback that shows the popup.
                    return;
                }

                BuyPremiumPopUpLoadingScreen.self.Hide();
                showPopup();
                
                
            });
        }
        else if (_isInitialized)
        {
            scrollView.SetScrollToItem(0);
            scrollView.ReloadData();
            QueryInventory();
        }
        else
        {
            // The catalog is loaded but billing never reported support, so the popup opens with
            // the prices already held in Data.
            showPopup();
        }
    }

    /// <summary>
    /// Consumed by Update on the next frame; the flag chosen decides whether the reward panel
    /// appears.
    /// </summary>
    public bool showWithRewardPanel;
    public bool showWithOUTRewardPanel;

    /// <summary>
    /// Starts a purchase for a row of the current mode. After the user confirms, OpenIAB buys the
    /// internal SKU, which it translates through the earlier mapSku calls. The result comes back
    /// through purchaseSucceededEvent or purchaseFailedEvent. index must be valid for the current
    /// mode's list.
    /// </summary>
    public void PurchaseAndValidateForIndex(int index)
    {
        string buySKU = null;
        string visualPrice = null;

        GA.EventDesign(EnumClassGAEvent.name(GAEvent.PurchaseStart));

		switch (mode)
        {
            case Mode.Gems:
                buySKU = Data.GemPacks[index].SKU;
                // Cost may already hold the store's price, set by the inventory query, rather than
                // the server's.
                visualPrice = Data.GemPacks[index].Cost + " " + Data.GemPacks[index].Currency;
                break;
            case Mode.Keys:
                buySKU = Data.KeyPacks[index].SKU;
                visualPrice = Data.KeyPacks[index].Cost + " " + Data.KeyPacks[index].Currency;
                break;
            case Mode.Deals:
                buySKU = Data.DealPacks[index].SKU;
                visualPrice = Data.DealPacks[index].Cost + " " + Data.DealPacks[index].Currency;
                break;
        }

        // Exactly two touches at tap time mark the request as a dev send; the confirm title then
        // gains an exclamation mark.
        buyAsDev = Input.touchCount == 2;
        UnifiedRequest.Instance.OverrideSendMode = buyAsDev;
        UnifiedRequest.Instance.SendAsDev = buyAsDev;
        lb_purchase_confirm_title.text = LocalLang.findTextWithStringId("pop_confirm_buy_lb_title") + (UnifiedRequest.Instance.SendAsDev ? "❗" : string.Empty);
        GoogleAnaliticsComponent.Instance.LogEvent("iap", "tap_to_purchase", buySKU, 0);
        PurchaseConfirmPopup.self.Show(PurchaseConfirmPopup.Currency.None, visualPrice, (bool b) =>
        {
            if (b)
            {
                BuyPremiumPopUpLoadingScreen.self.Show(LocalLang.findTextWithStringId("iap_lb_title"), LocalLang.findTextWithStringId("iap_lb_desc_validate"));
                OpenIAB.purchaseProduct(buySKU);
            }
        });
    }

    private bool getFreeGems;
    
    /// <summary>
    /// After a rewarded ad completes, this sends a GemPackValidate request for the fixed SKU
    /// "gems10" with no store purchase. The getFreeGems flag makes on_validated use that SKU
    /// instead of looking up purchase.
    /// </summary>
    public void GetFreeGems() {
        AdsManager.Instance.ShowAd(b => {
            if (b) {
                getFreeGems = true;
                PlayerData.AppendRequestRewardVideoTimers();
                UnifiedRequest.Instance.AppendRequest(RequestMode.GemPackValidate);
                UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
                UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField1, R.GetStoreID.ToString());
                UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField2, "gems10");
                UnifiedRequest.Instance.AppendInputField(InputParam.RewardingVideoParam, RewardingVideoType.IAPShopFreeGems);
                UnifiedRequest.Instance.Send(on_validated);
            }
        }, RewardingVideoType.IAPShopFreeGems);
    }

    #region Events

    /// <summary>
    /// With Data already loaded, the call to Show below now takes the _isInitialized branch and
    /// queries the inventory.
    /// </summary>
    void billingSupportedEvent()
    {
        _isInitialized = true;
        print("IAP : billingSupportedEvent, store : "+R.GetStoreID);
        BuyPremiumPopUpLoadingScreen.self.Hide();

        Show(mode);
    }

    /// <summary>
    /// _isInitialized stays false, so later Show calls open the popup with server prices and no
    /// inventory query.
    /// </summary>
    void billingNotSupportedEvent(string error)
    {
        print("IAP[" + R.GetStoreID + "] : billingNotSupportedEvent: " + error);
        BuyPremiumPopUpLoadingScreen.self.Hide();
    }

    /// <summary>
    /// For each SKU this finds the list that holds it and takes the store price when usable. A
    /// PriceValue of "4.99" with currency "EUR" sets Cost 4.99 EUR; an unparsable or zero price, or
    /// an empty currency, falls back to CostAnalitics in USD. Then the first pending purchase is
    /// handled, or the popup is shown.
    /// </summary>
    void queryInventorySucceededEvent(Inventory inventory)
    {
        print("IAP : queryInventorySucceededEvent: " + inventory);

        // _mode is not reset for each SKU. An SKU found in no list keeps the previous SKU's mode,
        // but the RemoveAll below matches on SKU, so it removes nothing.
        Mode _mode = Mode.None;
        for (int i = 0; i < skus.Length; i++)
        {
            var sku = skus[i];
            SkuDetails skuDetail = inventory.GetSkuDetails(sku);
            GemsPack _pack = Data.GemPacks.Find(obj => obj.SKU.Equals(sku));
            if (_pack != null)
            {
                _mode = Mode.Gems;
            }
            else
            {
                _pack = Data.KeyPacks.Find(obj => obj.SKU.Equals(sku));
                if (_pack != null)
                {
                    _mode = Mode.Keys;
                }
                else
                {
                    _pack = Data.DealPacks.Find(obj => obj.SKU.Equals(sku));
                    if (_pack != null)
                    {
                        _mode = Mode.Deals;
                    }
                }
            }


            Debug.LogFormat("sku: {0}, gemPack: {1}, skuDetail: {2}", sku, _pack, skuDetail);

            if (skuDetail != null && _pack != null)
            {
                float converted = 0;
                float.TryParse(skuDetail.PriceValue, out converted);
                if (converted > 0 && skuDetail.CurrencyCode != null && skuDetail.CurrencyCode.Length > 0)
                {
                    _pack.Cost = converted;
                    _pack.Currency = skuDetail.CurrencyCode;
                }
                else
                {
                    _pack.Cost = _pack.CostAnalitics;
                    _pack.Currency = "USD";
                }
            }


            // A pack the store returned no details for is removed from its list. "gems10" is kept
            // in Gems because GetFreeGems validates it without a store purchase.
            if (skuDetail == null)
            {
                switch (_mode)
                {
                    case Mode.Gems:
                        if (sku.Equals("gems10"))
                        {

                        }
                        else
                        {
                            // The loop walks the skus array, not the lists being changed, so
                            // removing entries does not disturb the iteration.
                            Data.GemPacks.RemoveAll(_gp => _gp.SKU.Equals(sku));
                        }

                        break;
                    case Mode.Keys:
                        Data.KeyPacks.RemoveAll(_gp => _gp.SKU.Equals(sku));
                        break;
                    case Mode.Deals:
                        Data.DealPacks.RemoveAll(_gp => _gp.SKU.Equals(sku));
                        break;
                }
            }
        }

        _inventory = inventory;


        // Only the first pending purchase is handled per query. Its validation or consume ends in
        // another query, so the remaining purchases are processed one per round. Pending purchases
        // from the Apple store are consumed without a server validation.
        var allPurchases = _inventory.GetAllPurchases();
        if (allPurchases.Count != 0)
        {
            if (R.GetStoreID.Equals(StoreID.Apple))
            {
                OpenIAB.consumeProduct(allPurchases[0]);
            }
            else
            {
                ValidatePurchase(allPurchases[0]);
            }
        }
        else
        {
            // No purchases remain, which ends the chain: the loading screen is hidden and the
            // popup is shown or refreshed with the updated lists.
            BuyPremiumPopUpLoadingScreen.self.Hide();
            if (!Popup.Visible)
            {
                showPopup();
            }
            else
            {
                scrollView.ReloadData();
            }
        }
    }

    /// <summary>
    /// Only the loading screen is hidden; the popup is not opened on this path.
    /// </summary>
    void queryInventoryFailedEvent(string error)
    {
        print("IAP : queryInventoryFailedEvent: " + error);
        BuyPremiumPopUpLoadingScreen.self.Hide();

    }

    /// <summary>
    /// Google purchases are picked up from the next inventory query and validated there; Amazon,
    /// Samsung and iPhone purchases are validated straight away. Another Android store takes no
    /// action here.
    /// </summary>
    void purchaseSucceededEvent(Purchase purchase)
    {
        print("IAP : purchaseSucceededEvent["+R.GetStoreID+"] purchase : " + purchase.Serialize());

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                switch (R.GetStoreID)
                {
                    case StoreID.Amazon:
                        ValidatePurchase(purchase);
                        break;
                    case StoreID.Samsung:
                        ValidatePurchase(purchase);
                        break;
                    case StoreID.Google:
                        QueryInventory();
                        break;
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                ValidatePurchase(purchase);
                break;
        }
    }

    void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        print(" IAP : purchaseFailedEvent: " + errorMessage);
        // The SKU logged comes from the purchase field, the last one passed to ValidatePurchase,
        // or "unknown" when none exists yet.
        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_canceled", purchase!=null? purchase.Sku : "unknown", 0);
        BuyPremiumPopUpLoadingScreen.self.Hide();
        // Re-querying lets any purchase still pending in the store be picked up and validated.
        QueryInventory();

    }

    void consumePurchaseSucceededEvent(Purchase purchase)
    {
        print("IAP : consumePurchaseSucceededEvent: " + purchase.Sku);

        // Continues the loop, so the next pending purchase, if any, is validated.
        QueryInventory();
    }

    void consumePurchaseFailedEvent(string error)
    {
        print("IAP : consumePurchaseFailedEvent: " + error);
        BuyPremiumPopUpLoadingScreen.self.Hide();

        QueryInventory();
    }

    void transactionRestoredEvent(string transaction)
    {
        print("IAP : transactionRestoredEvent: " + transaction);
    }

    /// <summary>
    /// Calls queryInventory directly, because QueryInventory on iPhone would start another restore.
    /// </summary>
    void restoreSucceededEvent()
    {
        print("IAP : restoreSucceededEvent.");
        OpenIAB.queryInventory(skus);
    }

    void restoreFailedEvent(string error)
    {
        print("IAP : restoreFailedEvent: " + error);
        BuyPremiumPopUpLoadingScreen.self.Hide();
    }
    #endregion



    /// <summary>
    /// Records the purchase and sends GemPackValidate with the player ID and store ID. The proof
    /// fields depend on the store: JSON and signature for Google and Amazon, the token for Samsung,
    /// the receipt on iPhone. Its reply goes to on_validated.
    /// </summary>
    void ValidatePurchase(Purchase purchase)
    {

        this.purchase = purchase;

        BuyPremiumPopUpLoadingScreen.self.Show(LocalLang.findTextWithStringId("iap_lb_title"), LocalLang.findTextWithStringId("iap_lb_desc_validate"));
        UnifiedRequest.Instance.AppendRequest(RequestMode.GemPackValidate);
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField1, R.GetStoreID.ToString());

        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                switch (R.GetStoreID)
                {
                    case StoreID.Google:
                        UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField2, purchase.OriginalJson);
                        UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField3, purchase.Signature);
                        break;
                    case StoreID.Amazon:
                        UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField2, purchase.OriginalJson);
                        UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField3, purchase.Signature);
                        break;
                    case StoreID.Samsung:
                        UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField2, purchase.Token);
                        break;
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                UnifiedRequest.Instance.AppendInputField(InputParam.PurchaseField2, purchase.Receipt);
                break;
        }
        // For the trap-immunity SKU, squad debuffs are removed locally first and the squad's
        // actions are sent with the request. SkuForStoreSku must resolve here, since Equals is
        // called on its result.
        if (SkuForStoreSku(purchase.Sku).Equals(inappTrapImmune))
        {
            BattleStatsCalculator.applyPlayerRemoveDebuffs(PlayerData.Squad.units);
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerEffects, PlayerData.Squad.Actions);
        }

        UnifiedRequest.Instance.Options &= ~SagaRequest.Options.SkipEvents;
        UnifiedRequest.Instance.Send(on_validated);
    }
    
    /// <summary>
    /// Handles the server's reply for both store purchases and free gems. A valid reply updates
    /// purchase counters, analytics and rewards for the current mode's pack. Afterwards the
    /// purchase is consumed if the last inventory still owns the SKU, and the inventory is
    /// re-queried otherwise. The pack is looked up only in the current mode's list.
    /// </summary>
    void on_validated(DBOutput data)
    {
        print("On Validate Get Free Gems : "+ getFreeGems);

        string sku = getFreeGems ? "gems10" : SkuForStoreSku(purchase.Sku);
        // Cleared at once so a later store validation does not reuse "gems10".
        getFreeGems = false;

        print("On Validate: " + data.GemPackValidate.Valid + " ,sku : [" + sku + "] => [" + (purchase == null? sku : purchase.Sku) + "]");
        if(data.GemPackValidate.Valid)
        {
            LastBoughtGems = 0;
            GemsPack pack = null;
            // Counts every valid validation, free gems included. The == 1 checks below therefore
            // fire on the first counted purchase.
            UserPrefs.SetIntWithKey(UserPrefsKey.key_gems_purchase_count, UserPrefs.GetIntByKey(UserPrefsKey.key_gems_purchase_count) + 1);
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_first_purchase_for_gems_after_buy_gems, true);
            switch (mode)
            {
                case Mode.Gems:
                    pack = Data.GemPacks.Find(obj => obj.SKU.Equals(sku));
                    if (del_OnBuyValid != null) del_OnBuyValid(mode, pack.GemsCount);

                    if (UserPrefs.GetIntByKey(UserPrefsKey.key_gems_purchase_count) == 1)
                    {
                        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_first_time" + (buyAsDev ? "_debug" : string.Empty), sku, pack.GemsCount);
                        GA.EventDesign(EnumClassGAEvent.name(GAEvent.PayingPlayer));
                    }
                    GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase" + (buyAsDev ? "_debug" : string.Empty), sku, pack.GemsCount);
                    // The per-level event is logged only while the flag is false, and the flag is
                    // set right after.
                    if (!UserPrefs.GetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level))
                    {
                        UserPrefs.SetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level, true);
                        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_first_time_level" + (buyAsDev ? "_debug" : string.Empty), "level_" + (AETopMenu.self == null ? "0" : AETopMenu.self.Info.level.ToString()));
                    }
                    GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "given", sku, pack.GemsCount);
                    LastBoughtGems = pack.GemsCount;
                    AllBoughtGems += LastBoughtGems;
                    if (AETopMenuGems.self != null)
                    {
                        print("AETopMenuGems.self.Gems : [" + AETopMenuGems.self.Gems + "], add gems : [" + pack.GemsCount + "]");
                        AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems + pack.GemsCount, true);
                    }
                    // Stamina and trap-immunity packs are removed from the list once bought, so
                    // they no longer appear in this catalog.
                    if (sku.Equals(inappInfiniteStamina))
                    {
                        PlayerData.StatusBarInfo.HasInfiniteStamina = true;

                        Data.GemPacks.Remove(pack);

                        AETopMenuStamina.self.Refresh();
                    }
                    if (sku.Equals(inappTrapImmune))
                    {
                        PlayerData.StatusBarInfo.HasTrapImmune = true;
                        Data.GemPacks.Remove(pack);
                    }
                    GoogleAnaliticsComponent.Instance.LogTransaction(sku + (buyAsDev ? "_debug" : string.Empty), "IAP", pack.CostAnalitics, 0, 0);
                    break;
                // The Keys branch logs the same analytics but adds no gems to the top menu, so
                // LastBoughtGems stays 0.
                case Mode.Keys:
                    pack = Data.KeyPacks.Find(obj => obj.SKU.Equals(sku));
                    if (del_OnBuyValid != null) del_OnBuyValid(mode, pack.GemsCount);

                    if (UserPrefs.GetIntByKey(UserPrefsKey.key_gems_purchase_count) == 1)
                    {
                        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_first_time" + (buyAsDev ? "_debug" : string.Empty), sku, pack.GemsCount);
                        GA.EventDesign(EnumClassGAEvent.name(GAEvent.PayingPlayer));
                    }
                    GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase" + (buyAsDev ? "_debug" : string.Empty), sku, pack.GemsCount);
                    if (!UserPrefs.GetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level))
                    {
                        UserPrefs.SetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level, true);
                        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_first_time_level" + (buyAsDev ? "_debug" : string.Empty), "level_" + (AETopMenu.self == null ? "0" : AETopMenu.self.Info.level.ToString()));
                    }

                    GoogleAnaliticsComponent.Instance.LogTransaction(sku + (buyAsDev ? "_debug" : string.Empty), "IAP", pack.CostAnalitics, 0, 0);
                    break;
                case Mode.Deals:
                    // A bought deal is marked owned, with daysPast set to 1, its next time reset
                    // to timeOnce and the pick time set to now.
                    pack = Data.DealPacks.Find(obj => obj.SKU.Equals(sku));
                    (pack as DealPack).own = true;
                    (pack as DealPack).daysPast = 1;
                    (pack as DealPack).timeNext = (pack as DealPack).timeOnce;
                    (pack as DealPack).lastDatePick = DateTime.Now;
                    if (del_OnBuyValid != null) del_OnBuyValid(mode, pack.GemsCount);

                    if (UserPrefs.GetIntByKey(UserPrefsKey.key_gems_purchase_count) == 1)
                    {
                        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_first_time" + (buyAsDev ? "_debug" : string.Empty), sku, pack.GemsCount);
                        GA.EventDesign(EnumClassGAEvent.name(GAEvent.PayingPlayer));
                    }
                    GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase" + (buyAsDev ? "_debug" : string.Empty), sku, pack.GemsCount);
                    if (!UserPrefs.GetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level))
                    {
                        UserPrefs.SetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level, true);
                        GoogleAnaliticsComponent.Instance.LogEvent("iap", "purchase_first_time_level" + (buyAsDev ? "_debug" : string.Empty), "level_" + (AETopMenu.self == null ? "0" : AETopMenu.self.Info.level.ToString()));
                    }
                    GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "given", sku, pack.GemsCount);
                    LastBoughtGems = pack.GemsCount;
                    AllBoughtGems += LastBoughtGems;
                    if (AETopMenuGems.self != null)
                    {
                        print("AETopMenuGems.self.Gems : [" + AETopMenuGems.self.Gems + "], add gems : [" + pack.GemsCount + "]");

                        AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems + pack.GemsCount, true);
                    }

                    GoogleAnaliticsComponent.Instance.LogTransaction(sku + (buyAsDev ? "_debug" : string.Empty), "IAP", pack.CostAnalitics, 0, 0);
                    break;
            }
            // The business event and AppsFlyer tracking need a recorded purchase for the receipt
            // and signature; they are skipped while purchase is null.
            if (pack != null && purchase != null)
            {
                GA.EventBusiness(pack.Currency, pack.GemsCount, mode.ToString().ToLower(), pack.SKU, pack.GetType().Name.ToLower(), purchase.Receipt, purchase.Signature);
                AppsFlyerManager.Instance.TrackInappsEvent(pack.SKU);
            }

            // At most one server reward is shown. A unit plays the character animation, an extra
            // gem count opens a loot popup, and otherwise thanks are shown at once.
            // thx_for_purchase runs when the animation or popup ends.
            if (data.GemPackValidate.unit != null)
            {
                NewSeekerManager.Instance.AddSeekerIDs(data.GemPackValidate.unit.UnitID);
                SceneAdventures.self.CharAnim.delOnComplete += thx_for_purchase;
                SceneAdventures.self.CharAnim.ShowUnit(data.GemPackValidate.unit.Skin, true, ReceiveCharAnim.HideMode.Dismiss);
                PlayerData.PlayerUnits.units.Add(data.GemPackValidate.unit);
            }
            else if (data.GemPackValidate.additionalGems != 0)
            {
                InventoryItemInfo itemInfo = new InventoryItemInfo();
                // Each loot entry gets a fresh GUID as its ID.
                itemInfo.Id = System.Guid.NewGuid().ToString();
                ((ItemRef)itemInfo).itemID = "itm_gems";
                itemInfo.name = "lb_gems";
                itemInfo.description = "txt_drop_curr_r04_desc";
                itemInfo.icon = "itm_icon_curr_gem";
                ((ItemRef)itemInfo).itemCount = 1;
                itemInfo.itemType = RewardItemType.Currency;

                itemInfo.currency = new Saga.Database.Entities.Item.CurrencyItemInfo();
                itemInfo.currency.currencyType = CurrencyType.Gems;
                itemInfo.currency.count = data.GemPackValidate.additionalGems;

                InventoryItemInfoList list = new InventoryItemInfoList();

                list.Add(itemInfo);


                LootPopup.self.Show(list);
                LootPopup.self.Pop.OnDidHide += thx_for_purchase;

            }
            else
            {
                thx_for_purchase();
            }
        }

        print("_inventory.HasPurchase[" + sku + "] : " + _inventory.HasPurchase(sku));

        // Consuming leads to consumePurchaseSucceededEvent, which re-queries; the else branch
        // re-queries directly. Either way the purchase loop continues.
        if (_inventory.HasPurchase(sku))
        {
            print("OpenIAB.consumeProduct : " + purchase);
            OpenIAB.consumeProduct(purchase);
        }
        else
        {
            QueryInventory();
        }
    }

    /// <summary>
    /// Unsubscribes from both possible triggers; removing a handler that was never added leaves the
    /// delegate unchanged. It then reopens the popup without the reward panel, shows the thank-you
    /// popup and plays the purchase sound.
    /// </summary>
    void thx_for_purchase()
    {
        SceneAdventures.self.CharAnim.delOnComplete -= thx_for_purchase;
        LootPopup.self.Pop.OnDidHide -= thx_for_purchase;

        Data.receivedFirstInappReward = true;
        showPopup();
        AEPopup.GetPopUpByID("thx_purchase").Show();

        AESoundManager.Instance.PlaySFX("buy_with_gold");
    }
}

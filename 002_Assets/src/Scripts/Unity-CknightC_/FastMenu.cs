/*
 * Lists FastMenuButton actions in a scroll view and carries out their clicks. Rows are built from
 * bts_action through the scroll view delegates, and SetButtons swaps the array and reloads.
 * ButtonClick opens a popup or loads a scene. When del_OnLeave is set, the click hands the action
 * and a finishing callback to that delegate instead, and the navigation happens only if the
 * delegate calls the callback. Awake also creates two red notifier badges under the top menu;
 * OnEnable shows them when new equipment or seekers exist.
 */
using UnityEngine;
using AE;

public class FastMenu : MonoBehaviour
{
    /// <summary>
    /// Receives the clicked action and a callback that performs that action's navigation.
    /// </summary>
    public delegate void del_OnButtonClick(FastMenuButton.Action action, voidEmpty finilize);

    public AEScrollViewHandler scrollView;

    public FastMenuButton.Action[] bts_action;

    public GameObject healTrail;
    public GameObject healUnitsPSSample;

    public del_OnButtonClick del_OnLeave;
    public static FastMenu self;
    RedNotifier red_equipment;
    RedNotifier red_seeker;

    /// <summary>
    /// Passed to LoadLevelAsync for the Inventory, Tavern and Map loads.
    /// </summary>
    public bool putAsBackScene = true;

    void Awake()
    {
        self = this;

        // Badges are parented to the top menu and start hidden. Their ids match the
        // RedNotifier.FindByID lookups in FastMenuButton.SetAction, which also sets their
        // StickToRenderer targets.
        red_equipment = (Instantiate(Resources.Load<RedNotifier>("red_notifier")) as RedNotifier);
        red_equipment.id = "new_equipment";
        red_equipment.transform.parent = AETopMenu.self.transform;
        red_equipment.gameObject.SetActive(false);
        StickToRenderer stickTo = red_equipment.gameObject.AddComponent<StickToRenderer>();
        stickTo.pivot = new Vector3(0.8f, 0.8f, 0f);
        stickTo.offset = new Vector3(0f, 0f, -0.02f);

        red_seeker = (Instantiate(Resources.Load<RedNotifier>("red_notifier")) as RedNotifier);
        red_seeker.id = "new_seeker";
        red_seeker.transform.parent = AETopMenu.self.transform;
        red_seeker.gameObject.SetActive(false);
        stickTo = red_seeker.gameObject.AddComponent<StickToRenderer>();
        stickTo.pivot = new Vector3(0.8f, 0.8f, 0f);
        stickTo.offset = new Vector3(0f, 0f, -0.02f);
    }

    void Start()
    {
        // Row count and row setup both read bts_action, so ReloadData must follow any change to
        // the array.
        scrollView.del_ItemsCount = () =>
        {
            return bts_action.Length;
        };

        scrollView.del_SetItemAtRow = (obj, index) =>
        {
            obj.GetComponent<FastMenuButton>().SetAction(bts_action[index]);
        };

        scrollView.ReloadData();
    }

    void OnEnable()
    {
        // Only shows badges here; hiding them on a zero count is left to OnDisable and SetAction.
        if (NewEquipmentManager.Instance.ItemsCount != 0)
            red_equipment.gameObject.SetActive(true);
        if (NewSeekerManager.Instance.ItemsCount != 0)
            red_seeker.gameObject.SetActive(true);
    }
    void OnDisable()
    {
        red_equipment.gameObject.SetActive(false);
        red_seeker.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        self = null;
    }

	public void ShowHealUnitsAnim()
	{
		// Spawns the heal particles 2 units along negative z from the Squad button's position and
		// destroys them after 4 s.
		ParticleSystem heal = ((GameObject)Instantiate(healUnitsPSSample)).GetComponent<ParticleSystem>();
		heal.transform.position = FastMenuButton.GetByAction(FastMenuButton.Action.Squad).transform.position - Vector3.forward * 2;
		heal.Play ();
		
		Destroy(heal.gameObject, 4f);
	}

    public void Refresh()
    {
        // Rebinds the same actions, so SetAction runs again for each row and badges and glows are
        // recomputed.
        SetButtons(bts_action);
    }

    public void SetButtons(params FastMenuButton.Action[] actions)
    {
        bts_action = actions;

        scrollView.ReloadData();
    }

    public void ButtonClick(FastMenuButton.Action action)
    {
        switch (action)
        {
            // Each navigating case defers to del_OnLeave when it is set, passing the same
            // navigation as the callback.
            case FastMenuButton.Action.City:
                if (del_OnLeave != null)
                    del_OnLeave(action, () => { MapCityPopup.self.Show(); });
                else
                    MapCityPopup.self.Show();
                break;

            case FastMenuButton.Action.Inventory:
                if (del_OnLeave != null)
                    del_OnLeave(action, () => { Utils.LoadLevelAsync("Inventory", putAsBackScene); });
                else
                    Utils.LoadLevelAsync("Inventory", putAsBackScene);
                break;

            case FastMenuButton.Action.Settings:
                // Settings opens directly and never goes through del_OnLeave.
                SettingsPopUp.self.Show();
                break;

            case FastMenuButton.Action.Squad:
                if (del_OnLeave != null)
                    del_OnLeave(action, () => { Utils.LoadLevelAsync("Tavern", putAsBackScene); });
                else
                    Utils.LoadLevelAsync("Tavern", putAsBackScene);
                break;

            case FastMenuButton.Action.Leave:
                if (del_OnLeave != null)
                    del_OnLeave(action, () => { Utils.LoadLastLevel(); });
                else
                    Utils.LoadLastLevel();
                break;

            case FastMenuButton.Action.Teleport:
                // Teleport acts only through del_OnLeave; with no delegate set, the click does
                // nothing.
                if (del_OnLeave != null)
                    del_OnLeave(action, () => { Utils.LoadLastLevel(); });
                break;

            case FastMenuButton.Action.Map:
                if (del_OnLeave != null)
                    del_OnLeave(action, () => { Utils.LoadLevelAsync("Map", putAsBackScene); });
                else
                    Utils.LoadLevelAsync("Map", putAsBackScene);
                break;

            case FastMenuButton.Action.LeaveQuestComplete:
                // Handled exactly as Leave, including any del_OnLeave deferral.
                ButtonClick(FastMenuButton.Action.Leave);
                break;
        }
    }
}

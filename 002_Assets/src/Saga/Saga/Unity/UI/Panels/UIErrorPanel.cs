/*
 * Shows a blocking overlay with a connecting panel while requests marked to be shown are running,
 * and an error panel when any request fails. Start subscribes to the request handler's started and
 * finished events. A counter of running shown requests makes only the first start show the UI and
 * only the last finish hide it. A failed request is stored so OnErrorPanelRetry can restart it,
 * while OnErrorPanelRestart loads the login scene instead. Update fades the connecting panel and a
 * half-transparent overlay on unscaled time, so both animate even when the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Saga.Common;

public class UIErrorPanel : MonoBehaviour
{
		public Canvas canvas;
		public CanvasGroup canvasGroup;

		// References An static instance
		static public UIErrorPanel Current = null;

		public Image overlay;

		public Text textTooltip;

		public UIPanelRequestError panelNetworkError = null;
		public UIPanelRequestUpdate panelNetworkUpdate = null;
		public CanvasGroup panelConnecting = null;

		public bool visible = false;

		// Status varibales
		private SagaRequest requestWithError = null;

		/// <summary>
		/// Count of running requests that show the overlay. The UI appears when it goes from 0 to 1
		/// and hides when it returns to 0.
		/// </summary>
		private int visibleRequestsRunning = 0;

		/// <summary>
		/// Seconds for a full alpha fade of the connecting panel. With 0.25, alpha changes by
		/// deltaTime / 0.25 per frame, so going from 0 to 1 takes a quarter second.
		/// </summary>
		public float timeConnectingPanelSpeed = .25f;

		private bool panelConnectingVisible = false;
		private bool panelNetworkErrorVisible = false;
		private bool panelNetworkUpdateVisible = false;

		// Use this for initialization
		void Start () {
				// Keeps the panel and its event subscriptions alive across scene loads, and
				// Current points at this live instance.
				DontDestroyOnLoad (this);
				Current = this;
				SagaRequestHandler.Instance.OnRequestStarted += OnRequestStarted;
				SagaRequestHandler.Instance.OnRequestFinished += OnRequestFinished;
	
				overlay.gameObject.SetActive (false);

				panelConnecting.alpha = 0;
				panelConnecting.gameObject.SetActive (false);
				panelNetworkError.buttonRetry.onClick.AddListener (OnErrorPanelRetry);

				setVisible (false);
		}

		/// <summary>
		/// Zeroes the running count and hides everything, so the next shown request starts from the
		/// 0 to 1 transition again. The connecting panel and overlay then fade out in Update.
		/// </summary>
		public void reset()
		{
				visibleRequestsRunning = 0;
				setVisible (false);
				showPanelConnecting (false);

				requestWithError = null;
		}

		private void OnRequestStarted(SagaRequest request)
		{
				GameConsole.LogFormat("Request STARTED {0}\nSTATUS:{1}\nOPTIONS:{2}\nTIME:{3} seconds", request.Title, request.status, request.options ,request._timeRunning);

				// A request counts as shown when the request component forces the overlay or the
				// request's options include Show. OnRequestFinished uses the same test, so each
				// counted start is matched by one decrement.
				if(SagaRequestComponent.Current.forceOverlay || (request.options & SagaRequest.Options.Show) != 0)
				{
						visibleRequestsRunning++;

						if(visibleRequestsRunning == 1)
						{
								setVisible (true);
								showPanelConnecting (true);
						}
				}
		}

		private void OnRequestFinished(SagaRequest request)
		{
				GameConsole.LogFormat("Request FINISHED {0}\nSTATUS:{1}\nOPTIONS:{2}\nTIME:{3} seconds", request.Title, request.status, request.options ,request._timeRunning);

				if(SagaRequestComponent.Current.forceOverlay || (request.options & SagaRequest.Options.Show) != 0)
				{
						visibleRequestsRunning--;

						if(visibleRequestsRunning == 0)
						{
								showPanelConnecting (false);
								setVisible (false);
						}
				}

				// This runs after the hide above, so a failed request that was the last shown one
				// turns visibility back on to hold the error panel.
				if (request.status == SagaRequest.Status.Failed)
				{
						int errCode = 0;

						// Check for app42 request
						var app42Exception = request.getApp42Exception();
						if (app42Exception != null) {
								errCode = app42Exception.GetHttpErrorCode();
						}

						// Check if we should give up
						bool canRetry = (request.options & SagaRequest.Options.GiveUp) != 0 
									&& errCode != SagaRequest.HTTP_STATUS_REPEAT
									&& errCode != SagaRequest.HTTP_STATUS_MAINTENANCE;
			
						// The retry button stays only when the request's GiveUp option is set and
						// the HTTP code is neither the repeat status nor the maintenance status.
						setVisible(true);
						showPanelError(true, request, canRetry);
				}
		}

		public void OnErrorPanelRestart ()
		{
				showPanelError (false);
				setVisible (false);
				SceneManager.sharedManager.changeSceneAsync (SceneIDs.Login);
		}

		/// <summary>
		/// Restarts the request that showPanelError stored. An error must have been shown first,
		/// because reset clears the stored request.
		/// </summary>
		public void OnErrorPanelRetry ()
		{
				showPanelError (false);
				setVisible (false);
				requestWithError.restart ();
		}

		public void OnUpdate()
		{
				Application.OpenURL ("https://play.google.com/store/apps/details?id=com.telrerio.saga");
		}

		/// <summary>
		/// Only toggles input blocking and interactivity. The visual fade is driven by the flags in
		/// Update.
		/// </summary>
		public void setVisible(bool value)
		{
				if (value) {
						canvasGroup.blocksRaycasts = true;
						canvasGroup.interactable = true;
				} else {
						canvasGroup.blocksRaycasts = false;
						canvasGroup.interactable = false;
				}

				visible = value;
		}
	
		static public bool IsVisible
		{
				get{
						if(Current!=null)
						{
								return Current.visible;
						}
						
						return false;
				}
		}
		
		/// <summary>
		/// Picks one random value among the language entries whose keys start with txt_tip_, and
		/// falls back to the connection description text when none exist.
		/// </summary>
		string getNextToolTip()
		{
				// FIND ALL TIPS MATCHING TIP IN LanguageAsset class

				var tips = LanguageAsset.Instance.findMatchingKeysValues("txt_tip_");
				if (tips.Count > 0) {
						return tips [UnityEngine.Random.Range (0, tips.Count)];
				} else {
						// defaul text!!!
						return LocalLang.findTextWithStringId("txt_lb_connection_desc");
				}
		}

		/// <summary>
		/// Showing is skipped while the load panel is visible, and this needs UILoadPanel.Current
		/// to exist. Hiding only clears the flag and leaves deactivation to Update once alpha
		/// reaches 0.
		/// </summary>
		public void showPanelConnecting (bool value)
		{
				if (value) {

						// IF LOADING PANEL IS VISIBLE DON'T SHOW. 
						// LOADING PANEL IS PERFECT FOR THIS PURPOSE

						if(!UILoadPanel.Current.visible)
						{
								panelConnectingVisible = true;
								panelConnecting.gameObject.SetActive (true);

								// GET NEXT TOOLTIP AND PRE
								textTooltip.text = getNextToolTip();
						}
						else
						{
								panelConnectingVisible = false;
						}
				} else {

						panelConnectingVisible = value;
				}
		}

		/// <summary>
		/// When showing, request must be non-null because its raw result is read. The App42 HTTP
		/// code, or 0 for any other result, picks the message text and the analytics screen name.
		/// </summary>
		public void showPanelError (bool value, SagaRequest request = null, bool canRetry = true)
		{
				if (value) {

						requestWithError = request;
						
						panelNetworkError.gameObject.SetActive (true);

						panelNetworkErrorVisible = true;

						// Get specific error from app42 exception
						int errCode = 0;
						var rawResult = request.getRawResult();
						var ex = rawResult as Exception;
						if (ex != null) {
								if (ex as com.shephertz.app42.paas.sdk.csharp.App42Exception != null)
										errCode = (ex as com.shephertz.app42.paas.sdk.csharp.App42Exception).GetHttpErrorCode();
								else
										errCode = 0;
						}

						if(errCode == SagaRequest.HTTP_STATUS_MAINTENANCE) {
							GoogleAnaliticsComponent.Instance.LogScreen("popUpError-Maintenance");
								panelNetworkError.textDescription.text = LocalLang.findTextWithStringId("txt_msg_server_maintenance");
						}
						else if(errCode == SagaRequest.HTTP_STATUS_REPEAT) {
							GoogleAnaliticsComponent.Instance.LogScreen("popUpError-Repeat");
							panelNetworkError.textDescription.text = LocalLang.findTextWithStringId("txt_msg_request_restart");
						}
						else {
							GoogleAnaliticsComponent.Instance.LogScreen("popUpError");
							panelNetworkError.textDescription.text = LocalLang.findTextWithStringId("txt_msg_request_failure");
						}
						
						// Determine if we should show the retry/restart button
						panelNetworkError.buttonRetry.gameObject.SetActive(canRetry);
				} else {
						panelNetworkError.gameObject.SetActive (false);

						panelNetworkErrorVisible = false;
				}
		}
	
		public void showPanelUpdate(bool value)
		{
			if (value) {
				
				GoogleAnaliticsComponent.Instance.LogScreen("popUpError-Update");

				panelNetworkUpdate.textDescription.text = LocalLang.findTextWithStringId("txt_msg_server_update");
				panelNetworkUpdate.gameObject.SetActive (true);
				panelNetworkUpdateVisible = true;
				
				
				panelNetworkUpdate.buttonUpdate.interactable = true;
				
				
			} else {
				panelNetworkUpdate.gameObject.SetActive (false);
				
				panelNetworkUpdateVisible = false;
			}
		}
	
		// FUNCTIONS FOR CREATING SELF 
		public static void CheckSelf()
		{
				if(Current==null)
				{
						Current = CreateSelf();
				}
		}
		
		/// <summary>
		/// Instantiates the _SagaRequestComponent prefab from Resources and returns its
		/// UIErrorPanel, or null when the prefab can't be loaded. CheckSelf stores the result in
		/// Current.
		/// </summary>
		public static UIErrorPanel CreateSelf()
		{
				// Allocated from ASSETS/RESOURCES
				var obj = UnityEngine.Resources.Load<GameObject>("_SagaRequestComponent") as GameObject;
				
				if(obj)
				{
						var go = GameObject.Instantiate(obj) as GameObject;
						go.name = "_SagaRequestComponent";
						
						var panel = go.GetComponent<UIErrorPanel>();
						
						return panel;
				}
				
				return null;
		}

		// Update is called once per frame
		void Update () {

				// FOR PANEL CONNECTING ANIMATION
				if (panelConnectingVisible) {
						// The panel is deactivated only once fading out reaches exactly 0, which
						// Clamp01 guarantees.
						if (panelConnecting.alpha < 1) {
								panelConnecting.alpha = Mathf.Clamp01 (panelConnecting.alpha + Time.unscaledDeltaTime / timeConnectingPanelSpeed);
						}
				} else if (panelConnecting.alpha > 0) {
						panelConnecting.alpha = Mathf.Clamp01 (panelConnecting.alpha - Time.unscaledDeltaTime / timeConnectingPanelSpeed);
			
						if (panelConnecting.alpha == 0) {
								panelConnecting.gameObject.SetActive (false);
						}
				}

				// FOR SEMITRANSPERENT IMAGE

				if (panelConnectingVisible || panelNetworkErrorVisible || panelNetworkUpdateVisible) {
						// The overlay is capped at alpha 0.5. At speed 0.25 it climbs 4 per
						// second, so it reaches 0.5 after about 0.125 seconds, and it is activated
						// on the first fade-in frame.
						if (overlay.color.a < 1) {
								if (!overlay.gameObject.activeSelf) {
										overlay.gameObject.SetActive (true);
								}

								overlay.color = new Color (overlay.color.r, overlay.color.g, overlay.color.b, 
			                     Mathf.Clamp (overlay.color.a + Time.unscaledDeltaTime / timeConnectingPanelSpeed, 0, 0.5f));
						}
				} else if (overlay.color.a > 0) {

						overlay.color = new Color (overlay.color.r, overlay.color.g, overlay.color.b,
			                             Mathf.Clamp (overlay.color.a - Time.unscaledDeltaTime / timeConnectingPanelSpeed, 0, 0.5f));

						if (overlay.color.a == 0 && overlay.gameObject.activeSelf) {
								overlay.gameObject.SetActive (false);
						}
				}
		}
}

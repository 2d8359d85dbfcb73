/*
 * Loads the in-app purchase catalogue from the payment server and sorts its entries into named
 * groups in m_storeItems. Where a native store is involved, it asks LGStoreObserver for prices,
 * then broadcasts one flattened list as "LGEventBankLoaded". onCreate picks the payment-system id
 * for the running platform and subscribes to session and bank events. onLocator must run before
 * any request, because it builds every endpoint URL from the session hosts. Each purchase path
 * stores its product in m_currentProduct, and the matching HTTP callback reads and clears it
 * before sending "LGEventBankGetPointsOk". Native purchase results are held while the session
 * sleeps, replayed on wake, and their receipts are posted to the server for checking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using LitJson;

using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Modules.Session;

using SELSALIO.Models;


namespace SELSALIO.Modules.Bank
{
	/// <summary>
	/// Bank module on top of LGObject. It talks to the rest of the app only through named events
	/// and HTTP callbacks, so most methods here run as responses to earlier requests.
	/// </summary>
	public class LGBank : LGObject
	{
		/// <summary>
		/// Outer key is a group name, inner key identifies an item within the group. The list path
		/// uses eight lower-case groups, keyed by product id except "activity" (bonus id) and
		/// "progress" (the fixed key "progress"). onGetItemIds uses "Consumables", "Frees" and
		/// "Externals". Each list response clears and rebuilds the whole map.
		/// </summary>
		private Dictionary<string, Dictionary<string, VELDETOBuy>> m_storeItems = new Dictionary<string, Dictionary<string, VELDETOBuy>>();
		
		/// <summary>
		/// Owns the native store query. After "/event/bank/list" fires, its m_products,
		/// m_productTitles, m_descriptions, m_prices and m_currencies are read by product id.
		/// </summary>
		private LGStoreObserver m_storeObserver;
		/// <summary>
		/// Product being bought, set when a request starts and read by its response handler.
		/// Handlers set it back to null when done, and the receipt and payment-complete handlers
		/// return early while it is null.
		/// </summary>
		private string m_currentProduct;
		/// <summary>
		/// Group of m_currentProduct, needed because createFeature responses look the item up as
		/// m_storeItems[group][product].
		/// </summary>
		private string m_currentGroup;
		private string m_currentReceipt;
		
		/// <summary>
		/// Payment-system id sent as p_system and in URLs. An empty value after the platform switch
		/// makes onCreate fail. The Huawei purchase branch rewrites it to "huawei" again.
		/// </summary>
		private string m_platform;
		
		/// <summary>
		/// Filled from the "url" of type 5 items while parsing onGetItemIds responses.
		/// </summary>
		public string m_urlWallFB;
		public string m_urlWallVK;
		/// <summary>
		/// Filled from "info.url" of the review/rate item. onCreateFeatureWithOpenUrl opens it
		/// after a successful create.
		/// </summary>
		public string m_urlReview;
		
		/// <summary>
		/// Set from a create response: a non-empty link is opened in the browser, otherwise a
		/// non-empty m_externalParam is passed to the JS bridge.
		/// </summary>
		public string m_externalPath;
		public string m_externalParam;
		
		/// <summary>
		/// All endpoint paths below stay null until onLocator runs, so requests made before the
		/// locator event have no URL.
		/// </summary>
		private string m_pathGetItemsList;
		private string m_pathCheckReceipt;
		private string m_pathPaymentComplete;
		private string m_pathAddFreePoints;
		private string m_pathOfferFreePoints;
		private string m_pathCvs;
		
		/// <summary>
		/// Local purchases file under "userData/purchases". onCreate creates and saves an empty
		/// "Purchases" root when it cannot be loaded.
		/// </summary>
		private LGFileData m_lastPurchases;

		/// <summary>
		/// Purchase result held back while the session sleeps and replayed by onWake. Only one is
		/// held: a second result arriving while this one is still stored is processed at once.
		/// </summary>
		private LGEvent m_purchase;
		/// <summary>
		/// When non-null at wake time, onWake calls createFeature with this id and m_creationGroup,
		/// then clears both.
		/// </summary>
		private string m_creationId;
		private string m_creationGroup;

		/// <summary>
		/// Set to false in onCreate. When true, every payment request gets a test=1 flag.
		/// </summary>
		private bool m_isSandbox;
		/// <summary>
		/// When true, onPurchaseFinishedCVS clears it and ignores that purchase result without
		/// checking a receipt. buyFeature resets it to false.
		/// </summary>
		private bool m_consume;
		/// <summary>
		/// When true, a purchase result with a non-zero error still goes to receipt checking. The
		/// flag is cleared as soon as it is used.
		/// </summary>
		private bool m_restore;
		
		/// <summary>
		/// Returns false, leaving the module uncreated, when base creation fails or the platform
		/// has no payment-system id. In that case no events are subscribed.
		/// </summary>
		protected override bool onCreate()
		{
			if (!base.onCreate())
				return false;

			m_storeObserver = new LGStoreObserver();
			
			m_platform = "";
			// Android splits into "huawei" and "google_u", Apple players use "itunes_u", ARM WSA
			// uses "windows". The Windows player, WebGL and both editors use "yandex_html5". Any
			// other platform leaves the id empty.
			switch(Application.platform) {
				case RuntimePlatform.Android:
					if (LGApplication.app().platformIsHuawei())
						m_platform = "huawei";
					else
						m_platform = "google_u";
					break;
				case RuntimePlatform.IPhonePlayer:
					m_platform = "itunes_u";
					break;
				case RuntimePlatform.OSXPlayer:
					m_platform = "itunes_u";
					break;
				case RuntimePlatform.OSXEditor:
					m_platform = "yandex_html5";
					break;
				case RuntimePlatform.WSAPlayerARM:
					m_platform = "windows";
					break;
				case RuntimePlatform.WindowsPlayer:
					m_platform = "yandex_html5";
					break;
				case RuntimePlatform.WebGLPlayer:
					m_platform = "yandex_html5";
					break;
				case RuntimePlatform.WindowsEditor:
					m_platform = "yandex_html5";
					break;
			}
			if (m_platform.Length < 1) {
				logMsg("Bank Not Available unsupported platform", "red");
				return false;
			}
			
			m_isSandbox = false;
			
			// The locator event supplies the server hosts, and the wake event triggers replay of a
			// purchase deferred during sleep.
			eventSign("/event/session/locator", onLocator);
			eventSign("/event/session/wake", onWake);
			
			// These three events are raised with the store observer's results: product list
			// loaded, store initialisation error, and a finished native purchase.
			eventSign("/event/bank/list", onReceiveProductDataCvs);
			eventSign("/event/bank/error", onErrorProductDataCvs);
			eventSign("/event/bank/purchase", onPurchaseFinished);
			
			m_lastPurchases = new LGFileData();
			// Writing an empty root on first run means later loads of this file find a valid
			// document.
			if (!m_lastPurchases.load("userData/purchases")) {
				LGData data = new LGData("Purchases");
				m_lastPurchases.contentDataSet(data);
				m_lastPurchases.save("userData/purchases");
			}
			
			return true;
		}
		
		protected override void onDestroy()
		{
			base.onDestroy();
		}
		
		/// <summary>
		/// Rebuilds every endpoint from the current session hosts, so a new locator event also
		/// moves all later requests. Check-receipt and payment-complete share the same payment.cgi
		/// URL and carry their command in the posted body. The get-list and free-points URLs put cm
		/// and p_system in the query string.
		/// </summary>
		protected void onLocator(LGEvent e)
		{
			m_pathGetItemsList = "https://" + LGSession.getUrlPs() + "/cgi-bin/payment.cgi?cm=get_list&p_system=" + m_platform;
			m_pathCheckReceipt = "https://" + LGSession.getUrlPs() + "/cgi-bin/payment.cgi";
			m_pathPaymentComplete = "https://" + LGSession.getUrlPs() + "/cgi-bin/payment.cgi";
			m_pathAddFreePoints = "https://" + LGSession.getUrlPs() + "/cgi-bin/payment.cgi?cm=add_free_points&p_system=" + m_platform;
			m_pathOfferFreePoints = "https://" + LGSession.getUrlPs() + "/tools/pay_in.php?System=yandex";
			m_pathCvs = "https://" + LGSession.getUrlCgi() + "/v3_payment.php";
		}

		public bool isStoreAvailable()
		{
			// Reports false whatever the state of the store observer.
			return false;
		}
		
		/// <summary>
		/// Catalogue loading goes through the list request on m_pathCvs, and its answer arrives in
		/// onGetItemIdsCvs.
		/// </summary>
		public void getStore()
		{
			getStoreCvs();
		}

		/// <summary>
		/// Posts a "data" root with one "user" node holding cm=list, project, device code, session
		/// key, interface language, device and app version. Needs m_pathCvs from onLocator and a
		/// session key.
		/// </summary>
		public void getStoreCvs()
		{
			logMsg("LGBank get list");
			
			string pathPs = m_pathCvs;
			LGData postData = new LGData("data");
			postData.nodeAdd("user");
			postData.attrAdd("user.cm", "list");
			postData.attrAdd("user.project_id", LGApplication.app().projectId());
			postData.attrAdd("user.mobile_id", LGApplication.app().code());
			postData.attrAdd("user.key", LGApplication.app().session().key());
			postData.attrAdd("user.interface", LGLocalizator.language());
			postData.attrAdd("user.url", "");
			postData.attrAdd("user.device", LGApplication.app().system(true, false));
			postData.attrAdd("user.version", LGApplication.app().version());
			LGApplication.app().session().httpSend(pathPs, postData, onGetItemIdsCvs);
		}
		
		/// <summary>
		/// Parses a list response into the "Consumables", "Frees" and "Externals" groups and
		/// collects consumable product ids for the native store. On HTTP error it sends an empty
		/// list with code 1 and leaves m_storeItems as it was.
		/// </summary>
		private void onGetItemIds(LGEvent e)
		{
			logMsg("LGBank onGetStoreItems");
			
			if (e.isError()) {
				logMsg("LGBank onGetStoreItems error");
				List<VELDETOBuy> result = new List<VELDETOBuy>();
				eventSend("LGEventBankLoaded", result, 1);
				return;
			}
			LGData data = (e.m_data as LGHttpData).responseData();
			logMsg(data.toString());
			
			List<string> allItemIds = new List<string>();
			Dictionary<string, VELDETOBuy> consumables = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> frees = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> externals = new Dictionary<string, VELDETOBuy>();
			
			// Clearing before re-adding lets a repeated load replace the groups instead of failing
			// on duplicate keys.
			m_storeItems.Clear();
			m_storeItems.Add("Consumables", consumables);
			m_storeItems.Add("Frees", frees);
			m_storeItems.Add("Externals", externals);
			
			for (int i = 0; i < data.nodeCount(); i++) {
				LGData itemData = data.node(i);
				VELDETOBuy item = new VELDETOBuy();
				logMsg(itemData.toString());
				item.m_id = itemData.attrInt("id");
				item.m_icon = itemData.attrStr("icon");
				item.m_productId = itemData.attrStr("product_id");
				item.m_title = LGCommon.urlDecode(itemData.attrStr("title"));
				
				// Server prices are in hundredths, so 19900 becomes 199.
				item.m_price = itemData.attrInt("price") / 100;
				item.m_currency = itemData.attrStr("currency");
				item.m_amount = itemData.attrInt("amount");
				item.m_profit = itemData.attrInt("profit");
				// Profit is removed from the amount so the two can be shown apart, for example
				// amount 1200 with profit 200 leaves 1000.
				if (item.m_profit > 0)
					item.m_amount -= item.m_profit;
				item.m_availableCount = itemData.attrInt("available");
				item.m_type = itemData.attrInt("type");
				item.m_begin = itemData.attrInt("date_begin");
				item.m_end = itemData.attrInt("date_end");
				item.m_info = itemData.node("info");
				// Type 1 is available only when next_buy is 0 and min_balance exceeds the current
				// balance. With balance 50 and min_balance 100 it is available, with balance 150
				// it is not.
				if (item.m_type == 1) { //Free timer
					//Loading values from server
					item.m_available = (item.m_info.attrInt("next_buy") == 0) && (item.m_info.attrInt("min_balance") > LGApplication.app().session().balance());
					// Product "10003" is the review offer. It is listed only after more than 7
					// launches and while the per-version, per-user review flag file does not hold
					// "1".
					if (itemData.attrStr("product_id").Equals("10003")) {
						bool shouldShow = false;
						LGFileString review = new LGFileString();
						if (review.load("userData" + LGApplication.app().version() + "/" + VELDETOUser.lgMe().m_id.ToString() + "/review"))
							shouldShow = review.contentString().Equals("1");
						item.m_available = true;
						if ((LGApplication.app().launchCount() > 7) && !shouldShow)
							frees.Add(item.m_id.ToString(), item);
						m_urlReview = LGCommon.urlDecode(itemData.attrStr("info.url"));
						logMsg("LGBank onGetItemsList m_reviewData=" + m_urlReview);
					} else {
						frees.Add(item.m_id.ToString(), item);
					}
				} else if (item.m_type == 5) { //Wall Post
					item.m_available = true;
					m_urlWallFB = LGCommon.urlDecode(item.m_info.attrStr("url"));
				} else if (item.m_type == 6) { //Wall Post
					item.m_available = true;
					m_urlWallVK = LGCommon.urlDecode(item.m_info.attrStr("url"));
				} else if (item.m_type == 7) { //Rate App
					item.m_available = true;
					frees.Add(item.m_id.ToString(), item);
				} else if (item.m_type == 8) {
					item.m_available = true;
				} else if (item.m_type == 9) {
					item.m_available = true;
				} else if (item.m_type == 12) { //Purchase Points
					item.m_available = false;
					// Only type 12 items are keyed by product id and queued for the native store
					// price query.
					consumables.Add(item.m_productId, item);
					allItemIds.Add(itemData.attrStr("product_id"));
				} else if (item.m_type == 22) { //Profit Centr Items
					item.m_available = true;
					externals.Add(item.m_productId, item);
				}
			}
			
			logMsg("LGBank onGetItemsList from" + m_pathGetItemsList + " allItemIds=" + allItemIds.Count.ToString());
			
			requestProductData(allItemIds);
		}

		/// <summary>
		/// Parses a list response into eight groups, collects ids that need native store prices,
		/// and hands them to requestProductDataCvs. On HTTP error it sends null rather than a list,
		/// with code 1.
		/// </summary>
		private void onGetItemIdsCvs(LGEvent e)
		{
			logMsg("LGBank onGetStoreItems");
			
			if (e.isError()) {
				logMsg("LGBank onGetStoreItems error");
				eventSend("LGEventBankLoaded", null, 1);
				return;
			}
			LGData data = (e.m_data as LGHttpData).responseData();
			logMsg(data.toString());
			
			List<string> allItemIds = new List<string>();
			Dictionary<string, VELDETOBuy> progress = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> activities = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> frees = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> videos = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> socials = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> points = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> statuses = new Dictionary<string, VELDETOBuy>();
			Dictionary<string, VELDETOBuy> exchanges = new Dictionary<string, VELDETOBuy>();
			
			// All eight groups are registered even when empty, because the result builders index
			// each group name directly and would throw on a missing one.
			m_storeItems.Clear();
			m_storeItems.Add("progress", progress);
			m_storeItems.Add("activity", activities);
			m_storeItems.Add("free", frees);
			m_storeItems.Add("video", videos);
			m_storeItems.Add("social", socials);
			m_storeItems.Add("points", points);
			m_storeItems.Add("status", statuses);
			m_storeItems.Add("exchange", exchanges);
			
			// A fixed buy node is appended to the parsed response, so it goes through the same
			// classification loop as the server's items.
			LGData mockData = new LGData();
			mockData.fromString("<buy group=\"free.letters\" order=\"1\" product_id=\"5 Букв\" price=\"0\" currency=\"RUB\" amount=\"10000\" status=\"\" period=\"\" period_points=\"0\" date_begin=\"\" date_end=\"\" title=\"5 Букв\" icon=\"\"><systems></systems></buy>");
			data.nodeAdd(mockData);
			
			for (int i = 0; i < data.nodeCount(); i++) {
				LGData itemData = data.node(i);
				VELDETOBuy item = new VELDETOBuy();
				item.m_group = itemData.attrStr("group");
				item.m_id = itemData.attrInt("id");
				item.m_order = itemData.attrInt("order");
				item.m_icon = itemData.attrStr("icon");
				item.m_productId = itemData.attrStr("product_id");
				item.m_title = LGCommon.urlDecode(itemData.attrStr("title"));
				// Same hundredths rule as the other parser, kept as a double: 19900 becomes 199.0,
				// and createFeature multiplies it back by 100.
				item.m_price = itemData.attrDouble("price") / 100;
				item.m_currency = itemData.attrStr("currency");
				item.m_amount = itemData.attrInt("amount");
				item.m_amountStatus = itemData.attrStr("status");
				item.m_amountStatusPeriod = itemData.attrInt("period");
				item.m_amountStatusPoints = itemData.attrInt("period_points");
				item.m_profit = itemData.attrInt("profit");
				if (item.m_profit > 0)
					item.m_amount -= item.m_profit;
				item.m_availableCount = itemData.attrInt("available");
				item.m_begin = itemData.attrInt("date_begin");
				item.m_end = itemData.attrInt("date_end");
				item.m_info = itemData.node("info");
				// The info node and each of its attributes are optional. Missing ones leave the
				// item's defaults untouched.
				if ((item.m_info != null) && (item.m_info.isAttr("progress")))
					item.m_progress = item.m_info.attrInt("progress");
				if ((item.m_info != null) && (item.m_info.isAttr("bonus_id")))
					item.m_bonusId = item.m_info.attrInt("bonus_id");
				if ((item.m_info != null) && (item.m_info.isAttr("bonus")))
					item.m_amountBonus = item.m_info.attrInt("bonus");
				if ((item.m_info != null) && (item.m_info.isAttr("bonus_label")))
					item.m_progressLabel = item.m_info.attrStr("bonus_label");
				
				// The node name decides the kind: "progress" and "activity" nodes have their own
				// layouts, every other node is a buy item classified by its group attribute.
				if (itemData.name() == "progress") {
					item.m_id = itemData.attrInt("bonus_id");
					item.m_bonusId = itemData.attrInt("bonus_id");
					item.m_type = 8;
					item.m_group = "progress";
					// Bonus id 57 gets the "pill" theme, and every progress item is type 8 and
					// never purchasable.
					if (item.m_id == 57)
						item.m_theme = "pill";
					
					item.m_available = false;
					item.m_total = itemData.attrInt("total");
					item.m_current = itemData.attrInt("current");
					item.m_lifetime = itemData.attrInt("lifetime_left");
					
					item.m_title = LGCommon.urlDecode(itemData.attrStr("info.title"));
					item.m_description = LGCommon.urlDecode(itemData.attrStr("info.desc"));
					
					// Steps map a numeric id to its label, for example id "3" with label "x" gives
					// m_steps[3] = "x". The "default" step is skipped because it has no numeric
					// id.
					item.m_steps = new Dictionary<int, string>();
					LGData itemSteps = itemData.node("steps");
					for (int x = 0; x < itemSteps.nodeCount(); x++) {
						LGData itemStep = itemSteps.node(x);
						string stepId = itemStep.attrStr("id");
						if (stepId != "default")
							item.m_steps.Add(LGCommon.stringToInt(stepId), itemStep.attrStr("label"));
					}
					
					// Stored under the fixed key "progress", so a second progress node in one
					// response would make Dictionary.Add throw.
					progress.Add("progress", item);
				} else if (itemData.name() == "activity") {
					item.m_id = itemData.attrInt("activity_id");
					item.m_bonusId = itemData.attrInt("activity_id");
					item.m_type = 12;
					item.m_group = "activity";
					
					// Activity availability comes only from the server's active flag: 1 is
					// available, any other value is not.
					item.m_available = itemData.attrInt("active") == 1;
					item.m_total = itemData.attrInt("progress_total");
					item.m_current = itemData.attrInt("progress_current");
					
					// The mask is a comma-separated list of balances, so "100,500,1000" appends
					// 100, 500 and 1000 to m_mask.
					string maxBalance = itemData.attrStr("progress_mask");
					if (maxBalance != null) {
						foreach (string balance in maxBalance.Split(','))
							item.m_mask.Add(LGCommon.stringToInt(balance));
					}
					item.m_actionType = itemData.attrStr("action_type");
					item.m_url = itemData.attrStr("url");
					item.m_lifetime = itemData.attrInt("lifetime_left");
					
					item.m_title = LGCommon.urlDecode(itemData.attrStr("title"));
					item.m_description = LGCommon.urlDecode(itemData.attrStr("desc"));
					if (itemData.isAttr("comment"))
						item.m_progressLabel = LGCommon.urlDecode(itemData.attrStr("comment"));
					
					// The icons node names a domain alias that becomes an https host. Each child
					// icon's url is appended to it under the child's name. A "progress" child
					// expands into keys "mask<id>" and "mask<id>_<balanceId>", for example mask 2
					// with balance 5 gives "mask2_5".
					item.m_icons = new Dictionary<string, string>();
					LGData itemIcons = itemData.node("icons");
					if (itemIcons != null) {
						string domain = itemIcons.attrStr("domain");
						// Aliases are matched case-sensitively. A domain value matching none of
						// them is used unchanged as the URL prefix.
						if (domain == "cgi") domain = "https://" + LGSession.getUrlCgi();
						if (domain == "img") domain = "https://" + LGSession.getUrlImg();
						if (domain == "ps") domain = "https://" + LGSession.getUrlPs();
						if (domain == "Auth") domain = "https://" + LGSession.getUrlAuth();
						if (domain == "Nodejs") domain = "https://" + LGSession.getUrlNodejs();
						if (domain == "Single") domain = "https://" + LGSession.getUrlSingle();
						for (int x = 0; x < itemIcons.nodeCount(); x++) {
							LGData itemIcon = itemIcons.node(x);
							string iconType = itemIcon.name();
							if (iconType == "progress") {
								for (int j = 0; j < itemIcon.nodeCount(); j++) {
									LGData itemMask = itemIcon.node(j);
									int maskId = itemMask.attrInt("id");
									item.m_icons.Add("mask" + maskId, domain + itemMask.attrStr("url"));
									for (int n = 0; n < itemMask.nodeCount(); n++) {
										LGData itemBalance = itemMask.node(n);
										int balanceId = itemBalance.attrInt("id");
										item.m_icons.Add("mask" + maskId + "_" + balanceId, domain + itemBalance.attrStr("url"));
									}
								}
							} else
								item.m_icons.Add(iconType, domain + itemIcon.attrStr("url"));
						}
					}
					
					// Only api attributes whose name contains "path" are kept, each prefixed with
					// the resolved domain. An attribute claim_path="/x" becomes
					// m_api["claim_path"] = domain + "/x".
					item.m_api = new Dictionary<string, string>();
					LGData itemApi = itemData.node("api");
					if (itemApi != null) {
						string domain = itemApi.attrStr("domain");
						if (domain == "cgi") domain = "https://" + LGSession.getUrlCgi();
						if (domain == "img") domain = "https://" + LGSession.getUrlImg();
						if (domain == "ps") domain = "https://" + LGSession.getUrlPs();
						if (domain == "Auth") domain = "https://" + LGSession.getUrlAuth();
						if (domain == "Nodejs") domain = "https://" + LGSession.getUrlNodejs();
						if (domain == "Single") domain = "https://" + LGSession.getUrlSingle();
						for (int x = 0; x < itemApi.attrCount(); x++) {
							string attr = itemApi.attr(x);
							if (attr.Contains("path"))
								item.m_api.Add(attr, domain + itemApi.attrStr(attr));
						}
					}
					
					activities.Add(item.m_bonusId.ToString(), item);
				} else {
					// The systems dictionary is still empty when m_defaultSystem is first set, so
					// it starts as "create". The loop then overwrites it with the last system id
					// containing itunes, huawei or google, compared case-insensitively.
					item.m_systems = new Dictionary<string, string>();
					item.m_defaultSystem = item.m_systems.Count > 1 ? "multiple" : "create";
					for (int j = 0; j < itemData.node("systems").nodeCount(); j++) {
						LGData itemSystem = itemData.node("systems").node(j);
						item.m_systems.Add(itemSystem.attrStr("id"), itemSystem.attrStr("bonus"));
						if (itemSystem.attrStr("id").ToLower().Contains("itunes") || itemSystem.attrStr("id").ToLower().Contains("huawei") || itemSystem.attrStr("id").ToLower().Contains("google"))
							item.m_defaultSystem = itemSystem.attrStr("id");
					}
					// Each known server group maps to a numeric type and a display group. A group
					// matching no branch is built but stored in no dictionary.
					if (item.m_group.Equals("free.timer")) {
						item.m_type = 1; //Free timer
						item.m_group = "free";
						//Loading values from server
						item.m_available = (item.m_info.attrInt("next_buy") == 0) && (item.m_info.attrInt("min_balance") > LGApplication.app().session().balance());
						frees.Add(item.m_productId.ToString(), item);
					} else if (item.m_group.Equals("free.registration")) { //Only registration
						item.m_type = 2; //Free sum
						item.m_group = "free";
						item.m_available = true;
						frees.Add(item.m_productId.ToString(), item);
					} else if (item.m_group.Equals("free.personal")) { //Only personal
						item.m_type = 3; //Free sum
						item.m_group = "free";
						item.m_available = false;
						frees.Add(item.m_productId.ToString(), item);
					} else if (item.m_group.Equals("free.video")) { //Free by video
						item.m_type = 11; //Free sum
						item.m_group = "video";
						item.m_available = false;
						videos.Add(item.m_productId.ToString(), item);
					} else if (item.m_group.Equals("free.progress")) { //Free by progress
						// Progress-driven free items read order, totals and steps from a nested
						// "progress" node. They become available once next_buy is 0.
						item.m_type = 10;
						item.m_group = "free";
						item.m_available = item.m_info.attrInt("next_buy") == 0;
						item.m_order = itemData.attrInt("progress.order");
						item.m_total = itemData.attrInt("progress.total");
						item.m_current = itemData.attrInt("progress.current");
						item.m_steps = new Dictionary<int, string>();
						LGData itemSteps = itemData.node("progress.steps");
						for (int x = 0; x < itemSteps.nodeCount(); x++) {
							LGData itemStep = itemSteps.node(x);
							string stepId = itemStep.attrStr("id");
							if (stepId != "default")
								item.m_steps.Add(LGCommon.stringToInt(stepId), itemStep.attrStr("label"));
						}
						frees.Add(item.m_productId.ToString(), item);
					} else if (item.m_group.Equals("social.rate")) { //Rate App
						item.m_type = 4; //Rate App
						item.m_group = "social";
						bool shouldShow = false;
						LGFileString review = new LGFileString();
						if (review.load("userData" + LGApplication.app().version() + "/" + VELDETOUser.lgMe().m_id.ToString() + "/review"))
							shouldShow = review.contentString().Equals("1");
						item.m_available = true;
						if ((LGApplication.app().launchCount() > 7) && !shouldShow)
							socials.Add(item.m_productId.ToString(), item);
						m_urlReview = LGCommon.urlDecode(itemData.attrStr("info.url"));
						logMsg("LGBank onGetItemsList m_reviewData=" + m_urlReview);
					} else if (item.m_group.Equals("social.wall")) { //Wall Post
						item.m_type = 5; //Wall Post
						item.m_group = "social";
						item.m_available = true;
						socials.Add(item.m_productId.ToString(), item);
					} else if (item.m_group.Equals("points")) { //Purchase Points
						item.m_type = 6;
						if (item.m_defaultSystem.Equals("create") || item.m_defaultSystem.Equals("multiple")) {
							item.m_available = true;
							points.Add(item.m_productId, item);
						} else {
							allItemIds.Add(itemData.attrStr("product_id"));
							item.m_available = false;
							points.Add(item.m_productId, item);
						}
					} else if (item.m_group.Equals("status")) { //Purchase Status
						item.m_type = 7;
						if (item.m_defaultSystem.Equals("create") || item.m_defaultSystem.Equals("multiple")) {
							item.m_available = true;
							statuses.Add(item.m_productId, item);
						} else {
							allItemIds.Add(itemData.attrStr("product_id"));
							item.m_available = false;
							statuses.Add(item.m_productId, item);
						}
					} else if (item.m_group.Equals("exchange")) { //Points exchange
						item.m_type = 9;
						item.m_available = true;
						exchanges.Add(item.m_productId, item);
					}
				}
			}
			
			requestProductDataCvs(allItemIds);
		}
		
		/// <summary>
		/// With no store ids, builds the result right away from every group. Otherwise it starts
		/// the store observer, and the list arrives later through onReceiveProductDataCvs or
		/// onErrorProductDataCvs.
		/// </summary>
		private void requestProductDataCvs(List<string> ids)
		{
			if (ids.Count == 0) {
				logMsg("NO IAPs");
				VELDETOBuy freeRegistration = null;
				List<VELDETOBuy> result = new List<VELDETOBuy>();
				VELDETOBuy progress = null;
				// Result order is progress, activities, one chosen free item, one chosen social
				// item, points, statuses, exchanges, videos. The last type-8 progress item is
				// remembered for the points items.
				foreach (VELDETOBuy item in m_storeItems["progress"].Values) {
					result.Add(item);
					if (item.m_type == 8)
						progress = item;
				}
				foreach (VELDETOBuy item in m_storeItems["activity"].Values) {
					result.Add(item);
				}
				// Picks one free item. An item still in group "free.registration" is taken at once
				// and ends the scan. Otherwise an available item beats an unavailable one, and
				// among equals the larger amount wins. Unavailable 100, then available 50, then
				// available 80 ends with the 80.
				foreach (VELDETOBuy item in m_storeItems["free"].Values) {
					if (item.m_group.Equals("free.registration")) {
						freeRegistration = item;
						break;
					}
					if ((freeRegistration == null) || ((!freeRegistration.m_available && item .m_available) || 
						(freeRegistration.m_available && item.m_available && (item.m_amount > freeRegistration.m_amount)) ||
						(!freeRegistration.m_available && !item .m_available && (item.m_amount > freeRegistration.m_amount))))
						freeRegistration = item;
				}
				if (freeRegistration != null)
					result.Add(freeRegistration);
				// The same variable is reused to choose the single social item by the same rules,
				// with "social.wall" as the immediate pick.
				freeRegistration = null;
				foreach (VELDETOBuy item in m_storeItems["social"].Values) {
					if (item.m_group.Equals("social.wall")) {
						freeRegistration = item;
						break;
					}
					if ((freeRegistration == null) || ((!freeRegistration.m_available && item .m_available) || 
						(freeRegistration.m_available && item.m_available && (item.m_amount > freeRegistration.m_amount)) ||
						(!freeRegistration.m_available && !item .m_available && (item.m_amount > freeRegistration.m_amount))))
						freeRegistration = item;
				}
				if (freeRegistration != null)
					result.Add(freeRegistration);
				foreach (VELDETOBuy item in m_storeItems["points"].Values) {
					// Each points item gets the progress item found above, or null when the
					// response had none.
					item.m_progressModel = progress;
					result.Add(item);
				}
				foreach (VELDETOBuy item in m_storeItems["status"].Values) {
					result.Add(item);
				}
				foreach (VELDETOBuy item in m_storeItems["exchange"].Values) {
					result.Add(item);
				}
				foreach (VELDETOBuy item in m_storeItems["video"].Values) {
					result.Add(item);
				}
				eventSend("LGEventBankLoaded", result, 0);
			} else
				m_storeObserver.start(ids, LGApplication.app().targetName());
		}
		
		/// <summary>
		/// For each product the store returned, copies title, description, price and currency onto
		/// the matching points or status item and marks it available. Products with no matching
		/// item are ignored. Unlike the no-store path, store-backed points and statuses the store
		/// did not confirm stay unavailable and are left out.
		/// </summary>
		private void onReceiveProductDataCvs(LGEvent e)
		{
			int count = m_storeObserver.m_products.Count;
			logMsg(count.ToString());
			
			VELDETOBuy freeRegistration = null;
			VELDETOBuy progress = null;
			foreach (string product in m_storeObserver.m_products) {
				logMsg("um " + product);
				foreach (VELDETOBuy item in m_storeItems["points"].Values) {
					if (item.m_productId == product) {
						item.m_title = m_storeObserver.m_productTitles[product];
						item.m_description = m_storeObserver.m_descriptions[product];
						item.m_available = true;
						item.m_price = m_storeObserver.m_prices[product];
						item.m_currency = m_storeObserver.m_currencies[product];
						break;
					}
				}
				foreach (VELDETOBuy item in m_storeItems["status"].Values) {
					if (item.m_productId == product) {
						item.m_title = m_storeObserver.m_productTitles[product];
						item.m_description = m_storeObserver.m_descriptions[product];
						item.m_available = true;
						item.m_price = m_storeObserver.m_prices[product];
						item.m_currency = m_storeObserver.m_currencies[product];
						break;
					}
				}
			}
			freeRegistration = null;
			
			List<VELDETOBuy> result = new List<VELDETOBuy>();
			progress = null;
			foreach (VELDETOBuy item in m_storeItems["progress"].Values) {
				// The last type-8 item seen wins, and stays null when the progress group is empty.
				progress = item.m_type == 8 ? item : progress;
				result.Add(item);
			}
			foreach (VELDETOBuy item in m_storeItems["activity"].Values) {
				result.Add(item);
			}
			foreach (VELDETOBuy item in m_storeItems["free"].Values) {
				if (item.m_group.Equals("free.registration")) {
					freeRegistration = item;
					break;
				}
				if ((freeRegistration == null) || ((!freeRegistration.m_available && item .m_available) || 
					(freeRegistration.m_available && item.m_available && (item.m_amount > freeRegistration.m_amount)) ||
					(!freeRegistration.m_available && !item .m_available && (item.m_amount > freeRegistration.m_amount))))
					freeRegistration = item;
			}
			if (freeRegistration != null)
				result.Add(freeRegistration);
			freeRegistration = null;
			foreach (VELDETOBuy item in m_storeItems["social"].Values) {
				if (item.m_group.Equals("social.wall")) {
					freeRegistration = item;
					break;
				}
				if ((freeRegistration == null) || ((!freeRegistration.m_available && item .m_available) || 
					(freeRegistration.m_available && item.m_available && (item.m_amount > freeRegistration.m_amount)) ||
					(!freeRegistration.m_available && !item .m_available && (item.m_amount > freeRegistration.m_amount))))
					freeRegistration = item;
			}
			if (freeRegistration != null)
				result.Add(freeRegistration);
			foreach (VELDETOBuy item in m_storeItems["points"].Values) {
				item.m_progressModel = progress;
				if (item.m_available)
					result.Add(item);
			}
			foreach (VELDETOBuy item in m_storeItems["status"].Values) {
				if (item.m_available)
					result.Add(item);
			}
			foreach (VELDETOBuy item in m_storeItems["exchange"].Values) {
				result.Add(item);
			}
			foreach (VELDETOBuy item in m_storeItems["video"].Values) {
				result.Add(item);
			}
			eventSend("LGEventBankLoaded", result, 0);
		}
		
		/// <summary>
		/// No-op callback for the support mail below.
		/// </summary>
		protected void onSent(LGEvent e) {}
		
		/// <summary>
		/// Store initialisation failed. When an error message is supplied, it is mailed to support
		/// under the current user's nick, or an empty name when there is no user. The fallback list
		/// holds progress, one free item, one social item and exchanges, with no activities,
		/// points, statuses or videos, and is still sent with code 0.
		/// </summary>
		private void onErrorProductDataCvs(LGEvent e)
		{
			string errorMessage = e.m_data as string;
			if (errorMessage != null) {
				VELDETOUser user = VELDETOUser.lgMe();
				string name = user == null ? "" : user.m_nick;
				LGApplication.app().tracker().sendMailToSupport(name, "", "", "Bank not initialized", errorMessage, "", onSent);
			}
			logMsg("NO IAPs");
			VELDETOBuy freeRegistration = null;
			List<VELDETOBuy> result = new List<VELDETOBuy>();
			VELDETOBuy progress = null;
			foreach (VELDETOBuy item in m_storeItems["progress"].Values) {
				result.Add(item);
				progress = item.m_type == 8 ? item : progress;
			}
			foreach (VELDETOBuy item in m_storeItems["free"].Values) {
				if (item.m_group.Equals("free.registration")) {
					freeRegistration = item;
					break;
				}
				if ((freeRegistration == null) || ((!freeRegistration.m_available && item .m_available) || 
					(freeRegistration.m_available && item.m_available && (item.m_amount > freeRegistration.m_amount)) ||
					(!freeRegistration.m_available && !item .m_available && (item.m_amount > freeRegistration.m_amount))))
					freeRegistration = item;
			}
			if (freeRegistration != null)
				result.Add(freeRegistration);
			freeRegistration = null;
			foreach (VELDETOBuy item in m_storeItems["social"].Values) {
				if (item.m_group.Equals("social.wall")) {
					freeRegistration = item;
					break;
				}
				if ((freeRegistration == null) || ((!freeRegistration.m_available && item .m_available) || 
					(freeRegistration.m_available && item.m_available && (item.m_amount > freeRegistration.m_amount)) ||
					(!freeRegistration.m_available && !item .m_available && (item.m_amount > freeRegistration.m_amount))))
					freeRegistration = item;
			}
			if (freeRegistration != null)
				result.Add(freeRegistration);
			foreach (VELDETOBuy item in m_storeItems["exchange"].Values) {
				result.Add(item);
			}
			eventSend("LGEventBankLoaded", result, 0);
		}
		
		/// <summary>
		/// Counterpart of requestProductDataCvs for the "Frees", "Consumables", "Externals"
		/// grouping. With no store ids it lists free and external items at once.
		/// </summary>
		private void requestProductData(List<string> ids)
		{
			if (ids.Count == 0) {
				logMsg("NO IAPs");
				List<VELDETOBuy> result = new List<VELDETOBuy>();
				foreach (VELDETOBuy item in m_storeItems["Frees"].Values) {
					result.Add(item);
				}
				foreach (VELDETOBuy item in m_storeItems["Externals"].Values) {
					result.Add(item);
				}
				eventSend("LGEventBankLoaded", result, 0);
			}
			else
				m_storeObserver.start(ids, LGApplication.app().targetName());
		}
		
		/// <summary>
		/// Fills matching "Consumables" from the observer's results. It returns free items plus
		/// only those consumables the store confirmed.
		/// </summary>
		private void onReceiveProductData(LGEvent e)
		{
			int count = m_storeObserver.m_products.Count;
			logMsg(count.ToString());
			foreach (string product in m_storeObserver.m_products) {
				logMsg("um " + product);
				foreach (VELDETOBuy item in m_storeItems["Consumables"].Values) {
					logMsg("cb " + item.m_id + "-" + product);
					if (item.m_productId == product) {
						item.m_title = m_storeObserver.m_productTitles[product];
						item.m_description = m_storeObserver.m_descriptions[product];
						item.m_available = true;
						item.m_price = m_storeObserver.m_prices[product];
						item.m_currency = m_storeObserver.m_currencies[product];
						break;
					}
				}
			}
			
			List<VELDETOBuy> result = new List<VELDETOBuy>();
			foreach (VELDETOBuy item in m_storeItems["Frees"].Values) {
				result.Add(item);
			}
			foreach (VELDETOBuy item in m_storeItems["Consumables"].Values) {
				if (item.m_available)
					result.Add(item);
			}
			eventSend("LGEventBankLoaded", result, 0);
		}
		
		/// <summary>
		/// Cancels a pending "LGEventBankLoaded", so a list already scheduled is not delivered.
		/// </summary>
		public void stopLoading()
		{
			eventUnschedule("LGEventBankLoaded");
		}
		
		/// <summary>
		/// Error fallback for the "Frees" grouping: only free items are listed, with code 0.
		/// </summary>
		private void onErrorProductData(LGEvent e)
		{
			List<VELDETOBuy> result = new List<VELDETOBuy>();
			foreach (VELDETOBuy item in m_storeItems["Frees"].Values) {
				result.Add(item);
			}
			eventSend("LGEventBankLoaded", result, 0);
		}
		
		public void getStoreIfNecessary()
		{
		}
		
		public void getReview()
		{
		}
		
		/// <summary>
		/// Starts a native store purchase behind a wait modal. The result comes back through
		/// "/event/bank/purchase". When the game center is not initialised, its m_skip flag is set
		/// first.
		/// </summary>
		public void buyFeature(string featureId)
		{
			logMsg("Buy Feature " + featureId);
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			if (!LGApplication.app().gameCenter().isInit())
				LGApplication.app().gameCenter().m_skip = true;
			m_storeObserver.buyFeature(featureId);
			m_consume = false;
		}
		
		/// <summary>
		/// Asks the server to create an order for a catalogue item. The lookup throws if the group
		/// or product id is absent. The system sent is the last key of the item's systems, or an
		/// empty string when there are none. The price goes back in hundredths, so 199.0 is sent as
		/// "19900". shouldOpenUrl chooses the callback that opens the review URL on success.
		/// </summary>
		public void createFeature(string featureId, string group, bool shouldOpenUrl = false, bool shouldShowVideo = false)
		{
			m_currentProduct = featureId;
			m_currentGroup = group;
			VELDETOBuy item = m_storeItems[group][m_currentProduct];
			
			string system = "";
			foreach (string key in item.m_systems.Keys) {
				system = key;
			}
			
			string pathPs = m_pathCvs;
			LGData postData = new LGData("data");
			postData.nodeAdd("user");
			postData.attrAdd("user.cm", "create");
			postData.attrAdd("user.project_id", LGApplication.app().projectId());
			postData.attrAdd("user.mobile_id", LGApplication.app().code());
			postData.attrAdd("user.key", LGApplication.app().session().key());
			postData.attrAdd("user.interface", LGLocalizator.language());
			postData.attrAdd("user.device", LGApplication.app().system(true, false));
			postData.attrAdd("user.version", LGApplication.app().version());
			postData.attrAdd("user.product_id", item.m_productId);
			postData.attrAdd("user.price", (item.m_price * 100).ToString());
			postData.attrAdd("user.currency", item.m_currency);
			postData.attrAdd("user.system", system);
			if (shouldOpenUrl)
				LGApplication.app().session().httpSend(pathPs, postData, onCreateFeatureWithOpenUrl);
			else
				LGApplication.app().session().httpSend(pathPs, postData, onCreateFeature);
			
			// The wait modal shown here is hidden by whichever callback handles the response.
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		}
		
		/// <summary>
		/// On an "ok" root, tracks the buy and clears the current product and group. It then opens
		/// the returned link, else runs the returned JS parameter, else sends success code 0. When
		/// a link or JS call is used, no "LGEventBankGetPointsOk" is sent here. Any other root
		/// sends code 1 and clears only the product.
		/// </summary>
		private void onCreateFeature(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			logMsg("LGBank onCreateFeature");
			
			if (e.isError()) {
				logMsg("LGBank onGetPoints error");
				eventSend("LGEventBankGetPointsOk", this, 1);
				return;
			}
			LGData itemData = (e.m_data as LGHttpData).responseData();
			logMsg(itemData.toString());
			
			if (itemData.name().Equals("ok")) {
				VELDETOBuy item = m_storeItems[m_currentGroup][m_currentProduct];
				LGApplication.app().tracker().trackBuy("bank", "buy_" + m_currentGroup, "", item.m_title, item.purchase(), item.m_currency, item.m_price.ToString(), item.m_amount.ToString(), 0);
				
				m_currentProduct = null;
				m_currentGroup = null;
				
				m_externalPath = "";
				if (itemData.isNode("url"))
					m_externalPath = itemData.attrStr("url.link");
				m_externalParam = "";
				if (itemData.isNode("js"))
					m_externalParam = itemData.attrStr("js.param");
				logMsg("Payin successful!!! " + m_externalPath + "/" + m_externalParam);
				if (m_externalPath.Length > 0)
				{
					Application.OpenURL(m_externalPath);
				}
				else if(m_externalParam.Length > 0)
				{
					LGApplication.app().webBridge().jsCall(m_externalParam);
				} else
					eventSend("LGEventBankGetPointsOk", this, 0);
			} else {
				logMsg("Free item was not purchased");
				eventSend("LGEventBankGetPointsOk", this, 1);
				m_currentProduct = null;
			}
		}
		
		/// <summary>
		/// Shows a yes/no modal with localised external-payment texts and resizes its frame to 900
		/// by 600.
		/// </summary>
		public void showExternalModal()
		{
			EVRONIAModalYesNo modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo), null, true) as EVRONIAModalYesNo;
			string title = localizable("bank.modalExternalTitle", "Delete gift");
			string value1 = localizable("bank.modalExternalDescr", "Delete gift");
			string value2 = localizable("bank.modalExternalNo", "Close");
			modal.setLabes(title, value2, value2, value1);
			modal.frame.sizeDelta = new Vector2(900, 600);
		}
		
		/// <summary>
		/// Opens m_externalPath in a web-bridge window with localised title and buttons. Nothing
		/// happens when the path is empty.
		/// </summary>
		private void showExternalModal1()
		{
			if (m_externalPath.Length > 0) {
				string title = localizable("bank.modalJSTitle", "Delete gift");
				string value1 = localizable("bank.modalJSYes", "Pass");
				string value2 = localizable("bank.modalJSNo", "Close");
				LGApplication.app().webBridge().jsWindowOpen(m_externalPath, title, value1, value2);
			}
		}
		
		/// <summary>
		/// Same as onCreateFeature, but success opens m_urlReview and writes "1" to the
		/// per-version, per-user review flag file. That is the file the list parsers check, so the
		/// rate item is hidden from later lists.
		/// </summary>
		private void onCreateFeatureWithOpenUrl(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			logMsg("LGBank onCreateFeature");
			
			if (e.isError()) {
				logMsg("LGBank onGetPoints error");
				eventSend("LGEventBankGetPointsOk", this, 1);
				return;
			}
			LGData itemData = (e.m_data as LGHttpData).responseData();
			logMsg(itemData.toString());
			
			if (itemData.name().Equals("ok")) {
				VELDETOBuy item = m_storeItems[m_currentGroup][m_currentProduct];
				LGApplication.app().tracker().trackBuy("bank", "buy_" + m_currentGroup, "", item.m_title, item.purchase(), item.m_currency, item.m_price.ToString(), item.m_amount.ToString(), 0);
				
				m_currentProduct = null;
				m_currentGroup = null;
				
				Application.OpenURL(m_urlReview);
				LGFileString review = new LGFileString();
				review.contentStringSet("1");
				review.save("userData" + LGApplication.app().version() + "/" + VELDETOUser.lgMe().m_id.ToString() + "/review");
				eventSend("LGEventBankGetPointsOk", this, 0);
			} else {
				logMsg("Free item was not purchased");
				eventSend("LGEventBankGetPointsOk", this, 1);
				m_currentProduct = null;
			}
		}
		
		/// <summary>
		/// Builds a pay-in URL for an "Externals" item. The base path already has a query string,
		/// so every parameter is appended with "&amp;". A random 14-character word goes both in the
		/// URL and in the posted body as forsearch.
		/// </summary>
		public void offerFeature(string featureId)
		{
			m_currentProduct = featureId;
			VELDETOBuy item = m_storeItems["Externals"][m_currentProduct];
			
			string serviceCode = LGCommon.getRndWord(14);
			
			string pathPs = m_pathOfferFreePoints;
			pathPs += "&key=" + LGApplication.app().session().key();
			pathPs += "&project_id=" + LGApplication.app().projectId();
			pathPs += "&session_key=" + LGApplication.app().session().sid();
			pathPs += "&Amount=" + item.m_price.ToString();
			pathPs += "&window_id=" + LGApplication.app().projectId();
			pathPs += "&Currency=" + item.m_currency;
			pathPs += "&lang=" + LGLocalizator.language();
			pathPs += "&uid=" + LGApplication.app().session().id().ToString();
			pathPs += "&phone=";
			pathPs += "&service=" + featureId;
			pathPs += "&forsearch=" + serviceCode;
			if (m_isSandbox)
				pathPs += "&test=1";
			LGApplication.app().session().httpSend(pathPs, "forsearch=" + serviceCode, onOfferPoints, false);
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		}
		
		/// <summary>
		/// Success means the plain-text response starts with "ok" in any case. After a server
		/// answer this handler only tracks and clears the product, sending no
		/// "LGEventBankGetPointsOk".
		/// </summary>
		private void onOfferPoints(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			logMsg("LGBank onGetPoints");
			
			if (e.isError()) {
				logMsg("LGBank onGetPoints error");
				eventSend("LGEventBankGetPointsOk", this, 1);
				return;
			}
			if ((e.m_data as LGHttpString).responseString().Substring(0, 2).ToLower().Equals("ok")) {
				VELDETOBuy item = m_storeItems["Externals"][m_currentProduct];
				LGApplication.app().tracker().trackBuy("bank", "buy_free", "", item.m_title, item.purchase(), item.m_currency, item.m_price.ToString(), item.m_amount.ToString(), 0);
				
				m_currentProduct = null;
			} else {
				logMsg("Free item was not purchased");
				m_currentProduct = null;
			}
		}
		
		/// <summary>
		/// Claims a free product through the add_free_points URL. That URL already carries cm and
		/// p_system, so the remaining parameters are appended with "&amp;".
		/// </summary>
		public void getFeature(string featureId)
		{
			m_currentProduct = featureId;
			
			string pathPs = m_pathAddFreePoints;
			pathPs += "&free_product_id=" + featureId;
			pathPs += "&key=" + LGApplication.app().session().key();
			pathPs += "&lang=" + LGLocalizator.language();
			pathPs += "&project=" + LGApplication.app().projectId();
			pathPs += "&code=" + LGApplication.app().code();
			if (m_isSandbox)
				pathPs += "&test=1";
			LGApplication.app().session().httpSend(pathPs, onGetPoints);
			
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		}
		
		/// <summary>
		/// On "ok", sends success before refreshing the balance and tracking, and looks the item up
		/// in the "Frees" group. An error root with code 4 sends nothing and keeps
		/// m_currentProduct. Any other code reports failure with code 1.
		/// </summary>
		private void onGetPoints(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			logMsg("LGBank onGetPoints");
			
			if (e.isError()) {
				logMsg("LGBank onGetPoints error");
				eventSend("LGEventBankGetPointsOk", this, 1);
				return;
			}
			LGData data = (e.m_data as LGHttpData).responseData();
			if (data.name().Equals("ok")) {
				eventSend("LGEventBankGetPointsOk", this, 0);
				LGApplication.app().session().balance(true);
				logMsg("Free item purchase successful!!!");
				VELDETOBuy item = m_storeItems["Frees"][m_currentProduct];
				m_currentProduct = null;
				LGApplication.app().tracker().trackBuy("bank", "buy_free", "", item.m_title, item.purchase(), item.m_currency, item.m_price.ToString(), item.m_amount.ToString(), 0);
			} else {
				if (data.attrInt("code") != 4) {
					logMsg("Free item was not purchased");
					eventSend("LGEventBankGetPointsOk", this, 1);
					m_currentProduct = null;
				}
			}
		}
		
		public void restoreTransactions()
		{
		}
		
		/// <summary>
		/// While the session sleeps, the first result is stored for onWake. Everything else is
		/// handled immediately.
		/// </summary>
		private void onPurchaseFinished(LGEvent result)
		{
			if (LGApplication.app().session().isSleep() && (m_purchase == null)) {
				m_purchase = result;
			} else
				onPurchaseFinishedCVS(result);
		}

		/// <summary>
		/// Always announces "LGBankPurchaseFinished" and hides the wait modal first. A success, or
		/// any result while m_restore is set, is turned into a check_receipt request. The event
		/// data must be a list holding product id and receipt, plus a token on Huawei.
		/// </summary>
		private void onPurchaseFinishedCVS(LGEvent result)
		{
			eventSend("LGBankPurchaseFinished", this, 0);
			
			LGApplication.app().modalmanager().modalWaitHide(true);

			if (m_consume) {
				m_consume = false;
				return;
			}
			
			if (result.m_error == 0 || m_restore)
			{
				m_restore = false;
				LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
				
				List<string> answer = result.m_data as List<string>;
				m_currentProduct = answer[0];
				string receipt = answer[1];
				
				//Parse receipt
				LGData dataItem = new LGData("item");
				// Both nodes get identical attributes, but only dataItem is posted below.
				LGData dataReceipt = new LGData(receipt);
				switch(Application.platform)
				{
#region Android
					case RuntimePlatform.Android:
						if (LGApplication.app().platformIsHuawei()) {
							// Huawei posts the raw receipt, the token from the third list entry
							// and the product id.
							m_platform = "huawei";
							string huaweiToken = answer[2];
							dataItem.attrAdd("receipt", LGCommon.urlEncode(receipt));
							dataReceipt.attrAdd("receipt", LGCommon.urlEncode(receipt));
							dataItem.attrAdd("token", huaweiToken);
							dataReceipt.attrAdd("token", huaweiToken);
							dataItem.attrAdd("ProductId", m_currentProduct);
							dataReceipt.attrAdd("ProductId", m_currentProduct);
						} else {
							// The Google receipt's "Payload" is itself JSON. Its "json" field is
							// another JSON string that holds purchaseToken, and its "signature"
							// sits beside it. receipt is reused, so after this branch it holds the
							// signature.
							JsonData jsondata = JsonMapper.ToObject((string)JsonMapper.ToObject(receipt)["Payload"]);
							JsonData signerdata = JsonMapper.ToObject((string)jsondata["json"]);
							receipt = signerdata.ToJson();
							dataItem.attrAdd("jsonData", LGCommon.urlEncode(receipt));
							dataReceipt.attrAdd("jsonData", LGCommon.urlEncode(receipt));
							receipt = (string)signerdata["purchaseToken"];
							dataItem.attrAdd("purchaseToken", LGCommon.urlEncode(receipt));
							dataReceipt.attrAdd("purchaseToken", LGCommon.urlEncode(receipt));
							receipt = (string)jsondata["signature"];
							dataItem.attrAdd("signature", LGCommon.urlEncode(receipt));
							dataReceipt.attrAdd("signature", LGCommon.urlEncode(receipt));
						}
						break;
#endregion
#region iOS
					// Apple and Windows ARM builds post the receipt string URL-encoded as
					// received. Platforms with no case here post an empty item node.
					case RuntimePlatform.IPhonePlayer:
						dataItem.attrAdd("receipt", LGCommon.urlEncode(receipt));
						dataReceipt.attrAdd("receipt", LGCommon.urlEncode(receipt));
						break;
#endregion
#region Mac
					case RuntimePlatform.OSXPlayer:
						dataItem.attrAdd("receipt", LGCommon.urlEncode(receipt));
						dataReceipt.attrAdd("receipt", LGCommon.urlEncode(receipt));
						break;
#endregion
#region Mac Editor
					case RuntimePlatform.OSXEditor:
						dataItem.attrAdd("receipt", LGCommon.urlEncode(receipt));
						dataReceipt.attrAdd("receipt", LGCommon.urlEncode(receipt));
						break;
#endregion
#region Windows
					case RuntimePlatform.WSAPlayerARM:
						logMsg("RECEIPT!!!! = " + receipt);
						dataItem.attrAdd("receipt", LGCommon.urlEncode(receipt));
						dataReceipt.attrAdd("receipt", LGCommon.urlEncode(receipt));
						break;
#endregion
				}
				logMsg("Product " + m_currentProduct + " purchase Success" + receipt);
				
				// Body is a "data" root with an "info" node (session key, project,
				// cm=check_receipt, p_system, optional test) followed by the item node.
				string pathPs = m_pathCheckReceipt;
				LGData postData = new LGData("data");
				postData.nodeAdd("info");
				postData.attrAdd("info.key", LGApplication.app().session().key());
				postData.attrAdd("info.project", LGApplication.app().projectId());
				postData.attrAdd("info.cm", "check_receipt");
				postData.attrAdd("info.p_system", m_platform);
				if (m_isSandbox)
					postData.attrAdd("info.test", "1");
				postData.nodeAdd(dataItem);
				LGApplication.app().session().httpSend(pathPs, postData, onCheckReceiptCVS);
			} else {
				logMsg("Product purchase Failed");
			}
		}
			
		/// <summary>
		/// Completes the store transaction before reading the server's verdict, so the store side
		/// is finished whether or not the receipt passes. Tracking happens only on "ok", but the
		/// balance refresh and "LGEventBankGetPointsOk" with code 0 happen in both cases.
		/// </summary>
		private void onCheckReceiptCVS(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			if (m_currentProduct == null)
				return;
			
			m_storeObserver.completeTransaction(m_currentProduct);
			
			LGData data = (e.m_data as LGHttpData).responseData();
			string transactionId = data.attrStr("transaction_id");
			
			// Points are keyed by product id, so the direct lookup and the scan below find the
			// same item.
			VELDETOBuy buyProduct = m_storeItems["points"][m_currentProduct];
			foreach (VELDETOBuy item in m_storeItems["points"].Values) {
				if (item.m_productId == m_currentProduct) {
					buyProduct = item;
					break;
				}
			}
			if (data.name().Equals("ok")) {
				logMsg("Purchase Successful");
				LGApplication.app().tracker().trackBuy("bank", "buy_cash", transactionId, buyProduct.m_title, buyProduct.purchase(), buyProduct.m_currency, buyProduct.m_price.ToString(), buyProduct.m_amount.ToString(), 0);
			} else {
				logMsg("Purchase Failed");
			}
			m_currentProduct = null;
			LGApplication.app().session().balance(true);
			eventSend("LGEventBankGetPointsOk", null, 0);
		}
		
		/// <summary>
		/// Posts the caller's payment data unchanged to payment.cgi. The response is used only if
		/// m_currentProduct is still set when it arrives.
		/// </summary>
		public void paymentComplete(string paymentData)
		{
			logMsg("Payment Complete event received");
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			string pathPs = m_pathPaymentComplete;
			LGApplication.app().session().httpSend(pathPs, paymentData, onPaymentComplete, true);
		}
		
		private void onPaymentComplete(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			if (m_currentProduct == null)
				return;

			// The response is JSON with "status" and "token". The token is passed to tracking as
			// the transaction id.
			Dictionary<string, object> data = UnityEngine.Purchasing.MiniJson.JsonDecode((e.m_data as LGHttpString).responseString()) as Dictionary<string, object>;
			string status = data["status"] as string;
			string token = data["token"] as string;
			
			VELDETOBuy buyProduct = m_storeItems["points"][m_currentProduct];
			foreach (VELDETOBuy item in m_storeItems["points"].Values) {
				if (item.m_productId == m_currentProduct) {
					buyProduct = item;
					break;
				}
			}
			if (status.Equals("ok")) {
				logMsg("Purchase Successful");
				LGApplication.app().tracker().trackBuy("bank", "buy_cash", token, buyProduct.m_title, buyProduct.purchase(), buyProduct.m_currency, buyProduct.m_price.ToString(), buyProduct.m_amount.ToString(), 0);
			} else {
				logMsg("Purchase Failed");
			}
			m_currentProduct = null;
			LGApplication.app().session().balance(true);
			eventSend("LGEventBankGetPointsOk", null, 0);
		}

		/// <summary>
		/// Replays the deferred purchase before any pending creation, and clears each one after
		/// handling it.
		/// </summary>
		protected void onWake(LGEvent e)
		{
			if (m_purchase != null) {
				onPurchaseFinishedCVS(m_purchase);
				m_purchase = null;
			}
			if (m_creationId != null) {
				createFeature(m_creationId, m_creationGroup);
				m_creationId = null;
				m_creationGroup = null;
			}
		}
	}
}

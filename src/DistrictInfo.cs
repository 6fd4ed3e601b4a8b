/*
 * Drives one district tab on level selection. Awake hides the tab according to build flags or
 * subscribes it to level-start, purchase and download events. Each level start recomputes Locked
 * from brains collected in the previous district, pack ownership and unlock flags. Owned paid
 * packs are downloaded one at a time: the static _downloadInProgress holds the single active
 * district, while the others set _queuedDownload and retry after a random 1 to 5 second delay when
 * any download finishes or fails.
 */
using UnityEngine;
using System.Collections;

public class DistrictInfo : MonoBehaviour
{
	public int District = 1;
	public bool Locked;
	public bool debugUnlocked;
	public LevelLoadManager levelSlots;
	public string inAppPurchaseID;
	/// <summary>
	/// IsDistrictDownloaded checks whether this level can be loaded to decide whether the pack is
	/// present.
	/// </summary>
	public string lastLevelName;	// First level from streamed in lst level slot
	
	/// <summary>
	/// Brains from the previous district needed to unlock this one.
	/// </summary>
	private int _minBrainsToUnlock = 20;
	private int _lastSavedAssetVersion;
	
	public UILabel brainCounter;
	public UILabel districtLabel;	
	public UISprite lockChains;
	public UISprite lockIcon;
	public UILabel downloadingLabel;
	public GameObject tagLabel;		// In public releases, we want to clean up some uneeded UI bits
	public GameObject tagBackground;	// In pbulic releates, we want to clean up some uneeded UI bits
	
	private bool _queuedDownload;
	private bool _requestedFreeDownload;
	/// <summary>
	/// In limited builds, districts numbered above this are deactivated in Awake.
	/// </summary>
	private int _lastFreeDistrict = 2;	// District number which was most recently available, that had a free live update version
	
	private string _hostedURL = "https://s3.amazonaws.com/potz/";
	private string _DebugHostedURL = "http://www.levelhost.example/zombie/levelpacks/";

	/// <summary>
	/// Used both in the bundle file name and as the cache version for LoadFromCacheOrDownload, so
	/// changing it requests a different cached copy.
	/// </summary>
	private static int _assetVersion = Globals.saveVersion;

	// Queued District assets for background downloading
	public static DistrictInfo _downloadInProgress = null;
	
	// Events when downloads attempt		
	public static event System.Action<object> districtDownloadComplete;
	public static event System.Action<object> districtDownloadError;

	/// <summary>
	/// Has an empty body, so the log calls in this class produce no output.
	/// </summary>
	private static void NETLOG(string log)
	{
	}
	
	/// <summary>
	/// Paid packs unlock on download; free packs stay locked until CheckDistrictPrerequisites
	/// passes, so a free pack with 15 prior brains remains locked. The slot is released only if
	/// this district holds it, then the event lets queued districts retry.
	/// </summary>
	void OnDistrictDownloadComplete() {
		_queuedDownload = false;
		_requestedFreeDownload = false;
		int districtBrains = 0;

		bool packCostsCash = StoreManager.getInstance().CheckLevelPackCost(inAppPurchaseID) > 0;
		this.Locked = packCostsCash == false && CheckDistrictPrerequisites(out districtBrains) == false;	// Progression then cost is real money
		
		if (GetComponent<Animation>() != null && !Locked)
			GetComponent<Animation>().Play("district_unlock");
		if (!Locked)
			NETLOG("[DISTRICT] District unlocked [OnDistrictDownloadComplete()]: "+District.ToString());

		ShowDownloadText(false);
		
		if (DistrictInfo._downloadInProgress == this)
			DistrictInfo._downloadInProgress = null;
		
		if (DistrictInfo.districtDownloadComplete != null)
			DistrictInfo.districtDownloadComplete(this);
	}
	
	/// <summary>
	/// Releases the slot and raises the error event; this district's _queuedDownload was set before
	/// the call, so its own handler schedules a retry too.
	/// </summary>
	void OnDistrictDownloadError() {
		if (DistrictInfo._downloadInProgress == this)
			DistrictInfo._downloadInProgress = null;

		if (DistrictInfo.districtDownloadError != null)
			DistrictInfo.districtDownloadError(this);
	}
#region os_country_settings
	/// <summary>
	/// Negative means no restriction; the check applies only in the editor or web player, and
	/// district 1 is always kept.
	/// </summary>
	private static int _limitedBuildDistrict = -1;
#endregion	

	void Awake()
	{
		// && binds tighter than ||, so the purchase ID is cleared in every isNookBuild build, and
		// in retail builds except on Android.
		if (Globals.isNookBuild || Globals.isRetailBuild && Application.platform != RuntimePlatform.Android)
			this.inAppPurchaseID = null;

		NETLOG("District ["+districtLabel.text+"] inAppID = "+inAppPurchaseID);

		if (Application.isEditor || Application.isWebPlayer)
		{
			if (_limitedBuildDistrict >= 0 && _limitedBuildDistrict != District && District !=1)
			{
				NETLOG("LEVEL ACCESS: Disabling this district from _limitedBuildDistrict: "+this.name);
				this.gameObject.SetActiveRecursively(false);
				return;
			}
		}
		
		// With 23 scenes the limit is 20: district 2 (20 < 20 is false) stays, district 3 (20 <
		// 30) is deactivated.
		if (Globals.isNookBuild && Application.levelCount-3  < District*10)
		{	// nook build beta
			this.gameObject.SetActiveRecursively(false);
			NETLOG("LEVEL ACCESS: Disabling this district from Globals.isNookBuild: "+ this.name);
			return;
		}
		
		// District -1 is the more-levels tab; it returns before any event subscription.
		if (this.District == -1)
		{	// More Levels is always active
			if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
				this.gameObject.SetActiveRecursively(false);	// Turn off more-levels only on desktop
				
			if (Globals.isLimitedBuild)
				districtLabel.text = "KEY_MORELEVELSFULL_DISTRICTTAB";
			else
				districtLabel.text = "KEY_MORELEVELSSOON_DISTRICTTAB";
			return;
		}
		else if (inAppPurchaseID != null && inAppPurchaseID.Length == 0)
		{	// Clear any 0 length strings, from leaky prefab conversion stuff
			inAppPurchaseID = null;
		}		
		
		if( inAppPurchaseID != null && (Globals.isNookBuild == true || Globals.isLimitedBuild == true))
		{
			this.gameObject.SetActiveRecursively(false);	// Turn off any pay 4 play content prior to goign into any level
			return;
		}
		
		// Only districts that stay shown subscribe; OnDestroy's removals are no-ops for handlers
		// that were never added.
		if (Globals.isLimitedBuild && District > _lastFreeDistrict)
			this.gameObject.SetActiveRecursively(false);
		else
		{	// Enabled district, setup events
			SceneManager.LevelStarted += OnLevelStarted;
			StoreManager.reportLevelPackPurchaseSuccess += OnLevelPackPurchase;
			districtDownloadComplete += LocalHandlerDistrictDownloadUpdate;
			districtDownloadError += LocalHandlerDistrictDownloadUpdate;
			// The label is enabled only for paid packs.
			downloadingLabel.enabled = !(inAppPurchaseID == null);
		}

		if (_hostedURL.Contains("levelhost")){
			NETLOG("* * * Hosting link still assigned to test domain, needs to be changed to AWS for production build * * *");
		}
		
		
	}
	/// <summary>
	/// Retail builds hide the tag UI and deactivate the more-levels tab whenever the object is
	/// enabled.
	/// </summary>
	void OnEnable()
	{
		if( Globals.isRetailBuild )
		{
			if( null != tagLabel )
				tagLabel.active = false;
			if( null != tagBackground )
				tagBackground.active = false;
			if( District == -1 )
				this.gameObject.SetActiveRecursively( false );	
		}
	}
	
	void OnDestroy()
	{
		SceneManager.LevelStarted -= OnLevelStarted;
		StoreManager.reportLevelPackPurchaseSuccess -= OnLevelPackPurchase;
		districtDownloadComplete -= LocalHandlerDistrictDownloadUpdate;
		districtDownloadError -= LocalHandlerDistrictDownloadUpdate;
	}
	
	/// <summary>
	/// Sums the previous district's slots: with 5 slots per district, district 3 reads slots 5 to
	/// 9. District 1 always passes without reading prefs.
	/// </summary>
	bool CheckDistrictPrerequisites(out int districtBrains)
	{
		districtBrains = 0;
		if (District == 1) {return true;}
		PrefManager prefMan = SceneManager
			.getSceneManager ().prefManager;
		
		int startSlot = (District-2) * levelSlots.slots.Length;
		int endSlot = (District-1) * levelSlots.slots.Length;
		
		for (int i = startSlot; i < endSlot; i++) {
			districtBrains += prefMan.levelBrainsCollected [i];			
		}
		return districtBrains >= _minBrainsToUnlock;
	}
	
	/// <summary>
	/// Sums this district's own slots: with 5 slots, district 3 reads slots 10 to 14.
	/// </summary>
	int GetDistrictBrains()
	{
		int districtBrains = 0;
		PrefManager prefMan = SceneManager
			.getSceneManager ().prefManager;
		
		int startSlot = (District-1) * levelSlots.slots.Length;
		int endSlot = District * levelSlots.slots.Length;
		
		for (int i = startSlot; i < endSlot; i++) {
			districtBrains += prefMan.levelBrainsCollected [i];			
		}
		return districtBrains;
	}
	
	private void OnLevelStarted(object obj, System.EventArgs args)
	{
		// detect which-levels are active, mark if this district is playable
		int districtBrains = 0;
		StoreManager storeMan = StoreManager.getInstance ();
		bool ownsPack = storeMan.CheckPlayerOwnsLevelPack(inAppPurchaseID);
		// Outside Android, retail builds count every pack as owned.
		if( Application.platform != RuntimePlatform.Android )
			ownsPack |= Globals.isRetailBuild;
			
		NETLOG("[DISTRICT] Player owns this object ["+District+"] = "+ownsPack);

		CheckDistrictPrerequisites(out districtBrains);
		// Builds the label key from the number, e.g. "DISTRICT_03" for district 3.
		this.districtLabel.text = "DISTRICT_0" + (District);
		this.brainCounter.text = GetDistrictBrains ().ToString () + "/30";

		this.Locked = District > 1;		// Non progressive locking only on DC1
		// Free districts unlock at 20 prior brains or when the full game is unlocked; paid
		// districts stay locked here.
		if( District > 1 && inAppPurchaseID == null )
			Locked = (districtBrains < _minBrainsToUnlock) && !Globals.isFullGameUnlocked;
		
		if( debugUnlocked )
			this.Locked = false;
			
		CheckPriorAssetBundleFreeVersions();
			
		lockChains.enabled = this.Locked;
		lockIcon.enabled = this.Locked;
		
		// Owned packs are unlocked only after download; otherwise a download is queued.
		if ((District > 1) && ownsPack)
		{	// Player owns 
			
			if (IsDistrictDownloaded())
			{	
				// A pack with a cost above 0 unlocks outright; a free pack still needs 20 prior
				// brains.
				Locked = storeMan.CheckLevelPackCost(inAppPurchaseID) > 0 ? false : districtBrains < _minBrainsToUnlock;
				Locked &= !Globals.isFullGameUnlocked;
				if( debugUnlocked )
					this.Locked = false;
					
				lockChains.enabled = this.Locked;
				lockIcon.enabled = this.Locked;
				
				ShowDownloadText(false);
				NETLOG("[DISTRICT] District unlocked [OnLevelStarted()]: "+District.ToString());
			}
			else
				QueueForDownload(); 	
		}
	}

	/// <summary>
	/// Matching purchases, or the all-levels ID, queue a download after a random 1 to 5 second
	/// delay, staggering districts that react to the same purchase.
	/// </summary>
	void OnLevelPackPurchase(string purchaseID)
	{
		if (this.inAppPurchaseID != null && this.inAppPurchaseID.Length > 0)
		{
			if (this.inAppPurchaseID == purchaseID || purchaseID == StoreManager.PurchaseIDAllLevels)
				Invoke("QueueForDownload", Random.Range(1f,5f));
			
		}
	}
	
	/// <summary>
	/// Showing sets the progress text to 0 and adds a gray ping-pong fade only if none exists.
	/// Hiding clears the text for paid packs or shows the available key, then stops the tween and
	/// resets the color to white.
	/// </summary>
	private void ShowDownloadText(bool show)
	{
		if (show)
		{
			downloadingLabel.text = string.Format(Language.Get("KEY_LEVELPACK_DOWNLOADING"),0f);
			TweenColor tc = (TweenColor)downloadingLabel.gameObject.GetComponent(typeof(TweenColor));
			if (tc == null)
			{
				tc = downloadingLabel.gameObject.AddComponent<TweenColor>();	
				tc.from = Color.gray;
				Color fadeDown = Color.gray;
				fadeDown.a = .15f;
				tc.to = fadeDown;
				tc.duration = .75f;
				tc.style = UITweener.Style.PingPong;
				tc.Play(true);
			}
		}
		else
		{
			downloadingLabel.text = inAppPurchaseID != null ? string.Empty : Language.Get("KEY_LEVELPACK_AVAILABLE");
			TweenColor tc = (TweenColor)downloadingLabel.gameObject.GetComponent(typeof(TweenColor));
			if (tc != null)
			{
				tc.enabled = false;	
				downloadingLabel.color = Color.white;
			}
		}
	}
	
	bool IsDistrictDownloaded() {
		// Free districts always count as downloaded.
		return (inAppPurchaseID == null) ? true : Application.CanStreamedLevelBeLoaded(lastLevelName);
	}

	System.Collections.IEnumerator VerifyStreamedLevelAssets()
	{
		string streamedFilename = string.Empty;

		// The file name joins the purchase ID, "_v", the asset version and "_Windows.unity3d": ID
		// "pack2" at version 3 gives "pack2_v3_Windows.unity3d".
		streamedFilename = inAppPurchaseID + "_v" + _assetVersion.ToString() + "_Windows.unity3d";

		ShowDownloadText(true);

		string streamedURL = _hostedURL + streamedFilename;
		if (Application.isEditor || Application.isWebPlayer)
			streamedURL = _DebugHostedURL + streamedFilename;
		
		if (IsDistrictDownloaded())
		{
			NETLOG("[DISTRICT] District " + District + " has been downloaded and cached locally");
			OnDistrictDownloadComplete();
			yield break;
		}
		else
		{
			NETLOG("Loading from web or local cache: "+streamedURL);
			WWW download = WWW.LoadFromCacheOrDownload(streamedURL, _assetVersion);
			// Updates the progress text each frame with download.progress, which runs from 0 to 1.
			while (!download.isDone) {
				downloadingLabel.text = string.Format(Language.Get("KEY_LEVELPACK_DOWNLOADING"),download.progress);
				yield return new WaitForEndOfFrame();
			}
			
			if (download.error != null) {
				NETLOG("Download of levelpack interrupted, queueing for restart.  Web response = " + download.error);
				// Marks this district for retry before signalling the error.
				_queuedDownload = true;
				OnDistrictDownloadError();
				yield break;
			}
			
			AssetBundle levelAsset = download.assetBundle;
			string downloadedName = levelAsset.name;
			NETLOG("Download complete for district " + District);
		}

		OnDistrictDownloadComplete();
	}

	/// <summary>
	/// The click animation responds only while the district is unlocked.
	/// </summary>
	void AnimateOnClickConditional(object sender)
	{
		((AnimateOnClick) sender).conditionalResponse = !Locked;
	}
	
	void SelectMoreLevelsSoonDistrict()
	{
		if (Globals.isLimitedBuild)
			SceneManager.getSceneManager().popupDialog.Show("BUTTON_OK","BUTTON_CANCEL", "KEY_UPSELLFULLVERSION", this.gameObject, "UpsellToPaidVersion");
	}
	
	/// <summary>
	/// Checks in order: unowned paid pack shows a purchase prompt, owned but not downloaded shows a
	/// wait message and queues, locked shows the minimum-brains message, otherwise the stage is set
	/// up.
	/// </summary>
	void SelectDistrict() {
		StoreManager storeMan = StoreManager.getInstance ();
		SceneManager sceneMan = SceneManager.getSceneManager();
		if (this.inAppPurchaseID != null)
		{
			if (!storeMan.CheckPlayerOwnsLevelPack(this.inAppPurchaseID))
			{
				sceneMan.popupDialog.Show("BUTTON_OK","BUTTON_CANCEL", storeMan.CheckLevelPackCost(this.inAppPurchaseID) > 0 ? "KEY_PURCHASELEVELPACK" : "KEY_DOWNLOADFREELEVELPACK", SceneManager.getSceneManager().gameObject, "GoToLevelPurchase");
				return;
			}
			else if( !IsDistrictDownloaded() ){
				sceneMan.popupDialog.Show("BUTTON_OK",null, "KEY_DOWNLOADINPROGRESS");
				QueueForDownload();
				return;
			}
		}

		if (Locked)
			sceneMan.popupDialog.Show( "BUTTON_OK", null, "KEY_DISTRICT_MINBRAINS" );
		else
			levelSlots.SetupStage(District);
		
	}

	/// <summary>
	/// A district already holding the slot returns at once. Others mark themselves queued, then
	/// take the slot and start the coroutine if it is free, or show the downloading text and wait
	/// for a completion or error event.
	/// </summary>
	void QueueForDownload()
	{
		if (DistrictInfo._downloadInProgress == this) 
		{	// Downloading or queued, don't run this extra behavior
			return;
		}
		this._queuedDownload = true;	// enqueue download if instantiated prior to any level loading
		if (DistrictInfo._downloadInProgress == null )
		{	// No active download, so queue it now!
			NETLOG("Download queue obtained for district assets " + this.gameObject.name );
			DistrictInfo._downloadInProgress = this;
			StartCoroutine(VerifyStreamedLevelAssets());
		}
		else
		{	// Add to queue
			NETLOG("Download queue in holding queue for district assets " + this.gameObject.name );
			NETLOG("Active download object = "+DistrictInfo._downloadInProgress.name);
			ShowDownloadText(true);
		}
		return;
	}

	/// <summary>
	/// Every district receives each event; only queued ones retry, after a random delay.
	/// </summary>
	void LocalHandlerDistrictDownloadUpdate(object districtObject)
	{
		if (!this._queuedDownload)
			return;
		NETLOG("Local handler message received, preparing to invoke QueueForDownload " + this.gameObject.name );
		Invoke("QueueForDownload",Random.Range(1f,5f));
	}
		
	/// <summary>
	/// Rechecks every 5 seconds while any download holds the slot or this district is queued; the
	/// slot test uses Unity's object-to-bool conversion. Once idle, it saves the current asset
	/// version.
	/// </summary>
	void VersionCheckOnAssetBundle()
	{
		if (DistrictInfo._downloadInProgress || _queuedDownload)
		{
			Invoke("VersionCheckOnAssetBundle", 5f);
			NETLOG("Invoking VersionCheckOnAssetBundle");
		}
		else {
			SaveData.SetInt("lastSavedAssetVersion", _assetVersion, false);
			NETLOG("VersionCheckOnAssetBundle set to version " + _assetVersion );
		}
	}
	
	void CheckPriorAssetBundleFreeVersions()
	{
	}
}

/*
 * Drives the dressing room, where the player picks a hat for each unlocked zombie model.
 * LevelStarted runs the setup chain: unlock models from level completion, hide and name the store
 * slots, fill them with vanity items, instantiate the saved hats, then show the active model. Hat
 * choices persist in prefManager.equippedItems as comma-separated "Type:hatName" pairs. The lookup
 * helpers read these pairs, and a slot click rewrites them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieDressUp : MonoBehaviour
{
	public GameObject leftArrow;

	public GameObject rightArrow;

	/// <summary>
	/// Indexed in step with zombiesEnabled; nActiveModel selects the displayed entry in both.
	/// </summary>
	public GameObject[] zombieModels;

	/// <summary>
	/// Entry 0 is set true in Awake. Entries 1 to 3 mirror levelComplete[10], [20] and [30] at
	/// level start.
	/// </summary>
	public bool[] zombiesEnabled;

	public UIGrid storeGrid;

	public UILabel itemHeader;

	public UILabel itemDescription;

	public GameObject scrollPanel;

	private SceneManager sceneManager;

	/// <summary>
	/// Slot i receives vanityItems[i]. Each item's name is the hat name saved in equippedItems.
	/// </summary>
	public GameObject[] vanityItems;

	private GameObject[] storeSlots;

	private int nActiveModel;

	private List<GameObject> loadedHats = new List<GameObject>();

	private void Awake()
	{
		// These are static events, so OnDestroy removes the same handlers to stop calls into a
		// destroyed instance.
		SceneManager.LevelStarted += new System.EventHandler(OnLevelStart);
		DressingSlotHelper.ItemClicked += new System.EventHandler(OnItemClicked);
		this.sceneManager = SceneManager.getSceneManager();
		this.Hide();
		this.itemHeader.text = string.Empty;
		this.itemDescription.text = string.Empty;
		// This gives CycleZombie's search and the SetupGrid fallback an enabled entry to land on.
		this.zombiesEnabled[0] = true;
	}

	private void OnDestroy()
	{
		SceneManager.LevelStarted -= new System.EventHandler(OnLevelStart);
		DressingSlotHelper.ItemClicked -= new System.EventHandler(OnItemClicked);
	}

	private void SetupGrid()
	{
		if (this.storeGrid != null)
		{
			this.ResetRotations();
			this.Hide();
			// Picks a random starting model and falls back to model 0 when the pick is locked.
			this.nActiveModel = NGUITools.RandomRange(0, this.zombieModels.Length - 1);
			if (!this.zombiesEnabled[this.nActiveModel])
			{
				this.nActiveModel = 0;
			}
			this.storeSlots = GameObject.FindGameObjectsWithTag("DressingSlot");
			int slotNumber = 0;
			// Slots are renamed slot0, slot1 and so on in the order found, then hidden.
			// LoadAvailableAssets reactivates each slot that receives an item.
			foreach (GameObject slot in this.storeSlots)
			{
				slot.name = "slot" + slotNumber;
				slotNumber++;
				slot.SetActiveRecursively(false);
			}
			this.storeGrid.repositionNow = true;
		}
	}

	private void OnLevelStart(object obj, System.EventArgs args)
	{
		if (this.sceneManager != null && this.sceneManager.prefManager != null)
		{
			// Each length check skips an unlock whose flag or model is absent. For example, with
			// 15 levelComplete entries only model 1 is updated.
			if (this.zombiesEnabled.Length > 1 && this.sceneManager.prefManager.levelComplete.Length > 10)
			{
				this.zombiesEnabled[1] = this.sceneManager.prefManager.levelComplete[10];
			}
			if (this.zombiesEnabled.Length > 2 && this.sceneManager.prefManager.levelComplete.Length > 20)
			{
				this.zombiesEnabled[2] = this.sceneManager.prefManager.levelComplete[20];
			}
			if (this.zombiesEnabled.Length > 3 && this.sceneManager.prefManager.levelComplete.Length > 30)
			{
				this.zombiesEnabled[3] = this.sceneManager.prefManager.levelComplete[30];
			}
			int enabledCount = 0;
			foreach (bool zombieEnabled in this.zombiesEnabled)
			{
				enabledCount += zombieEnabled ? 1 : 0;
			}
			this.leftArrow.active = (enabledCount > 1);
			this.rightArrow.active = (enabledCount > 1);
		}
		// Order matters: the grid step sets storeSlots and nActiveModel, the asset step fills the
		// slots, and the hat step fills loadedHats. Show needs all three.
		this.SetupGrid();
		this.LoadAvailableAssets();
		this.InitZombieHatChoices();
		this.Show();
	}

	public void RefreshPurchases()
	{
		this.LoadAvailableAssets();
	}

	private void Show()
	{
		if (this.storeGrid == null)
		{
			return;
		}
		this.ResetRotations();
		this.zombieModels[this.nActiveModel].SetActiveRecursively(true);
		// Only the first loaded hat bound to the active model is attached and shown.
		foreach (GameObject hat in this.loadedHats)
		{
			if (hat != null && hat.GetComponent<AttachObject>().parentObj == this.zombieModels[this.nActiveModel])
			{
				hat.GetComponent<AttachObject>().AttachTo(this.zombieModels[this.nActiveModel]);
				hat.active = true;
				break;
			}
		}
		this.HighlightZombieHat();
	}

	private void Hide()
	{
		foreach (GameObject model in this.zombieModels)
		{
			model.SetActiveRecursively(false);
			TweenRotation rotation = model.GetComponent<TweenRotation>();
			if (rotation)
			{
				rotation.Reset();
				rotation.Play(true);
			}
		}
	}

	private void CycleZombie(int nDirection)
	{
		this.Hide();
		// Wraps past either end and recurses in the same direction past locked models. For
		// example, with enabled [T,F,F,T], stepping forward or back from 0 both land on 3.
		this.nActiveModel += nDirection;
		if (this.nActiveModel < 0)
		{
			this.nActiveModel = this.zombieModels.Length - 1;
		}
		else if (this.nActiveModel >= this.zombieModels.Length)
		{
			this.nActiveModel = 0;
		}
		if (!this.zombiesEnabled[this.nActiveModel])
		{
			this.CycleZombie(nDirection);
			return;
		}
		this.HighlightZombieHat();
		this.Show();
	}

	public void BackOutOfDressingRoom()
	{
		this.ResetRotations();
		// The visit count persists in SaveData, and every third visit (3, 6, 9 …) opens the offer
		// wall after 0.5 seconds.
		int visitCount = SaveData.GetInt("DressingRoomCount", 0, false);
		visitCount++;
		SaveData.SetInt("DressingRoomCount", visitCount, false);
		FlurryManager.ReportEvent("Visited Dressing Room");
		if (visitCount % 3 == 0)
		{
			SceneManager.ShowOfferwallDelayed(0.5f);
		}
	}

	public void ResetRotations()
	{
		for (int i = 0; i < this.zombieModels.Length; i++)
		{
			GameObject model = this.zombieModels[i];
			TweenRotation rotation = model.GetComponent<TweenRotation>();
			if (rotation == null)
			{
				rotation = model.AddComponent<TweenRotation>();
			}
			rotation.from = model.transform.rotation.eulerAngles;
			rotation.to.Set(0f, 180f, 0f);
			rotation.method = UITweener.Method.EaseInOut;
			rotation.style = UITweener.Style.Once;
			rotation.duration = 1f;
			rotation.Reset();
			rotation.Play(true);
		}
	}

	public void NextZombie()
	{
		this.CycleZombie(1);
	}

	public void PreviousZombie()
	{
		this.CycleZombie(-1);
	}

	private void HighlightZombieHat()
	{
		// Matches slot items by prefab name against the saved hat for the active model's type. The
		// stored name is null when that type has no pair.
		string storedZombieHatName = this.GetStoredZombieHatName(this.zombieModels[this.nActiveModel]);
		bool matched = false;
		foreach (GameObject slot in this.storeSlots)
		{
			DressingSlotHelper slotHelper = slot.GetComponent<DressingSlotHelper>();
			if (storedZombieHatName != null && slotHelper.prefabItem != null && slotHelper.prefabItem.name.CompareTo(storedZombieHatName) == 0)
			{
				slotHelper.Highlight.active = true;
				matched = true;
			}
			else
			{
				slotHelper.Highlight.active = false;
			}
		}
		// With no match, for instance when no pair is saved, slot 0 is highlighted instead, so
		// storeSlots must not be empty.
		if (!matched)
		{
			this.storeSlots[0].GetComponent<DressingSlotHelper>().Highlight.active = true;
		}
	}

	public void LoadAvailableAssets()
	{
		// Pairs slot i with vanityItems[i] and skips null slots. A non-null storeSlots must
		// therefore hold at least as many entries as vanityItems.
		for (int i = 0; i < this.vanityItems.Length; i++)
		{
			if (this.storeSlots != null && this.storeSlots[i] != null)
			{
				DressingSlotHelper slotHelper = this.storeSlots[i].GetComponent<DressingSlotHelper>();
				AttachObject item = this.vanityItems[i].GetComponent<AttachObject>();
				slotHelper.purchaseID = item.purchaseID;
				slotHelper.CanEnable = this.CheckPlayerOwns(item.purchaseID);
				this.storeSlots[i].SetActiveRecursively(true);
				slotHelper.ItemSprite.GetComponent<UISprite>().spriteName = (slotHelper.CanEnable ? item.displaySpriteEnabled : item.displaySpriteDisabled);
				slotHelper.prefabItem = this.vanityItems[i];
				slotHelper.ItemSprite.GetComponent<UISprite>().MakePixelPerfect();
				slotHelper.ItemSprite.GetComponent<UISprite>().MarkAsChanged();
			}
		}
		this.storeGrid.repositionNow = true;
	}

	public void RefreshAvailableItems()
	{
		foreach (GameObject slot in this.storeSlots)
		{
			DressingSlotHelper slotHelper = slot.GetComponent<DressingSlotHelper>();
			// Rechecks ownership for every slot, but only owned slots that hold an item get their
			// sprite updated. The rest keep the sprite they had.
			slotHelper.CanEnable = this.CheckPlayerOwns(slotHelper.purchaseID);
			if (slotHelper.CanEnable && slotHelper.prefabItem != null)
			{
				AttachObject item = slotHelper.prefabItem.GetComponent<AttachObject>();
				slotHelper.ItemSprite.GetComponent<UISprite>().spriteName = (slotHelper.CanEnable ? item.displaySpriteEnabled : item.displaySpriteDisabled);
				slotHelper.ItemSprite.GetComponent<UISprite>().MakePixelPerfect();
			}
		}
		this.storeGrid.repositionNow = true;
	}

	private bool CheckPlayerOwns(string purchaseID)
	{
		// The "none" item, which equips no hat, counts as owned even without a scene manager.
		if (purchaseID.CompareTo("none") == 0)
		{
			return true;
		}
		if (this.sceneManager == null || this.sceneManager.prefManager == null)
		{
			return false;
		}
		// Ownership is a substring test on purchasedItems. For example, ID "cap" counts as owned
		// when that string contains "cap:".
		return this.sceneManager.prefManager.purchasedItems.Contains(purchaseID + ":");
	}

	private void SetZombieHatPreference(GameObject zombie, string prefabName)
	{
		// Rebuilds the whole equippedItems string. It replaces the hat in every pair of this
		// model's type and drops pairs with an empty type. For example, "Creeper:HatA,Hammer:HatB"
		// with Hammer set to HatC becomes "Creeper:HatA,Hammer:HatC".
		string[] pairs = this.sceneManager.prefManager.equippedItems.Split(',');
		string key = GetZombieType(zombie);
		bool found = false;
		string equipped = string.Empty;
		// An empty string splits into one empty entry, which this check skips, so the result is
		// just "Key:prefabName".
		if (pairs.Length > 0 && pairs[0].Length > 0)
		{
			foreach (string pair in pairs)
			{
				string[] typeAndHat = pair.Split(':');
				if (typeAndHat[0] == key)
				{
					found = true;
					typeAndHat[1] = prefabName;
				}
				if (typeAndHat[0].Length > 0)
				{
					if (equipped.Length > 0)
					{
						equipped += ",";
					}
					equipped = equipped + typeAndHat[0] + ":" + typeAndHat[1];
				}
			}
		}
		// A type not yet stored is appended, and an empty prefabName stores "Key:".
		if (!found)
		{
			if (equipped.Length > 0)
			{
				equipped += ",";
			}
			equipped = equipped + key + ":" + prefabName;
		}
		this.sceneManager.prefManager.equippedItems = equipped;
	}

	private void InitZombieHatChoices()
	{
		string[] pairs = this.sceneManager.prefManager.equippedItems.Split(',');
		// Creates one inactive hat for each saved pair whose type names a model and whose hat name
		// matches a vanity item. Show later attaches and reveals it.
		if (pairs.Length > 0 && pairs[0].Length > 0)
		{
			foreach (string pair in pairs)
			{
				string[] typeAndHat = pair.Split(':');
				if (typeAndHat[0].Length > 0)
				{
					GameObject zombieModel = this.GetZombieFromTypeName(typeAndHat[0]);
					GameObject hatPrefab = this.GetHatFromTypeName(typeAndHat[1]);
					if (zombieModel != null && hatPrefab != null)
					{
						GameObject hat = (GameObject)Object.Instantiate(hatPrefab);
						hat.GetComponent<AttachObject>().parentObj = zombieModel;
						hat.active = false;
						this.loadedHats.Add(hat);
					}
				}
			}
		}
	}

	private void ClearAllSelections()
	{
		foreach (GameObject slot in this.storeSlots)
		{
			if (slot.active)
			{
				slot.GetComponent<DressingSlotHelper>().Highlight.active = false;
				slot.GetComponent<DressingSlotHelper>().Checkbox.active = false;
			}
		}
	}

	public void OnItemClicked(object sender, System.EventArgs e)
	{
		DressingSlotHelper dressingSlotHelper = sender as DressingSlotHelper;
		string keyName = dressingSlotHelper.prefabItem.GetComponent<AttachObject>().KeyName;
		string keyDescription = dressingSlotHelper.prefabItem.GetComponent<AttachObject>().KeyDescription;
		this.itemHeader.text = ((keyName == null || keyName.Length <= 0) ? string.Empty : Language.Get(keyName));
		this.itemDescription.text = ((keyDescription == null || keyDescription.Length <= 0) ? string.Empty : Language.Get(keyDescription));
		// Clicking a locked item, or the one already highlighted, only updates the text.
		if (dressingSlotHelper.CanEnable && !dressingSlotHelper.Highlight.active)
		{
			this.ClearAllSelections();
			dressingSlotHelper.Highlight.active = true;
			AttachObject wornHat = this.zombieModels[this.nActiveModel].GetComponentInChildren<AttachObject>();
			if (wornHat != null)
			{
				wornHat.DetachAndDestroy(1f);
			}
			// A real item is instantiated and attached, saved in both the inventory manager and
			// equippedItems, and recorded in loadedHats. The "none" item saves an empty hat name
			// instead.
			if (dressingSlotHelper.prefabItem.GetComponent<AttachObject>().purchaseID.CompareTo("none") != 0)
			{
				GameObject hat = (GameObject)Object.Instantiate(dressingSlotHelper.prefabItem);
				hat.GetComponent<AttachObject>().AttachTo(this.zombieModels[this.nActiveModel]);
				this.sceneManager.inventoryManager.SetZombieHatPreference(this.zombieModels[this.nActiveModel], dressingSlotHelper.prefabItem.name);
				this.SetZombieHatPreference(this.zombieModels[this.nActiveModel], dressingSlotHelper.prefabItem.name);
				this.ReplaceActiveHat(hat, this.zombieModels[this.nActiveModel]);
			}
			else
			{
				this.sceneManager.inventoryManager.SetZombieHatPreference(this.zombieModels[this.nActiveModel], string.Empty);
				this.SetZombieHatPreference(this.zombieModels[this.nActiveModel], string.Empty);
			}
		}
	}

	private string GetStoredZombieHatName(GameObject zombie)
	{
		// Returns the hat of the first pair for this type. This is an empty string when the hat
		// was cleared, and null when the type has no pair.
		string zombieType = GetZombieType(zombie);
		foreach (string pair in this.sceneManager.prefManager.equippedItems.Split(','))
		{
			string[] typeAndHat = pair.Split(':');
			if (typeAndHat[0].CompareTo(zombieType) == 0)
			{
				return typeAndHat[1];
			}
		}
		return null;
	}

	private void ReplaceActiveHat(GameObject newHat, GameObject zombie)
	{
		GameObject oldHat = null;
		// Unbinds and drops the first loaded hat for this zombie without destroying it. The worn
		// hat is removed in OnItemClicked.
		foreach (GameObject hat in this.loadedHats)
		{
			if (hat != null && hat.GetComponent<AttachObject>().parentObj == zombie)
			{
				hat.GetComponent<AttachObject>().parentObj = null;
				oldHat = hat;
				break;
			}
		}
		if (oldHat != null)
		{
			this.loadedHats.Remove(oldHat);
		}
		this.loadedHats.Add(newHat);
	}

	private GameObject GetZombieFromTypeName(string zombieType)
	{
		// Returns the first model carrying the component named by zombieType. Any other name,
		// including "unknown", gives null.
		foreach (GameObject model in this.zombieModels)
		{
			if ((model.GetComponent<Creeper>() != null && zombieType == "Creeper") || (model.GetComponent<Chunker>() != null && zombieType == "Chunker") || (model.GetComponent<Screamer>() != null && zombieType == "Screamer") || (model.GetComponent<Hammer>() != null && zombieType == "Hammer") || (model.GetComponent<Lurker>() != null && zombieType == "Lurker") || (model.GetComponent<Lunger>() != null && zombieType == "Lunger"))
			{
				return model;
			}
		}
		return null;
	}

	private GameObject GetHatFromTypeName(string hatType)
	{
		foreach (GameObject hat in this.vanityItems)
		{
			if (hat.name == hatType)
			{
				return hat;
			}
		}
		return null;
	}

	public static string GetZombieType(GameObject zombie)
	{
		// Checks the six types in this order and returns "unknown" for anything else, such as a
		// Herder.
		if (zombie.GetComponent<Creeper>() != null)
		{
			return "Creeper";
		}
		if (zombie.GetComponent<Chunker>() != null)
		{
			return "Chunker";
		}
		if (zombie.GetComponent<Screamer>() != null)
		{
			return "Screamer";
		}
		if (zombie.GetComponent<Hammer>() != null)
		{
			return "Hammer";
		}
		if (zombie.GetComponent<Lurker>() != null)
		{
			return "Lurker";
		}
		if (zombie.GetComponent<Lunger>() != null)
		{
			return "Lunger";
		}
		return "unknown";
	}
}

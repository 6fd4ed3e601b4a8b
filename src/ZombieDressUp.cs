using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dressing-room screen: shows one unlocked zombie model at a time and lets the player pick an
/// owned hat for it.
/// </summary>
public class ZombieDressUp : MonoBehaviour
{
	public GameObject leftArrow;

	public GameObject rightArrow;

	public GameObject[] zombieModels;

	public bool[] zombiesEnabled;

	public UIGrid storeGrid;

	public UILabel itemHeader;

	public UILabel itemDescription;

	public GameObject scrollPanel;

	private SceneManager sceneManager;

	public GameObject[] vanityItems;

	private GameObject[] storeSlots;

	private int nActiveModel;

	private List<GameObject> loadedHats = new List<GameObject>();

	private void Awake()
	{
		// Static events hold this instance, so OnDestroy must unsubscribe with matching handlers.
		SceneManager.LevelStarted += new System.EventHandler(OnLevelStart);
		DressingSlotHelper.ItemClicked += new System.EventHandler(OnItemClicked);
		this.sceneManager = SceneManager.getSceneManager();
		this.Hide();
		this.itemHeader.text = string.Empty;
		this.itemDescription.text = string.Empty;
		// The first zombie type is always unlocked; other code falls back to index 0 when a type
		// is locked.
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
			// NGUITools.RandomRange is inclusive at both ends, so any model index can be picked.
			this.nActiveModel = NGUITools.RandomRange(0, this.zombieModels.Length - 1);
			if (!this.zombiesEnabled[this.nActiveModel])
			{
				// A locked random pick falls back to the always-enabled first model.
				this.nActiveModel = 0;
			}
			this.storeSlots = GameObject.FindGameObjectsWithTag("DressingSlot");
			int num = 0;
			GameObject[] array = this.storeSlots;
			for (int i = 0; i < array.Length; i++)
			{
				GameObject gameObject = array[i];
				// Slots are renamed in the order the tag search returns them, which decides which
				// vanity item each slot receives later.
				gameObject.name = "slot" + num;
				num++;
				// Slots stay hidden until LoadAvailableAssets fills and reactivates them.
				gameObject.SetActiveRecursively(false);
			}
			this.storeGrid.repositionNow = true;
		}
	}

	private void OnLevelStart(object obj, System.EventArgs args)
	{
		if (this.sceneManager != null && this.sceneManager.prefManager != null)
		{
			// Each extra zombie type unlocks by completing a level: index 1 by level 10, 2 by 20,
			// 3 by 30, guarded against short arrays.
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
			int num = 0;
			bool[] array = this.zombiesEnabled;
			for (int i = 0; i < array.Length; i++)
			{
				bool flag = array[i];
				num += ((!flag) ? 0 : 1);
			}
			// Arrows only appear when there is more than one unlocked zombie to cycle through.
			this.leftArrow.active = (num > 1);
			this.rightArrow.active = (num > 1);
		}
		// Order matters: slots must exist before assets fill them, and saved hats must be loaded
		// before Show attaches one.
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
		foreach (GameObject current in this.loadedHats)
		{
			// Only the first saved hat belonging to the shown model is attached.
			if (current != null && current.GetComponent<AttachObject>().parentObj == this.zombieModels[this.nActiveModel])
			{
				current.GetComponent<AttachObject>().AttachTo(this.zombieModels[this.nActiveModel]);
				current.active = true;
				break;
			}
		}
		this.HighlightZombieHat();
	}

	private void Hide()
	{
		GameObject[] array = this.zombieModels;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			gameObject.SetActiveRecursively(false);
			TweenRotation component = gameObject.GetComponent<TweenRotation>();
			if (component)
			{
				component.Reset();
				component.Play(true);
			}
		}
	}

	/// <summary>
	/// Steps by nDirection with wraparound and recurses past locked models; index 0 is always
	/// enabled, so the recursion ends.
	/// </summary>
	private void CycleZombie(int nDirection)
	{
		this.Hide();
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
		int num = SaveData.GetInt("DressingRoomCount", 0, false);
		num++;
		SaveData.SetInt("DressingRoomCount", num, false);
		FlurryManager.ReportEvent("Visited Dressing Room");
		// Every third visit to the dressing room shows the offerwall after a short delay.
		if (num % 3 == 0)
		{
			SceneManager.ShowOfferwallDelayed(0.5f);
		}
	}

	public void ResetRotations()
	{
		for (int i = 0; i < this.zombieModels.Length; i++)
		{
			GameObject gameObject = this.zombieModels[i];
			TweenRotation component = gameObject.GetComponent<TweenRotation>();
			if (component == null)
			{
				component = gameObject.AddComponent<TweenRotation>();
			}
			component.from = gameObject.transform.rotation.eulerAngles;
			// Every model turns toward 180 degrees on y from wherever it currently faces.
			component.to.Set(0f, 180f, 0f);
			component.method = UITweener.Method.EaseInOut;
			component.style = UITweener.Style.Once;
			component.duration = 1f;
			component.Reset();
			component.Play(true);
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
		string storedZombieHatName = this.GetStoredZombieHatName(this.zombieModels[this.nActiveModel]);
		bool flag = false;
		GameObject[] array = this.storeSlots;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			DressingSlotHelper component = gameObject.GetComponent<DressingSlotHelper>();
			// Hat names in saved preferences are compared to the prefab asset names, not to
			// instance names.
			if (storedZombieHatName != null && component.prefabItem != null && component.prefabItem.name.CompareTo(storedZombieHatName) == 0)
			{
				component.Highlight.active = true;
				flag = true;
			}
			else
			{
				component.Highlight.active = false;
			}
		}
		// With no stored hat matched, the first slot is highlighted as the default choice.
		if (!flag)
		{
			this.storeSlots[0].GetComponent<DressingSlotHelper>().Highlight.active = true;
		}
	}

	public void LoadAvailableAssets()
	{
		int num = 0;
		GameObject[] array = this.vanityItems;
		for (int i = 0; i < array.Length; i++)
		{
			Object @object = array[i];
			// Vanity item i goes into slot i, so there must be at least as many slots as vanity
			// items or indexing overflows.
			if (this.storeSlots != null && this.storeSlots[num] != null)
			{
				DressingSlotHelper component = this.storeSlots[num].GetComponent<DressingSlotHelper>();
				AttachObject component2 = this.vanityItems[num].GetComponent<AttachObject>();
				component.purchaseID = component2.purchaseID;
				component.CanEnable = this.CheckPlayerOwns(component2.purchaseID);
				this.storeSlots[num].SetActiveRecursively(true);
				component.ItemSprite.GetComponent<UISprite>().spriteName = ((!component.CanEnable) ? component2.displaySpriteDisabled : component2.displaySpriteEnabled);
				component.prefabItem = this.vanityItems[num];
				component.ItemSprite.GetComponent<UISprite>().MakePixelPerfect();
				component.ItemSprite.GetComponent<UISprite>().MarkAsChanged();
			}
			num++;
		}
		this.storeGrid.repositionNow = true;
	}

	public void RefreshAvailableItems()
	{
		GameObject[] array = this.storeSlots;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			DressingSlotHelper component = gameObject.GetComponent<DressingSlotHelper>();
			component.CanEnable = this.CheckPlayerOwns(component.purchaseID);
			if (component.CanEnable && component.prefabItem != null)
			{
				AttachObject component2 = component.prefabItem.GetComponent<AttachObject>();
				component.ItemSprite.GetComponent<UISprite>().spriteName = ((!component.CanEnable) ? component2.displaySpriteDisabled : component2.displaySpriteEnabled);
				component.ItemSprite.GetComponent<UISprite>().MakePixelPerfect();
			}
		}
		this.storeGrid.repositionNow = true;
	}

	private bool CheckPlayerOwns(string purchaseID)
	{
		// Items with the purchase ID "none" count as owned without a purchase.
		if (purchaseID.CompareTo("none") == 0)
		{
			return true;
		}
		if (this.sceneManager == null || this.sceneManager.prefManager == null)
		{
			return false;
		}
		// Purchases are kept as one string of "id:" entries; the trailing colon stops one ID from
		// matching a longer ID that begins with it.
		return this.sceneManager.prefManager.purchasedItems.Contains(purchaseID + ":");
	}

	/// <summary>
	/// equippedItems holds "type:hat" pairs separated by commas; this replaces this zombie type's
	/// entry or appends a new one.
	/// </summary>
	private void SetZombieHatPreference(GameObject zombie, string prefabName)
	{
		string text = this.sceneManager.prefManager.equippedItems;
		char[] separator = new char[]
		{
			','
		};
		string[] array = text.Split(separator);
		string key = global::ZombieDressUp.GetZombieType(zombie);
		bool flag = false;
		string text2 = string.Empty;
		// An empty string splits into one empty entry, which is treated as no saved pairs.
		if (array.Length > 0 && array[0].Length > 0)
		{
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text3 = array2[i];
				string[] array3 = text3.Split(new char[]
				{
					':'
				});
				if (array3[0] == key)
				{
					flag = true;
					array3[1] = prefabName;
				}
				// Entries with an empty type are dropped while the string is rebuilt.
				if (array3[0].Length > 0)
				{
					if (text2.Length > 0)
					{
						text2 += ",";
					}
					text2 = text2 + array3[0] + ":" + array3[1];
				}
			}
		}
		if (!flag)
		{
			if (text2.Length > 0)
			{
				text2 += ",";
			}
			text2 = text2 + key + ":" + prefabName;
		}
		this.sceneManager.prefManager.equippedItems = text2;
	}

	/// <summary>
	/// Creates one inactive hat instance per saved pair; Show later attaches the one matching the
	/// displayed model.
	/// </summary>
	private void InitZombieHatChoices()
	{
		string text = this.sceneManager.prefManager.equippedItems;
		string[] array = text.Split(new char[]
		{
			','
		});
		if (array.Length > 0 && array[0].Length > 0)
		{
			string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text2 = array2[i];
				string[] array3 = text2.Split(new char[]
				{
					':'
				});
				if (array3[0].Length > 0)
				{
					GameObject zombieFromTypeName = this.GetZombieFromTypeName(array3[0]);
					GameObject hatFromTypeName = this.GetHatFromTypeName(array3[1]);
					// Pairs naming an unknown zombie type or hat are skipped, so an empty hat name
					// creates nothing.
					if (zombieFromTypeName != null && hatFromTypeName != null)
					{
						GameObject gameObject = (GameObject)Object.Instantiate(hatFromTypeName);
						gameObject.GetComponent<AttachObject>().parentObj = zombieFromTypeName;
						gameObject.active = false;
						this.loadedHats.Add(gameObject);
					}
				}
			}
		}
	}

	private void ClearAllSelections()
	{
		GameObject[] array = this.storeSlots;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			if (gameObject.active)
			{
				gameObject.GetComponent<DressingSlotHelper>().Highlight.active = false;
				gameObject.GetComponent<DressingSlotHelper>().Checkbox.active = false;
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
		// Clicking a locked or already-selected slot only updates the header and description text.
		if (dressingSlotHelper.CanEnable && !dressingSlotHelper.Highlight.active)
		{
			this.ClearAllSelections();
			dressingSlotHelper.Highlight.active = true;
			AttachObject componentInChildren = this.zombieModels[this.nActiveModel].GetComponentInChildren<AttachObject>();
			if (componentInChildren != null)
			{
				// The current hat is removed from the model after a one-second delay before the
				// new one goes on.
				componentInChildren.DetachAndDestroy(1f);
			}
			// A "none" item clears the hat: the empty preference is saved and no instance is
			// created.
			if (dressingSlotHelper.prefabItem.GetComponent<AttachObject>().purchaseID.CompareTo("none") != 0)
			{
				GameObject gameObject = (GameObject)Object.Instantiate(dressingSlotHelper.prefabItem);
				gameObject.GetComponent<AttachObject>().AttachTo(this.zombieModels[this.nActiveModel]);
				// The preference is written both to the inventory manager and to the local
				// equippedItems string.
				this.sceneManager.inventoryManager.SetZombieHatPreference(this.zombieModels[this.nActiveModel], dressingSlotHelper.prefabItem.name);
				this.SetZombieHatPreference(this.zombieModels[this.nActiveModel], dressingSlotHelper.prefabItem.name);
				this.ReplaceActiveHat(gameObject, this.zombieModels[this.nActiveModel]);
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
		string zombieType = global::ZombieDressUp.GetZombieType(zombie);
		string text = this.sceneManager.prefManager.equippedItems;
		string[] array = text.Split(new char[]
		{
			','
		});
		string[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			string text2 = array2[i];
			string[] array3 = text2.Split(new char[]
			{
				':'
			});
			if (array3[0].CompareTo(zombieType) == 0)
			{
				return array3[1];
			}
		}
		return null;
	}

	/// <summary>
	/// Drops the tracked hat for this zombie from the list and tracks the new one; the old instance
	/// is not destroyed here.
	/// </summary>
	private void ReplaceActiveHat(GameObject newHat, GameObject zombie)
	{
		GameObject gameObject = null;
		foreach (GameObject current in this.loadedHats)
		{
			if (current != null && current.GetComponent<AttachObject>().parentObj == zombie)
			{
				current.GetComponent<AttachObject>().parentObj = null;
				gameObject = current;
				break;
			}
		}
		if (gameObject != null)
		{
			this.loadedHats.Remove(gameObject);
		}
		this.loadedHats.Add(newHat);
	}

	private GameObject GetZombieFromTypeName(string zombieType)
	{
		GameObject[] array = this.zombieModels;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			if ((gameObject.GetComponent<Creeper>() != null && zombieType == "Creeper") || (gameObject.GetComponent<Chunker>() != null && zombieType == "Chunker") || (gameObject.GetComponent<Screamer>() != null && zombieType == "Screamer") || (gameObject.GetComponent<Hammer>() != null && zombieType == "Hammer") || (gameObject.GetComponent<Lurker>() != null && zombieType == "Lurker") || (gameObject.GetComponent<Lunger>() != null && zombieType == "Lunger"))
			{
				return gameObject;
			}
		}
		return null;
	}

	private GameObject GetHatFromTypeName(string hatType)
	{
		GameObject[] array = this.vanityItems;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			if (gameObject.name == hatType)
			{
				return gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Checked in a fixed order, so a model with several zombie components reports the first one
	/// found.
	/// </summary>
	public static string GetZombieType(GameObject zombie)
	{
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
		// Models with none of these components share the key "unknown" in saved preferences.
		return "unknown";
	}
}

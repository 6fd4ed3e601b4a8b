using UnityEngine;

public class StoreItemDisplayHelper : MonoBehaviour 
{
	public UILabel title;
	public UILabel description;
	
	public UISprite icon;

	public UILabel cost;
	public UISprite costicon;
	
	public UILabel banner;
	public UILabel buy;
	public UISprite bannerSprite;
	
	public UILabel counter;
	public GameObject counterRoot;
	// Set once StoreManager has moved the cost label into the place of a hidden cost icon.
	public bool costMoved;
	StoreManager.StoreItem itemObject;

	public StoreManager.StoreItem currentItem
	{
		get
		{
			return itemObject;
		}
		
		set
		{
			itemObject = value;
		}
	}
	
	public void Show () 
	{
		gameObject.SetActiveRecursively(true);
		// Must run after the recursive activation above, which also turns the counter on;
		// reversing them leaves it showing.
		counterRoot.SetActiveRecursively(false);
    }

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
}

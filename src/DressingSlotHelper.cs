/*
 * Slot widget that hides its checkbox and highlight whenever it is enabled, and forwards clicks to
 * a static event only while CanEnable is true.
 */
using UnityEngine;
using System;

public class DressingSlotHelper : MonoBehaviour {

	public GameObject Background;
	public GameObject Checkbox;
	public GameObject Highlight;

	public GameObject ItemSprite;
	
	/// <summary>
	/// Static, so one handler hears every slot; the sender tells which slot was clicked.
	/// </summary>
	public static event EventHandler ItemClicked;
	public bool CanEnable = false;
	public GameObject prefabItem;

	public String purchaseID;
	
	private void OnItemClicked()
	{
		if (ItemClicked != null)
		{
			ItemClicked(this, new EventArgs());
		}
	}

	public void OnEnable()
	{
		Checkbox.active = false;
		Highlight.active = false;
	}

	public void OnClick()
	{
		if (!CanEnable)
		{
			return;
		}

		OnItemClicked();
	}
}

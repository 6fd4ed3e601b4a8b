using UnityEngine;

public static class GameObjectUtil
{
	/// <summary>
	/// The first descendant (depth first, in child order) carrying the tag, or null.
	/// </summary>
	public static GameObject FindChildWithTag(GameObject parent, string tag)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.CompareTag(tag))
			{
				return child.gameObject;
			}
			GameObject found = FindChildWithTag(child.gameObject, tag);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}

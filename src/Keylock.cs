using UnityEngine;

public class Keylock : MonoBehaviour {

	public string levelToLoad;
	public int[] storedCode;
	public bool debugEnabled = false;

	int[] enteredCode;
	int index = 0;

	void Awake ()
	{
		// Sized from storedCode, which must be set before Awake runs.
		enteredCode = new int[storedCode.Length];
	}
	
	void ButtonClick (int code)
	{
		// With an empty stored code, every press is ignored.
		if (enteredCode.Length <= 0)
			return;
		
		// -1 means clear
		if (code == -1)
		{
			index = 0;
			gameObject.BroadcastMessage ("ResetButton");
			return;
		}
		
		// enter the digit
		enteredCode[index++] = code;

		// unlock if code matches
		if (index == enteredCode.Length)
		{
			// x reaches Length only if every digit matched.
			int x = 0;
			for (x = 0; x < enteredCode.Length; x++)
			{
				if (storedCode[x] != enteredCode[x])
				{
					break;
				}
			}
			 
			if (x == enteredCode.Length)
			{
				// turn gameObject off to prevent another press while loading
				gameObject.SetActiveRecursively (false);
				Application.LoadLevel (levelToLoad);
			}
			else
			{
				index = 0;		// wrong, try again
				gameObject.BroadcastMessage ("ResetButton");
			}
		}
		
		return;
	}
}

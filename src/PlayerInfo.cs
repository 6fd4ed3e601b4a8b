/*
 * On Start, pays a daily bonus that grows with the number of consecutive days played, then records
 * today's date. Payment waits for PrefManager's PrefsLoaded event when PrefManager has no instance
 * yet.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour {
	
	public int DailyBonus;
	public float CumulativeMultiplier;
	public int SecretLargeBonus;
	public int DaysToLargeBonus;
	
	int pendingBonus;
	
	
	// Use this for initialization
	void Start () 
	{
		CheckForDailyBonus();
		SaveLastPlayTime();
		
	}
	
	void CheckForDailyBonus()
	{
		// Returns 0 when no date is stored, so the first run pays nothing.
		int days = DaysSinceLastPlayed();
		if (days >= 1)
		{
	
			if (DailyBonus > 0 || SecretLargeBonus > 0)
			{
				// A gap of exactly one day extends the saved streak, and any longer gap restarts
				// it at 1.
				if (days == 1)
				{
					days = SaveData.GetInt("NumContinuousPlayDays", 0) + 1;
				}
				else 
				{
					days = 1;	
				}
				SaveData.SetInt("NumContinuousPlayDays", days);
				Debug.Log("Player has played continuously for " + days + " days");
											
				// For example, with CumulativeMultiplier 0.5 and day 3, the multiplier is 2.0, so
				// a DailyBonus of 10 pays 20.
				float multiplier = ((days-1) * CumulativeMultiplier) + 1.0f;
		
				int bonus = (int)(DailyBonus * multiplier);
	
				if (days >= DaysToLargeBonus)
				{
					Debug.Log("Player wins large bonus of " + SecretLargeBonus);
					
					bonus += SecretLargeBonus;
					// The streak is reset to 0 after the large bonus, so the next day counts as
					// day 1.
					SaveData.SetInt("NumContinuousPlayDays", 0);
				}
		
				Debug.Log("Player total daily bonus of " + bonus);	
		
				// The player's coins are PrefManager's, which may still be reading the saved progress.
				pendingBonus = bonus;
				if (PrefManager.getInstance() != null)
				{
					PayBonus(PrefManager.getInstance(), null);
				}
				else
				{
					PrefManager.PrefsLoaded += PayBonus;
				}
			}
		}
	
	}
	
	
	void PayBonus(System.Object obj, System.EventArgs args)
	{
		// It unsubscribes itself, so the bonus is paid only once even when this runs from the
		// event.
		PrefManager.PrefsLoaded -= PayBonus;
		PrefManager prefs = PrefManager.getInstance();
		prefs.playerCoins += pendingBonus;
		prefs.WritePrefs();
	}
	
	void SaveLastPlayTime()
	{
		System.DateTime currTime = System.DateTime.Now;
		SaveData.SetInt("LastPlayedDay", currTime.Day);
		SaveData.SetInt("LastPlayedMonth", currTime.Month);		
		SaveData.SetInt("LastPlayedYear", currTime.Year);
		SaveData.SaveToDisk();
	}
	
	//Days since last play
	int DaysSinceLastPlayed()
	{
		System.DateTime currTime = System.DateTime.Now;
		
		int storedDay = SaveData.GetInt("LastPlayedDay", 0);
		int storedMonth = SaveData.GetInt("LastPlayedMonth", 0);
		int storedYear = SaveData.GetInt("LastPlayedYear", 0);
		if (storedDay == 0 || storedMonth == 0 || storedYear == 0)
		{
			return 0;
		}
		
		// The stored date is midnight and the current time is not, so Days truncates. Yesterday's
		// date read at 10:00 today gives 1 day 10 hours, which counts as 1.
		System.DateTime storedTime = new System.DateTime(storedYear,storedMonth,storedDay);
		
		System.TimeSpan timeSpan = currTime.Subtract (storedTime);
		Debug.Log("DaysSinceLastPlayed = " + timeSpan.Days);
		return timeSpan.Days;
		
	}
}

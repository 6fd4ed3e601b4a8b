/*
 * Keeps game state that lasts across scene loads: humans defeated, zombies lost, starting zombies,
 * the next level name, a pause flag and a score table indexed by level. Scores and brain ratings
 * come from these counters plus SceneManager's awarded bait brains.
 */
using UnityEngine;

public class zombieApocalypse : MonoBehaviour 
{
	public int numHumansDefeated;
	public int numStartingZombies;
	public int numZombiesLost;
	public levelData[] levelScores;
	
	public bool game_paused;

	
	private string levelToLoad = "dev_levelSelect";
	public int maxLevels = 200; 
		
				// Use this for initialization
	void Start () 
	{
		// The table holds maxLevels entries indexed by build level index, so it must be filled
		// here before checkHighScore, getHighScore or saveHighScore run.
		levelScores = new levelData[maxLevels];
		
		for(int i = 0; i < maxLevels; i++)
		{
			levelScores[i] = new levelData();
			
		}
		
		// Keeps this object alive through level loads so the counters carry over, and
		// zombieWatcher finds it by name.
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void Awake()
	{
	}
	
	
	// Update is called once per frame
	void Update ()
	{
	}
	

	public void setNextLevel(string level)
	{
		
		levelToLoad = level;
	}
	
	public string getNextLevel()
	{
		return levelToLoad;
	}	
	
	
	public void setNumHumansDefeated()
	{
		numHumansDefeated++;
	}	

	public int getNumHumansDefeated()
	{
		
		return numHumansDefeated;
	}
	
	
	public void setNumZombiesLost()
	{
		numZombiesLost++;
	}	

	
	public int getNumZombiesRemaining()
	{
		// Counts each defeated human as one more zombie: 3 starting, 2 defeated and 4 lost leaves
		// 1.
		return numHumansDefeated - numZombiesLost + numStartingZombies; 	

	}
	
	public int getNumZombiesLost()
	{
		return numZombiesLost; 	
	}	
	

	public double getLevelScore()
	{
		// With 4 humans, 1 bait brain, 3 starting zombies and 1 lost, the score is (2000 + 1000) ×
		// 6 = 18000.
		double totalScore = numHumansDefeated*500;

		totalScore += SceneManager.getSceneManager().awardedBaitBrains * 1000;

		totalScore *= (numHumansDefeated - numZombiesLost + numStartingZombies); 
		
		return totalScore;
	}
	
	public void clearRecords()
	{
		numHumansDefeated = 0;
		numZombiesLost = 0;
		levelToLoad = "dev_levelSelect";
	}
	
	public void setStartingZombies()
	{
		clearRecords();
		
		// Counts zombie-tagged objects right after the counters are reset, so the scene must
		// already hold its zombies.
		numStartingZombies = GameObject.FindGameObjectsWithTag("Zombie").Length;
	}
	
	public bool checkHighScore()
	{	
		bool needToSave = false;
		
		// Only a strictly higher score replaces the stored one for the loaded level index.
		if(levelScores[Application.loadedLevel].highScore < getLevelScore())
		{
			needToSave = true;
			levelScores[Application.loadedLevel].highScore = getLevelScore();
		}
		
		return needToSave;
	} 

	public double getHighScore(int levelIndex)
	{
		
		return levelScores[levelIndex].highScore;

	} 
	
	
	public int getBrainsEarned()
	{
		double maximumScore;
		
		float firstMark = .25f;
		float secondMark = .5f;
		float thirdMark = .75f;

		int brainsEarned = 0;
		
		maximumScore = numHumansDefeated*500;

		maximumScore += SceneManager.getSceneManager().awardedBaitBrains * 1000;

		// The maximum assumes no zombies are lost. In the example that is 3000 × 7 = 21000, and
		// 18000 is above 75 % of it, so 3 brains. With no humans and no bait brains both values
		// are 0, giving 0 brains.
		maximumScore *= numHumansDefeated + numStartingZombies;  
		

		if(getLevelScore() > maximumScore * thirdMark) 
		{
			brainsEarned = 3;
		}
		else if(getLevelScore() > maximumScore * secondMark) 
		{
			brainsEarned = 2;
		}
		else if(getLevelScore() > maximumScore * firstMark) 
		{
			brainsEarned = 1;
			
		}
		
		return brainsEarned;
		
	}
	
	public int getHighScoreBrainsEarned(int levelIndex)
	{
		return levelScores[levelIndex].brainsEarned;

	} 
	
	public void saveHighScore(int levelIndex)
	{
		levelScores[levelIndex].highScore = getLevelScore();
		levelScores[levelIndex].brainsEarned = getBrainsEarned();			
	} 
	
	
	public void setPause()
	{
		// Each call flips the flag, so two calls bring it back to where it started.
		if(game_paused)
		{
			game_paused = false;
		}
		else
		{
			game_paused = true;
		}
		
	}
	
	
	public bool getPause()
	{
		return (game_paused);
	}


	public class levelData
	{
		public double highScore;
		public int brainsEarned;
		
	}	
}

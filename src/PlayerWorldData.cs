/*
 * Per-world progress. Init sizes the level records from the world's level count in WorldsData, and
 * the other methods count completed levels or find the first unfinished one.
 */
using System;

[Serializable]
public class PlayerWorldData
{
	public int id;
	public bool visible;
    
	private PlayerLevelData[] levelsData;
	
	public PlayerWorldData()
	{}
	
	public void Init(int id)
	{
		this.id = id;
		// The world with id 666 starts hidden; every other world starts visible.
		this.visible = id != 666;
		
		int count = WorldsData.SharedInstance.GetWorldDataById(id).levelCount;
		levelsData = new PlayerLevelData[count];
		for(int i = 0; i < count; i++)
		{
			levelsData[i] = new PlayerLevelData();
		}
	}
	
	public PlayerLevelData GetLevelData(int levelIndex)
	{
		return levelsData[levelIndex];
	}
	
	public int CompletedLevels()
	{
		int completedLevels = 0;
		foreach(PlayerLevelData levelData in levelsData)
		{
			if(levelData.IsCompleted())
			{
				completedLevels++;
			}
		}
		
		return completedLevels;
	}
	
	public int GetFirstIncompleteLevelIndex()
	{
		for(int i = 0; i < levelsData.Length; i++)
		{
			if(!levelsData[i].IsCompleted())
			{
				return i;
			}
		}
		
		// -1 means every level is completed.
		return -1;
	}
}

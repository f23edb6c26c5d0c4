/*
 * Keeps the player's volume settings and per-world progress as a lazily created singleton, saved
 * with BinaryFormatter in the persistent data path. On first access, SharedInstance either loads
 * the file and adds records for worlds that appeared in WorldsData since the save, or creates
 * fresh data and saves it. Either way it then builds an id lookup. The remaining methods choose
 * the next world to play from completion counts and visibility.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class PlayerData
{
	private static PlayerData sharedInstance = null;
	public static PlayerData SharedInstance
	{
		get
		{
			if (sharedInstance == null)
			{
				if (File.Exists(Application.persistentDataPath + "/PlayerData.gd"))
				{
					BinaryFormatter bf = new BinaryFormatter();
					using (FileStream file = File.Open (Application.persistentDataPath + "/PlayerData.gd", FileMode.Open))
					{
						sharedInstance = (PlayerData)bf.Deserialize(file);
					}
					
					sharedInstance.CheckNewData();
				}
				else
				{
					sharedInstance = new PlayerData();
					sharedInstance.Init();
					sharedInstance.Save();
				}
				
				sharedInstance.InitAuxiliaryData();
			}
			return sharedInstance;
		}
	}
	
	public float fxVolume;
	public float musicVolume;
	
	/// <summary>
	/// Player records in catalog order at creation; worlds added later are appended at the end.
	/// </summary>
	private PlayerWorldData[] worldsData;
	/// <summary>
	/// Rebuilt after every load, so lookups by id also find appended worlds.
	/// </summary>
	private Dictionary<int, PlayerWorldData> worldsDataDictionary;
	
	public PlayerData()
	{}
	
	private void Init()
	{
		fxVolume = 1;
		musicVolume = 1;
		
		worldsData = new PlayerWorldData[WorldsData.SharedInstance.Count()];
		for(int i = 0; i < worldsData.Length; i++)
		{
			worldsData[i] = new PlayerWorldData();
			worldsData[i].Init(WorldsData.SharedInstance.GetWorldDataByIndex(i).id);
		}
	}
	
	private void InitAuxiliaryData()
	{
		worldsDataDictionary = new Dictionary<int, PlayerWorldData>();
		foreach(PlayerWorldData worldData in worldsData)
		{
			worldsDataDictionary[worldData.id] = worldData;
		}
	}
	
	public void Save()
	{
		BinaryFormatter bf = new BinaryFormatter();
		// Overwrites the file with the shared instance.
		FileStream file = File.Create (Application.persistentDataPath + "/PlayerData.gd");
		bf.Serialize(file, sharedInstance);
		file.Close();
	}
	
	public void Reset()
	{
		File.Delete (Application.persistentDataPath + "/PlayerData.gd");
		// The next SharedInstance access creates, initializes and saves fresh data.
		sharedInstance = null;
	}
	
	public PlayerWorldData GetWorldDataByIndex(int worldIndex)
	{
		return worldsData[worldIndex];
	}
	
	public PlayerWorldData GetWorldDataById(int worldId)
	{
		return worldsDataDictionary[worldId];
	}
	
	public int GetNextWorldIndex(int currentWorldId, bool allWorldsComplete)
	{
		// Moves to the following world when all worlds are complete, or when that world is visible
		// and unfinished. Otherwise it falls back to the first visible unfinished world. Example
		// with the current world at index 1 of 3: index 2 is returned if that world is visible and
		// unfinished; otherwise the search result is returned, which is -1 if none is left.
		int currentWorldIndex = Array.IndexOf(worldsData, worldsDataDictionary[currentWorldId]);
		if(currentWorldIndex < (worldsData.Length - 1))
		{
			PlayerWorldData nextWorldData = worldsData[currentWorldIndex + 1];
			if(allWorldsComplete || (nextWorldData.visible && nextWorldData.CompletedLevels() < WorldsData.SharedInstance.GetWorldDataById(nextWorldData.id).levelCount))
			{
				return currentWorldIndex + 1;
			}
			else
			{
				return GetNextIncompleteWorldIndex();
			}
		}
		else
		{
			return GetNextIncompleteWorldIndex();
		}
	}
	
	public int GetNextIncompleteWorldIndex()
	{
		foreach(PlayerWorldData playerWorldData in worldsData)
		{
			WorldData worldData = WorldsData.SharedInstance.GetWorldDataById(playerWorldData.id);
			if(playerWorldData.visible && playerWorldData.CompletedLevels() < worldData.levelCount)
			{
				// Returns the catalog index from WorldsData, not a position in worldsData.
				return worldData.index;
			}
		}
		
		return -1;
	}
	
	public bool AllWorldsComplete()
	{
		// Visibility is ignored here, so hidden worlds count too.
		foreach(PlayerWorldData playerWorldData in worldsData)
		{
			if(playerWorldData.CompletedLevels() < WorldsData.SharedInstance.GetWorldDataById(playerWorldData.id).levelCount)
			{
				return false;
			}
		}
		return true;
	}
	
	private void CheckNewData()
	{
		int worldCount = WorldsData.SharedInstance.Count();
		// Only growth in the world count is handled. Example: a save with 3 worlds and a catalog
		// of 5 is resized to 5 slots, leaving slots 3 and 4 null. Each catalog id not already
		// present then fills the next free slot.
		int newWorlds = worldCount - sharedInstance.worldsData.Length;
		if(newWorlds > 0)
		{
			int currentIndex = worldsData.Length;
			Array.Resize(ref worldsData, worldCount);
			for(int i = 0; i < worldCount; i++)
			{
				WorldData worldData = WorldsData.SharedInstance.GetWorldDataByIndex(i);
				bool worldFound = false;
				foreach(PlayerWorldData playerWorldData in worldsData)
				{
					if(playerWorldData != null && playerWorldData.id == worldData.id)
					{
						worldFound = true;
						break;
					}
				}
				
				if(!worldFound)
				{
					worldsData[currentIndex] = new PlayerWorldData();
					worldsData[currentIndex].Init(worldData.id);
					currentIndex++;
				}
			}
		}
	}
}

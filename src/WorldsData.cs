/*
 * Reads the world catalog from the "Worlds" XML text resource on first SharedInstance access. Each
 * World element becomes a WorldData holding its position in the file, its id and level count,
 * optional help-hand grid points per level, and the levels that have tutorial text. Worlds are
 * kept in file order for lookup by index and in a dictionary for lookup by id. Names and tutorial
 * texts come from SmartLocalization, using keys built from the id.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Xml.Linq;

public class HelpHandData
{
	/// <summary>
	/// Grid points for one level's help hand, in XML order.
	/// </summary>
	public List<Vector2> gridPoints;
	
	public HelpHandData(List<Vector2> gridPoints)
	{
		this.gridPoints = gridPoints;
	}
}

public class WorldData
{
	public int index;
	public int id;
	public int levelCount;
	
	private Dictionary<int, HelpHandData> helpHandsData;
	/// <summary>
	/// Only the presence of a level index matters; every stored value is true.
	/// </summary>
	private Dictionary<int, bool> tutorialTextsData;
	
	public WorldData(int index, int id, int levelCount, Dictionary<int, HelpHandData> helpHandsData, Dictionary<int, bool> tutorialTextsData)
	{
		this.index = index;
		this.id = id;
		this.levelCount = levelCount;
		this.helpHandsData = helpHandsData;
		this.tutorialTextsData = tutorialTextsData;
	}
	
	public String Name
	{
		get
		{
			return SmartLocalization.LanguageManager.Instance.GetTextValue("World." + id);
		}
	}
	
	public HelpHandData GetHelpHandData(int levelIndex)
	{
		return helpHandsData.ContainsKey(levelIndex) ? helpHandsData[levelIndex] : null;
	}

	public string GetTutorialText(int levelIndex)
	{
		// Key example: world 3, level 2 gives "Tutorial.3.2".
		return tutorialTextsData.ContainsKey(levelIndex) ? SmartLocalization.LanguageManager.Instance.GetTextValue("Tutorial." + id + "." + levelIndex) : null;
	}
}

public class WorldsData
{
	private static WorldsData sharedInstance = null;
	public static WorldsData SharedInstance
	{
		get
		{
			if(sharedInstance == null)
			{
				sharedInstance = new WorldsData();
				sharedInstance.Init();
			}
			return sharedInstance;
		}
	}
	
	private List<WorldData> data;
	private Dictionary<int, WorldData> dataDictionary;
	
	public WorldsData()
	{
	}
	
	private void Init()
	{
		data = new List<WorldData>();

		TextAsset asset = Resources.Load<TextAsset>("Worlds");
		XDocument xmlDocument = XDocument.Parse(asset.text);
		
		int currentWorldIndex = 0;
		foreach(XElement element in xmlDocument.Root.Elements("World"))
		{
			// A World element with a missing or non-numeric Id or LevelCount throws and stops the
			// whole load.
			int id = Convert.ToInt32(element.Element("Id").Value);
			int levelCount = Convert.ToInt32(element.Element("LevelCount").Value);
			
			//HELP HANDS
			Dictionary<int, HelpHandData> helpHandsData = new Dictionary<int, HelpHandData>();
			XElement helpHandsElement = element.Element("HelpHands");
			if(helpHandsElement != null)
			{
				foreach(XElement helpHandElement in helpHandsElement.Elements("HelpHand"))
				{
					int levelIndex = Convert.ToInt32(helpHandElement.Element("LevelIndex").Value);
					List<Vector2> gridPoints = new List<Vector2>();
					foreach(XElement gridPointsHandElement in helpHandElement.Element("GridPoints").Elements("GridPoint"))
					{
						Vector2 gridPoint = new Vector2(Convert.ToInt32(gridPointsHandElement.Element("X").Value),
							Convert.ToInt32(gridPointsHandElement.Element("Y").Value));
						gridPoints.Add(gridPoint);
					}
					// A repeated level index keeps the last help hand.
					helpHandsData[levelIndex] = new HelpHandData(gridPoints);
				}
			}
			
			//TUTORIAL TEXTS
			Dictionary<int, bool> tutorialTextsData = new Dictionary<int, bool>();
			XElement tutorialTextsElement = element.Element("TutorialTexts");
			if(tutorialTextsElement != null)
			{
				foreach(XElement tutorialTextElement in tutorialTextsElement.Elements("TutorialText"))
				{
					int levelIndex = Convert.ToInt32(tutorialTextElement.Element("LevelIndex").Value);
					tutorialTextsData[levelIndex] = true;
				}
			}
			
			data.Add(new WorldData(currentWorldIndex, id, levelCount, helpHandsData, tutorialTextsData));
			
			currentWorldIndex++;
		}
		
		dataDictionary = new Dictionary<int, WorldData>();
		foreach(WorldData worldData in data)
		{
			// A repeated id maps to the last world that has it.
			dataDictionary[worldData.id] = worldData;
		}
	}
	
	public WorldData GetWorldDataByIndex(int worldIndex)
	{
		return data[worldIndex];
	}
	
	public WorldData GetWorldDataById(int worldId)
	{
		// An unknown id throws KeyNotFoundException.
		return dataDictionary[worldId];
	}
	
	public int Count()
	{
		return data.Count;
	}
}

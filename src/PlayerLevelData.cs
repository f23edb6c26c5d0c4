/*
 * Records whether one level is completed; OnCompleted marks it and returns whether it was already
 * completed.
 */
using System;

[Serializable]
public class PlayerLevelData
{
	private bool completed;
	
	public PlayerLevelData()
	{}
	
	public bool IsCompleted()
	{
		return completed;
	}

	public bool OnCompleted()
	{
		if(completed)
		{
			return true;
		}
		
		completed = true;
		return false;
	}
}

/*
 * Pools inactive blocks by runtime type name. Return deactivates a block and stores it under its
 * type's name. Get hands back the oldest stored block for a name, or null if none is stored. Init
 * must run before either method.
 */
using System.Collections.Generic;

using UnityEngine;

public class BlockCache
{
	private Dictionary<string, List<Block>> blocks;
	
	public BlockCache()
	{}
	
	public void Init()
	{
		blocks = new Dictionary<string, List<Block>>();
	}
	
	public void Return(Block block)
	{
		block.gameObject.SetActive(false);
		
		var name = block.GetType().Name;
		if(!blocks.ContainsKey(name))
		{
			blocks[name] = new List<Block>();
		}
		
		blocks[name].Add(block);
	}
	
	public Block Get(string typeName)
	{
		if(!blocks.ContainsKey(typeName))
		{
			return null;
		}
		
		var list = blocks[typeName];
		if(list.Count == 0)
		{
			return null;
		}
		
		var block = list[0];
		list.RemoveAt(0);
		
		return block;
	}
}

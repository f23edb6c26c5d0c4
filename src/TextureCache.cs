using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads each texture from Resources once, on first request, and keeps it.
/// </summary>
public class TextureCache {

	private Dictionary<string, Texture> textures;

	public TextureCache() {
	}

	private static TextureCache sharedInstance = null;
	public static TextureCache SharedInstance {
		get {
			if (sharedInstance == null) {
				sharedInstance = new TextureCache();
				sharedInstance.Init();
			}
			return sharedInstance;
		}
	}

	private void Init() {
		textures = new Dictionary<string, Texture>();
	}

	public Texture Get(string name) {
		if (!textures.ContainsKey(name)) {
			textures[name] = Resources.Load<Texture>(name);
		}
		return textures[name];
	}
}

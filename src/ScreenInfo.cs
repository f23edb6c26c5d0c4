/*
 * Gives the main camera's visible world height and width, truncated to whole units.
 */
using UnityEngine;

public class ScreenInfo {
	public static int WorldHeight {
		get {
			return (int)(Camera.main.orthographicSize * 2);
		}
	}

	public static int WorldWidth {
		get {
			return (int)((float)WorldHeight / (float)Screen.height * Screen.width);
		}
	}
}

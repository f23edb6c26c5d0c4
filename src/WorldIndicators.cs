/*
 * Places one indicator prefab per world in a row centred on this object and enlarges the selected
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldIndicators : AnimatedBehaviour {

	private const float INTERVAL_X = 50f;

	private List<Transform> worldIndicatorTransforms;



	public void Init(int worldCount) {		
		worldIndicatorTransforms = new List<Transform>();
		for(int i = 0; i < worldCount; ++i) {
			// Centres the row on x = 0; for example, 3 worlds go at -50, 0 and 50.
			float positionX = -(worldCount - 1) * INTERVAL_X / 2f + i * INTERVAL_X;
			GameObject go = (GameObject)Instantiate(
				Resources.Load("WorldIndicator"), 
				new Vector3(positionX, 0f, 0f), 
				Quaternion.identity
			);
			go.transform.SetParent(transform, false);
			worldIndicatorTransforms.Add(go.transform);
		}
	}

	public void ChangeSelectedWorldIndex(int worldIndex, int previousWorldIndex) {
		// -1 means nothing was selected yet, so there is no indicator to shrink back to scale 1.
		if(previousWorldIndex != -1) {
			Run(new ScaleAnimation(worldIndicatorTransforms[previousWorldIndex], 0.5f, 1f));
		}
		Run(new ScaleAnimation(worldIndicatorTransforms[worldIndex], 0.5f, 2f));
	}
}

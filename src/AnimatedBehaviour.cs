using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the components that play animations: Run starts one, and every frame each running animation
/// is updated until it returns false.
/// </summary>
public class AnimatedBehaviour : MonoBehaviour {
	private List<GenericAnimation> animations;

	protected virtual void Awake() {
		animations = new List<GenericAnimation>();
	}

	public void Run(GenericAnimation animation) {
		animation.Start();
		animations.Add(animation);
	}

	public void StopAllAnimations() {
		animations.Clear();
	}

	/// <summary>
	/// Stops the running animations whose target is the given transform.
	/// </summary>
	public void StopAnimations(Transform target) {
		animations.RemoveAll(animation => IsTarget(animation, target));
	}

	public int GetAnimationCount(Transform target) {
		return animations.FindAll(animation => IsTarget(animation, target)).Count;
	}

	private static bool IsTarget(GenericAnimation animation, Transform target) {
		return animation.target is Transform && (Transform)animation.target == target;
	}

	protected virtual void Update() {
		// Works on a copy: an animation may run, stop or be stopped from inside another's Update. One
		// that starts this frame gets its first Update on the next.
		foreach (GenericAnimation animation in animations.ToArray()) {
			if (animations.Contains(animation) && !animation.Update()) {
				animations.Remove(animation);
			}
		}
	}
}

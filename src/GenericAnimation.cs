/*
 * Base animation with a target and tag; default Start does nothing and Update always returns true.
 */
using UnityEngine;

public class GenericAnimation {
	public object target;
	public string tag;
	
	public GenericAnimation(object target) {
		this.target = target;
	}
	
	public virtual void Start() {
	}

	public virtual bool Update() {
		return true;
	}
}

/*
 * Base animation that also keeps its target under a typed field.
 */
using UnityEngine;

public class ObjectAnimation<T> : GenericAnimation {
	public T obj;
	
	public ObjectAnimation(T obj) : base(obj) {
		this.obj = obj;
	}
	
}

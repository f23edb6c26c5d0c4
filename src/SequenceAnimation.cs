/*
 * Runs child animations in order, starting each when the previous one's Update returns false, and
 * can repeat forever or for a set number of passes.
 */
using UnityEngine;

public class SequenceAnimation : ObjectAnimation<object> {
	private GenericAnimation[] animations;
	private int index;
	private int totalRuns;
	private int runs;
	private bool repeat;
	
	public SequenceAnimation(params GenericAnimation[] animations) : this(null, false, -1, animations) {
	}
	
	public SequenceAnimation(object target, GenericAnimation[] animations) : this(target, false, -1, animations) {
	}
	
	public SequenceAnimation(object target, bool repeat, GenericAnimation[] animations) : this(target, repeat, -1, animations) {
	}
	
	public SequenceAnimation(object target, bool repeat, int totalRuns, GenericAnimation[] animations) : base(target) {
		this.animations = animations;
		this.repeat = repeat;
		this.totalRuns = totalRuns;
	}
	
	public override void Start() {
		if(animations.Length > 0) {
			animations[0].Start();
		}
	}
	
	public override bool Update() {
		if(index == animations.Length) {
			if(repeat) {
				if(totalRuns != -1) {
					++runs;
					// totalRuns counts full passes: with 2, the first pass ends with runs at 1 and
					// restarts, the second with runs at 2 and stops.
					if(runs == totalRuns) {
						return false;
					}
				}
				index = 0;
				animations[0].Start();
			} else {
				return false;
			}
		}
		// The next child is started here but first updated on the following call.
		if(!animations[index].Update()) {
			++index;
			if(index < animations.Length) {
				animations[index].Start();
			}
		}
		return true;
	}
}

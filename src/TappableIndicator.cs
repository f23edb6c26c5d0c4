/// <summary>
/// The tap hint shown on a block that can be tapped; once the block is tapped the hint is detached and
/// plays its own way out.
/// </summary>
public class TappableIndicator : AnimatedBehaviour {
}

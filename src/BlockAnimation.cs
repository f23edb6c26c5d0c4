/// <summary>
/// Runs its code once, on its first Update, and ends; used to act at a point in a sequence.
/// </summary>
public class BlockAnimation : GenericAnimation {
	private System.Action block;

	public BlockAnimation(System.Action block) : base(null) {
		this.block = block;
	}

	public override bool Update() {
		block();
		return false;
	}
}

using UnityEngine;

/// <summary>
/// Demo: wait 2 seconds, tap one area colour block, then the other once things settle, and show the
/// title 1.5 seconds later.
/// </summary>
public class WorldUI666 : WorldUI {

	public override void UpdateLevel() {
		if(!initialized || state != State.Showing) return;

		stepTimeElapsed += Time.deltaTime;

		switch(step) {
			case 0:
				if(stepTimeElapsed > 2f) {
					AdvanceStep();
				}
				break;
			case 1:
				Block block = level.BlocksAt(new Vector2(9f, 12f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 2:
				if(!level.AllBlocksNormal()) break;
				block = level.BlocksAt(new Vector2(15f, 12f))[0];
				block.OnClick();
				AdvanceStep();
				break;
			case 3:
				if(stepTimeElapsed < 1.5f) break;
				ShowTitle();
				AdvanceStep();
				break;
		}
	}
}

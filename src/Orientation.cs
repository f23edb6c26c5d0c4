/// <summary>
/// The way an expand or wind block faces on the grid; Up is toward smaller grid y.
/// </summary>
public enum Orientation {
	Up,
	Right,
	Down,
	Left
}

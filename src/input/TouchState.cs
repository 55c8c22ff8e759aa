namespace input
{
	/// <summary>
	/// Phase of one touch (or of the left mouse button) in the current frame.
	/// </summary>
	public enum TouchState
	{
		TOUCH_NONE,
		TOUCH_DOWN,
		TOUCH_MOVE,
		TOUCH_UP
	}
}

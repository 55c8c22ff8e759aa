namespace input
{
	/// <summary>
	/// One touch point in one frame: screen position in pixels, finger id, phase and the time in
	/// milliseconds since the level loaded.
	/// </summary>
	public class TouchData
	{
		public int x;
		public int y;
		public int id;
		public TouchState touchState = TouchState.TOUCH_NONE;
		public uint time;
	}
}

// Stand-in for UnityEngine.AsyncOperation (completed by Engine.Frame on a later frame).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal int readyFrame;
		internal string sceneName;

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		internal AsyncOperation()
		{
			readyFrame = Time.frameCount + 1;
			Engine.operations.Add(this);
		}
	}
}

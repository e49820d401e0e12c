// Stand-in for the Unity engine: a background job (scene load) a coroutine can wait for.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		public float progress { get { return isDone ? 1f : 0f; } }

		internal AsyncOperation(bool done) { isDone = done; }
		internal void Finish() { isDone = true; }
	}
}

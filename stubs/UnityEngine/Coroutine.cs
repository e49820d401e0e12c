// Stand-in for the Unity engine: a running coroutine, stepped by StandInPlayer.Frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal bool mDone;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWait;
		float mUntil;
		int mFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator root)
		{
			mOwner = owner;
			mStack.Push(root);
		}

		// Whether what it waits for is over; endOfFrame: this is the end-of-frame pass.
		internal bool Ready(bool endOfFrame)
		{
			if (mDone) return false;
			if (mWait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= mFrame) return false;
			if (mWait is WaitForSeconds) return Time.time >= mUntil;
			if (mWait is Coroutine) return ((Coroutine)mWait).mDone;
			if (mWait is WWW) return ((WWW)mWait).isDone;
			if (mWait is AsyncOperation) return ((AsyncOperation)mWait).isDone;
			return true;
		}

		internal void Step()
		{
			while (!mDone)
			{
				if (!mOwner || !mOwner.gameObject.activeInHierarchy) { mDone = true; return; }
				IEnumerator top = mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); mDone = true; return; }
				if (!more)
				{
					mStack.Pop();
					if (mStack.Count == 0) mDone = true;
					continue;
				}
				mWait = top.Current;
				mFrame = Time.frameCount;
				if (mWait is IEnumerator) { mStack.Push((IEnumerator)mWait); continue; }
				if (mWait is WaitForSeconds) mUntil = Time.time + ((WaitForSeconds)mWait).mSeconds;
				return;
			}
		}
	}
}

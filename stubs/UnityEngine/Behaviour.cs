// Stand-in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField] bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mGameObject != null && mGameObject.activeInHierarchy && mb.mAwoken)
					mb.Call(value ? "OnEnable" : "OnDisable");
			}
		}
	}
}

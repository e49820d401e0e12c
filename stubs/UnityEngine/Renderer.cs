// Stand-in for the Unity engine: something drawn; keeps its on/off state and materials.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool mEnabled = true;
		[SerializeField] Material[] mMaterials = new Material[0];
		bool mOwn;

		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }

		public Material sharedMaterial
		{
			get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
			set { if (mMaterials.Length == 0) mMaterials = new Material[1]; mMaterials[0] = value; mOwn = false; }
		}
		// As Unity: the first use gives this renderer its own copies of the materials.
		public Material material
		{
			get { Own(); return mMaterials.Length > 0 ? mMaterials[0] : null; }
			set { sharedMaterial = value; mOwn = true; }
		}
		public Material[] materials { get { Own(); return (Material[])mMaterials.Clone(); } set { mMaterials = (Material[])value.Clone(); mOwn = true; } }

		void Own()
		{
			if (mOwn) return;
			mOwn = true;
			if (mMaterials.Length == 0) mMaterials = new Material[] { new Material((Material)null) };
			for (int i = 0; i < mMaterials.Length; i++) if (mMaterials[i] != null) mMaterials[i] = new Material(mMaterials[i]);
		}
	}
}

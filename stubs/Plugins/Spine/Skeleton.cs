// Stand-in for spine-csharp's Skeleton: the tint colour (r, g, b, a) and the skin the game sets. Nothing renders.
namespace Spine
{
	public class Skeleton
	{
		SkeletonData data;
		string skinName = "default";
		public float r = 1, g = 1, b = 1, a = 1;

		internal SkeletonData Data { get { return data; } }

		internal Skeleton(SkeletonData data)
		{
			this.data = data;
		}

		// the placeholder skeleton has no skin art: every skin name is taken as given
		public void SetSkin(string skinName)
		{
			this.skinName = skinName;
		}
	}
}

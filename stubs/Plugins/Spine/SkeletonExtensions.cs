// Stand-in for spine-unity's SkeletonExtensions (GetColor/SetColor on a Skeleton). It sits in the global
// namespace because BattleUnit.cs calls these without `using Spine.Unity`.
using UnityEngine;

public static class SkeletonExtensions
{
	public static Color GetColor(this Spine.Skeleton s)
	{
		return new Color(s.r, s.g, s.b, s.a);
	}

	public static void SetColor(this Spine.Skeleton skeleton, Color color)
	{
		skeleton.r = color.r;
		skeleton.g = color.g;
		skeleton.b = color.b;
		skeleton.a = color.a;
	}
}

// The scenes of the build settings. Unity scenes are not in the repository: each builder creates only the objects
// that scene holds. The tests use the same builders.
using UnityEngine;

public static class Scenes
{
	public const string First = "sc_logo";

	public static void Register()
	{
		Engine.RegisterScene(First, () => { });
	}
}

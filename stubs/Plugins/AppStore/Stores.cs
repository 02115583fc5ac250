// Stand-in for the store plug-in's `Stores` namespace: three game files have `using Stores;` but use nothing from
// it. An empty `namespace Stores { }` is not seen from another assembly (metadata knows a namespace only through
// its types), so it holds one internal marker type.
namespace Stores
{
	internal static class StoresNamespace
	{
	}
}

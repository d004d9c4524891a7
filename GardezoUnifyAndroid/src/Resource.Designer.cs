#pragma warning disable 1591

namespace Gardezo.UnifyAndroid
{
	// Aapt generated file.
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.3.3.31")]
	public partial class Resource
	{
		static Resource() => Android.Runtime.ResourceIdManager.UpdateIdValues();
	}
}
#pragma warning restore 1591

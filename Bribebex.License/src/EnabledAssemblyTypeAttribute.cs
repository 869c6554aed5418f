using System;
namespace Bribebex.License
{
	/// <summary>
	/// Marks a plug-in assembly whose tools are licensed (018's MulAccountViewModel sets it on its assembly).
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class EnabledAssemblyTypeAttribute : Attribute
	{
	}
}

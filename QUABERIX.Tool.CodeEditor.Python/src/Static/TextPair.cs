/*
 * Groups two strings into one object; the constructor sets both, and either can be changed later
 * through its public field.
 */
namespace QUABERIX.Tool.CodeEditor.Python.Static
{
	internal class TextPair
	{
		/// <summary>
		/// The attribute stops the JIT from inlining this constructor into its callers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public TextPair(string first, string second)
		{
			this.First = first;
			this.Second = second;
		}

		public string First;

		public string Second;
	}
}

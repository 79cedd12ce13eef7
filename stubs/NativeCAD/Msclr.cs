// Stand-in for the msclr marshalling library of C++/CLI (a header library that no registry serves).
namespace msclr.interop
{
	/// <summary>The base of the msclr marshalling contexts.</summary>
	internal abstract class context_node_base { }
}

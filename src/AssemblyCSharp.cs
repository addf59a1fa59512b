// MonoDevelop's default namespace for the scripts' project; several scripts import it.
namespace AssemblyCSharp
{
}

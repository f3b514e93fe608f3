/*
 * Declares an empty internal class that has no members or behaviour.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{
	class NamespaceDoc
	{
	}
}

/*
 * Declares an empty class in the calculation core namespace.
 */
namespace Torbedex.GlassConfigurator.CalculationCore
{
    class NamespaceDoc
    {
    }
}

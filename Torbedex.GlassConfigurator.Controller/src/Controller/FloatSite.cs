/*
 * Names the two sides of a float pane, Left and Right.
 */
namespace Torbedex.GlassConfigurator.Controller
{
    public enum FloatSite
    {
        Left,
        Right
    }
}

/*
 * Names the two supported norms, numbered from 1, so default(Norm) matches neither.
 */
namespace Torbedex.GlassConfigurator.QuavoTix
{ 
	public enum Norm
	{
		EN410 = 1,
		GOST = 2
	}
}

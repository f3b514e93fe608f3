/*
 * Arranges colour results as nested value types: Inside and Outside each hold two observer angles,
 * each angle holds T and Rl, and each of those holds a ValueRow for A, C and D65.
 */
using System;

namespace Torbedex.GlassConfigurator.QuavoTix
{
	public class ColorValues
	{
		public struct ValueRow
		{
			public Double X;
			public Double Y;
			public Double Z;
			public Double Lasterisk;
			public Double aAsterisk;
			public Double bAsterisk;
			public Double x;
			public Double y;
			public Double z;

		}

		public struct Illuminant
		{
			public ValueRow A;
			public ValueRow C;
			public ValueRow D65;

		}

		public struct FieldOfView
		{
			public Illuminant T;
			public Illuminant Rl;
		}

		public struct IlluminationSide
		{
			public FieldOfView observer2degree;
			public FieldOfView observer10degree;
		}
		IlluminationSide mOutside;

		/// <summary>
		/// Returns a copy of the struct, so changing one value means reading Outside, editing the
		/// copy and assigning it back.
		/// </summary>
		public IlluminationSide Outside
		{
			get { return mOutside; }
			set { mOutside = value; }
		}
		IlluminationSide mInside;

		public IlluminationSide Inside
		{
			get { return mInside; }
			set { mInside = value; }
		}



	}
}

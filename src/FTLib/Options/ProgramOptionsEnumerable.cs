/*
 * Enumerates the option objects held in public fields of ProgramOptions, found by reflection when
 * enumeration starts, skipping fields typed OptionsCollection.
 */
using System;
using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.Options;

namespace FTLib.Options {
	
	class ProgramOptionsEnumerable : System.Collections.Generic.IEnumerable<IOption> {
		
		
		public System.Collections.Generic.IEnumerator<IOption> GetEnumerator()
		{
			Type schemeType = typeof(ProgramOptions);

				System.Reflection.FieldInfo[] fields = schemeType.GetFields();

				for (int i = 0; i < fields.Length; ++i)
				{
					System.Reflection.FieldInfo info = fields[i];

					if (info.FieldType == typeof(OptionsCollection))
						continue;

					// GetValue(null) works only for static fields; a public instance field, or one
					// not holding an IOption, makes this line throw.
					yield return (IOption) info.GetValue(null);
				}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			System.Collections.IEnumerator ms = this.GetEnumerator();
			return ms;
		}
	}
	
}

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// Whether DXF.ExportToDXF writes each component's label text (the part of _f2f1_ before
		/// its tab) under the component. Nothing in the first commit sets it, so it stays off.
		/// </summary>
		public bool _bLabels = false;

		/// <summary>
		/// Runs FTComponent._f3212_ on every component of the list: each group's graphics tree is
		/// rebuilt from its member list and every other component's sub-graphics are dropped
		/// (DXF export and FTIdentCode.3 call it before they walk or move the components).
		/// </summary>
		public static void _f3212_(_c15b_<FTComponent> component_list)
		{
			if (component_list == null)
				return;
			foreach (FTComponent component in component_list)
				component._f3212_();
		}
	}
}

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
		/// One entry of the automatically displayed attribute texts (Options/AutoAttribDisplayOption,
		/// which calls it AutoAttribText; the option readers and writers of Options/FTOption.cs use
		/// this name). Only the members those files use, with the types their uses show; the first
		/// commit gives no other defaults than the language's.
		/// </summary>
		public class ftCircuit_designationText
		{
			/// <summary>Ident of the attribute shown, or the text itself when tagIsText.</summary>
			public string designation;
			public bool tagIsText;
			public string tag;
			/// <summary>Position of the text ("x,y" in the settings file, XMLInOut.PointToString).</summary>
			public System.Drawing.Point pos;
			public bool show;
			/// <summary>Entries marked invisible are not written to the settings file.</summary>
			public bool invisible;
			public bool blank;
			public string text;
			public string[] values;
		}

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

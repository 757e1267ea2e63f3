using System.Collections.Generic;

namespace FTLib
{
	// Members of FTComponent that FTIdentCode.AssembleAndExport's GetIdentCodePDF / GetIdentCodeProject use and the
	// first commit does not hold (the presentation model of the ident-code PDF).
	public partial class FTComponent
	{
		/// <summary>
		/// An identifier on a component that refers to a component on a page (the presentation
		/// walks them to find the position labels); dyncont / dync_text: the identifier shows a
		/// dynamic text.
		/// </summary>
		public class ComponentIdent
		{
			public FTComponent component = null;
			public bool dyncont = false;
			public string dync_text = null;
			public FTComponent registered_on = null;

			/// <summary>
			/// The component the identifier refers to; the owner when it names none.
			/// </summary>
			public FTComponent _f3482_(FTComponent owner)
			{
				return component ?? owner;
			}

			/// <summary>
			/// Registers the (now dynamic) identifier on the component that shows its text.
			/// </summary>
			public void _f3484_(FTComponent owner)
			{
				registered_on = owner;
			}
		}

		/// <summary>
		/// The next component linked behind this one (the presentation follows the chain).
		/// </summary>
		public FTObject _f2e65_ = null;

		/// <summary>
		/// The page the component is drawn on, where it is known (nothing in the first commit sets it).
		/// </summary>
		public FTCircuit GraphCircuit = null;

		/// <summary>
		/// The component whose graphic this is: the component itself.
		/// </summary>
		public FTComponent GraphComponent
		{
			get { return this; }
		}

		/// <summary>
		/// The identifiers of the component (those of its graphic).
		/// </summary>
		public ComponentIdent[] Idents
		{
			get { return GraphProps.idents; }
		}

		/// <summary>
		/// The XPath query that finds this component in FTCircuit.it / FTProject.it (by its ID).
		/// </summary>
		public string GetStatementID()
		{
			return "//component[@id='" + ID + "']";
		}

		public partial class ComponentGraphics
		{
			public bool omit_from_pdf = false;
			public List<FTCircuit> targets_for_dyncont = new List<FTCircuit>();
			public string dyncont_text = null;
			public ComponentIdent[] idents = new ComponentIdent[0];
		}
	}
}

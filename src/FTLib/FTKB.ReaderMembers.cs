using System.Collections.Generic;

namespace FTLib
{
	// Members the readable knowledge-base reader (XMLInOut.KnowledgeBaseReader make_FT_KB) and XMLInOut.LayersAndTreeReader use on FTKB and that no piece
	// holds under any name (plain members of the type their uses show). Members that DO stand
	// under another name are not repeated here (title -> Title, set_section_attribute ->
	// AddSlotString, set_*_variable -> SetSlot*, set_variable_dictionary -> SetValueMapping ...).
	public partial class FTKB
	{
		/// <summary>
		/// Marker of the old user-attribute names XMLInOut.LayersAndTreeReader still loads ("load '~name' as name attribute").
		/// </summary>
		public static class LegacyAttributeName
		{
			public const string _f3d7a_ = "~";
		}

		/// <summary>
		/// A sequence-chart condition the knowledge base defines for a component type: the model names it applies to,
		/// the action and the condition text (XMLInOut.KnowledgeBaseReader reads them from "comp-type", "mo-names", "action", "condition").
		/// </summary>
		public class FTGrafcetCondition
		{
			public string comp_type;
			public List<string> mo_names;
			public string action;
			public string condition;

			public FTGrafcetCondition(string comp_type, List<string> mo_names, string action, string condition)
			{
				this.comp_type = comp_type;
				this.mo_names = mo_names;
				this.action = action;
				this.condition = condition;
			}
		}

		public List<FTGrafcetCondition> defined_grafcet_conditions = new List<FTGrafcetCondition>();

		public partial class FTClass
		{
			// Section attributes of the knowledge-base file (XMLInOut.KnowledgeBaseReader), kept as read.
			public bool quick_deploy_only = false;      // "exclude from release version"
			public string section_parameter_tag = null;
			public string target_num = null;
			public string object_name = null;
			public string popup = null;
			public bool _wrapText = false;
			public bool has_tab = false;
			public int file_version = 0;                // "file-version"
			public string section_type = null;

			/// <summary>
			/// Label id of the section's parameter (plain value, -1 = none).
			/// </summary>
			public void set_parameter_label_id(string paramName, int label_id)
			{
				FTParameter param;
				if (paramName != null && Parameter.TryGetValue(paramName, out param) && param != null)
					param.label_id = label_id;
			}

			/// <summary>
			/// Sets the parameter's minimum (as SetMinValue does; only real parameters keep one).
			/// </summary>
			public void set_parameter_min(string paramName, double value)
			{
				FTParameter param;
				if (paramName != null && Parameter.TryGetValue(paramName, out param) && param != null)
					param.SetMinValue(value);
			}

			/// <summary>
			/// Sets the parameter's maximum (as SetMaxValue does; only real parameters keep one).
			/// </summary>
			public void set_parameter_max(string paramName, double value)
			{
				FTParameter param;
				if (paramName != null && Parameter.TryGetValue(paramName, out param) && param != null)
					param.SetMaxValue(value);
			}

			/// <summary>
			/// Marks the parameter to start the simulation with a random value ("random-at-sim-start").
			/// </summary>
			public void set_start_random_value(string paramName)
			{
				FTParameter param;
				if (paramName != null && Parameter.TryGetValue(paramName, out param) && param != null)
					param.random_start_value = true;
			}

			public abstract partial class FTParameter
			{
				public string caption = null;
				public string caption_eng = null;
				public string controller_sync = null;
				public string offline_val = null;
				public int num_units = 0;
				public bool customizable = true;
				public int label_id = -1;
				public bool random_start_value = false;
			}
		}
	}
}

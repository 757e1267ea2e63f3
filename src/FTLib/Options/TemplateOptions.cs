/*
 * Declares three static template-tree options, for drawing frames, reports and project templates,
 * and gathers them into All. Each tree is built once by a private factory during static
 * initialization: a root with a file pattern, a read-only installed directory given relative to
 * the program, and a user directory under SharedResources.UserDataPath. All wraps a nested
 * enumerable that reflects over the class's public fields, so a new public static option field
 * joins All without further changes.
 */
using System;
using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.Options;
using ValdeVan.FluidTools.Config.Base.Templates;

namespace FTLib.Options {
	
	public abstract class TemplateOptions {
		
		private static TemplateTree CreateDrawingFramesTree()
		{
		    TemplateTree rootTemplate = new TemplateTree("~LabelDrawingFrames", "*.frm");
		    // Only the drawing-frames root sets a SearchDirectory, a filter string that includes
		    // the project file extension from FileExtensions.
		    rootTemplate.RootData.SearchDirectory = "~FileTypeProjectFiles|*." + FileExtensions.fdprj + ";*.prj#~FileTypeFluidDrawFiles (~FluidDrawVersion 5)|*.circ";
		    rootTemplate.RootData.Expanded = true;
		    rootTemplate.AddChild(new TemplateInstDirectory("..\\frm", "*.frm")
		    {
		        DisplayName = "~LabelStandardFrames",
		        Expanded = true,
		        ReadOnly = true
		    });
		    rootTemplate.AddChild(new TemplateUserDirectory(SharedResources.UserDataPath, "*.frm")
		    {
		        DisplayName = "~LabelUserFrames"
		    });

		    return rootTemplate;
		}
		private static TemplateTree CreateListTemplatesTree()
		{
		    TemplateTree rootTemplate = new TemplateTree("~FileTypeReports", "*" + FileExtensions.DotRpt);
		    rootTemplate.RootData.Expanded = true;
		    rootTemplate.AddChild(new TemplateInstDirectory("..\\lst", "*" + FileExtensions.DotRpt)
		    {
		        DisplayName = "~StandardReports",
		        Expanded = true,
		        ReadOnly = true
		    });
		    rootTemplate.AddChild(new TemplateUserDirectory(SharedResources.UserDataPath, "*" + FileExtensions.DotRpt)
		    {
		        DisplayName = "~UserDefinedReports"
		    });

		    return rootTemplate;
		}
		private static TemplateTree CreateProjectTemplatesTree()
		{
		    TemplateTree rootTemplate = new TemplateTree("~LabelProjectTemplates", "*" + FileExtensions.DotPjt);
		    rootTemplate.RootData.Expanded = true;
		    rootTemplate.AddChild(new TemplateInstDirectory("..\\pjt", "*" + FileExtensions.DotPjt)
		    {
		        DisplayName = "~LabelStandardTemplates",
		        Expanded = true,
		        ReadOnly = true
		    });
		    rootTemplate.AddChild(new TemplateUserDirectory(SharedResources.UserDataPath, "*" + FileExtensions.DotPjt)
		    {
		        DisplayName = "~LabelUserTemplates"
		    });

		    return rootTemplate;
		}
		
		
		public static readonly TemplateTreeOption DrawingFrames = new TemplateTreeOption("DrawingFrames", CreateDrawingFramesTree());
		public static readonly TemplateTreeOption ListTemplates = new TemplateTreeOption("ListTemplates", CreateListTemplatesTree());
		public static readonly TemplateTreeOption ProjectTemplates = new TemplateTreeOption("ProjectTemplates", CreateProjectTemplatesTree());
		
		/// <summary>
		/// Static fields initialize in textual order, so the three options already hold their trees
		/// when this line runs; All is itself a public field and is seen by the enumerable below.
		/// </summary>
		public static readonly OptionsCollection All = new OptionsCollection(new OptionsEnumerable());
		
		private class OptionsEnumerable : System.Collections.Generic.IEnumerable<IOption> {
			
			
			public System.Collections.Generic.IEnumerator<IOption> GetEnumerator()
			{
				Type schemeType = typeof(TemplateOptions);

					System.Reflection.FieldInfo[] fields = schemeType.GetFields();

					for (int i = 0; i < fields.Length; ++i)
					{
						System.Reflection.FieldInfo info = fields[i];

						// Skips All, which is also public and static; without this the cast below
						// would fail on it.
						if (info.FieldType == typeof(OptionsCollection))
							continue;

						yield return (IOption) info.GetValue(null);
					}
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				System.Collections.IEnumerator ms = this.GetEnumerator();
				return ms;
			}
		}
		
		/// <summary>
		/// Protected, so the class cannot be instantiated directly; all its members are static.
		/// </summary>
		protected TemplateOptions(){}
	}
	
}

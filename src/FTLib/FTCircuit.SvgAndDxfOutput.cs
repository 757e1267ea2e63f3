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
		/// The circuit as SVG text (FTIdentCode.AssembleAndExport's ident-code SVG), rendered the way
		/// FTIdentCode.SymbolStreams's scalable symbol stream renders one: moved to the origin, drawn through a
		/// DisplayList into SharedResources.SVG at the given scale (times 10, thin lines 1/10),
		/// with the application name and title in the creator comment. The first commit shows
		/// nothing of the other arguments (two flags, two objects, the style sheet file, a last
		/// flag); they are not used. Null when drawing fails.
		/// </summary>
		public System.IO.MemoryStream GraphSizeSVG(bool flag1, object argument1, string app_name, string app_title, object argument2, bool flag2,
			ref double scale, string style_file, bool flag3)
		{
			try
			{
				RectangleD rect = GetRealExtent();
				foreach (FTComponent component in Components)
				{
					component.GraphProps.origin.X -= rect.X;
					component.GraphProps.origin.Y -= rect.Y;
				}
				rect = GetRealExtent();
				double defScale = 10;
				double svg_scale = scale * defScale;
				System.Text.StringBuilder svg = new System.Text.StringBuilder();
				SharedResources.SVG = svg;
				SharedResources.ExportScaleX = 1 / defScale;
				svg.AppendLine("<?xml version=\"1.0\" standalone=\"no\" ?>");
				svg.AppendLine("<!-- Creator: " + app_name + " " + app_title + " -->");
				svg.AppendLine(string.Format(SharedResources.NumberFormat, "<svg width=\"{0:G}\" height=\"{1:G}\" version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">",
					(int)(((rect.X + rect.Width) * svg_scale * SharedResources.ExportScaleX) + defScale), (int)(((rect.Y + rect.Height) * svg_scale * SharedResources.ExportScaleX) + defScale)));
				bool saved_svg_flag = SharedResources.OptionFlag7;
				SharedResources.OptionFlag7 = true;
				if (SharedResources.RenderContext == null)
					SharedResources.RenderContext = new DisplayList();
				if (SharedResources.reference_device == null && SharedResources.BackgroundImage == null)
					SharedResources.BackgroundImage = new System.Drawing.Bitmap(1000, 100);
				using (System.Drawing.Graphics graphics = SharedResources.reference_device == null ? System.Drawing.Graphics.FromImage(SharedResources.BackgroundImage) : SharedResources.reference_device.CreateGraphics())
				{
					_f2dae_();
					SharedResources.RenderContext.l_trans_x = SharedResources.RenderContext.l_text_scale = 1;
					SharedResources.ZoomPercent = 100;
					SharedResources.ZoomFactor = 1;
					SharedResources.RenderContext.zoom = svg_scale;
					_f2f37_(graphics, -1, new SizeD(0, 0), svg_scale, false, true, null);
					if (SharedResources.RenderContext != null)
						SharedResources.RenderContext.Clear(true);
				}
				SharedResources.OptionFlag7 = saved_svg_flag;
				SharedResources.RenderContext = null;
				svg.AppendLine("</svg>");
				return new System.IO.MemoryStream(new System.Text.UTF8Encoding(false).GetBytes(svg.ToString()));
			}
			catch
			{
			}
			finally
			{
				SharedResources.SVG = null;
			}
			return null;
		}

		/// <summary>
		/// The circuit as DXF text (FTIdentCode.AssembleAndExport's ident-code DXF): written by DXF.ExportToDXF at
		/// the given scale with the given export options (null: all on, as FTIdentCode.Generators passes
		/// them) into a temporary file, which is read back and deleted; null when the export fails.
		/// The DXF format has no place for the application name and title.
		/// </summary>
		public System.IO.MemoryStream GraphSizeDXF(string app_name, string app_title, FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options, ref double scale)
		{
			if (options == null)
				options = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			string file_name = System.IO.Path.ChangeExtension(SharedResources.GetTempFileName(), "dxf");
			try
			{
				if (!new DXF(null, null).ExportToDXF(file_name, this, scale, options, -1, false))
					return null;
				return new System.IO.MemoryStream(System.IO.File.ReadAllBytes(file_name));
			}
			finally
			{
				if (System.IO.File.Exists(file_name))
					System.IO.File.Delete(file_name);
			}
		}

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
		/// (DXF export and FTIdentCode.SymbolInfo call it before they walk or move the components).
		/// </summary>
		public static void _f3212_(ComponentList<FTComponent> component_list)
		{
			if (component_list == null)
				return;
			foreach (FTComponent component in component_list)
				component._f3212_();
		}
	}
}

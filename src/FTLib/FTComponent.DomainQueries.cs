/*
 * Answers queries about a component: which signal domains its connectors carry (descending into
 * the children in _f388a_ when ObjType is _e15b_), whether any connector is connected, and its
 * combined attribute list. A family of chain walks follows master_device_id and
 * _f340c_.designation_id links, first in the given circuit and then in the project, sharing a
 * visited dictionary of IDs so that cyclic links end the walk. The in, circ and loc id getters use
 * that walk and then fall back to the circuit's own ids, and the designation overloads gather
 * these ids and pass them into _f340c_.FormatDesignation. The rest renders the component and its
 * descendants to a bitmap through a temporary circuit, and measures a length or an arc angle from
 * the graphics primitives for dimension text. Most members swallow exceptions and return false, 0
 * or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace FTLib
{
	public partial class FTComponent : FTObject, IEnumerable
	{
		/// <summary>
		/// True only if every connector is Pneumatic or Hydraulic, or, for _e15b_, if every child
		/// is. A non-_e15b_ component with no connectors, or an _e15b_ with a null or empty child
		/// list, falls through to true.
		/// </summary>
		public bool _f38d2_
		{
			get
			{
				if (this.ObjType != FTObject.ObjectType._e15b_ && this.ConnectorCount > 0)
				{
					foreach (FTConnector allConnector in this.GetAllConnectors())
					{
						if (allConnector.domain != FTObject.Domain.Pneumatic && allConnector.domain != FTObject.Domain.Hydraulic)
							return false;
					}
				}
				else if (this.ObjType == FTObject.ObjectType._e15b_ && this._f388a_ != null)
				{
					foreach (FTComponent componentA in this._f388a_)
					{
						if (!componentA._f38d2_)
							return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// True as soon as one connector, or for _e15b_ one descendant, has the Digital domain; no
		/// connectors or no children yields false.
		/// </summary>
		public bool _f38d3_
		{
			get
			{
				if (this.ObjType != FTObject.ObjectType._e15b_ && this.ConnectorCount > 0)
				{
					foreach (FTConnector allConnector in this.GetAllConnectors())
					{
						if (allConnector.domain == FTObject.Domain.Digital)
							return true;
					}
				}
				else if (this.ObjType == FTObject.ObjectType._e15b_ && this._f388a_ != null)
				{
					foreach (FTComponent componentA in this._f388a_)
					{
						if (componentA._f38d3_)
							return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same search as _f38d3_ but for the Grafcet domain, with any exception turned into false.
		/// </summary>
		public bool _f38d4_
		{
			get
			{
				try
				{
					if (this.ObjType != FTObject.ObjectType._e15b_ && this.ConnectorCount > 0)
					{
						foreach (FTConnector allConnector in this.GetAllConnectors())
						{
							if (allConnector.domain == FTObject.Domain.Grafcet)
								return true;
						}
					}
					else if (this.ObjType == FTObject.ObjectType._e15b_ && this._f388a_ != null)
					{
						foreach (FTComponent componentA in this._f388a_)
						{
							if (componentA._f38d4_)
								return true;
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Connectors are checked before ObjType, so any component with connectors is true; only an
		/// _e15b_ without its own connectors looks into its children.
		/// </summary>
		public bool _f38d5_
		{
			get
			{
				try
				{
					if (this.ConnectorCount > 0)
						return true;
					if (this.ObjType == FTObject.ObjectType._e15b_ && this._f388a_ != null)
					{
						foreach (FTComponent componentA in this._f388a_)
						{
							if (componentA._f38d5_)
								return true;
						}
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Looks only at this component's own connectors, not at children, and is true if any of
		/// them has a non-null connection.
		/// </summary>
		public bool _f38d6_
		{
			get
			{
				try
				{
					foreach (FTConnector allConnector in this.GetAllConnectors())
					{
						if (allConnector.connection != null)
							return true;
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Rebuilds the graphics tree from _f388a_: a fresh list replaces sub_graphics on each
		/// call, so repeated calls do not append duplicates. Each child's GraphProps is linked both
		/// downward and upward, and its GroupParent is set; a non-_e15b_ component gets a null
		/// sub_graphics.
		/// </summary>
		public void _f3212_()
		{
			if (this.ObjType == FTObject.ObjectType._e15b_)
			{
				this.GraphProps.sub_graphics = new ArrayList();
				if (this._f388a_ != null)
				{
					
					foreach (FTComponent componentA in this._f388a_)
					{
						this.GraphProps.sub_graphics.Add((object)componentA.GraphProps);
						componentA.GraphProps.parent_graphics = this.GraphProps;
						componentA.GroupParent = this;
					}
				}
			}
			else
				this.GraphProps.sub_graphics = (ArrayList)null;
		}

		/// <summary>
		/// Builds a new array holding the DKI._f3914_ attributes first and the UserAttributes after
		/// them. Either source may be null and is then skipped, and entries with the same name are
		/// not merged.
		/// </summary>
		public FTComponent.ComponentAttribute[] _f344f_
		{
			get
			{
				List<FTComponent.ComponentAttribute> list = new List<FTComponent.ComponentAttribute>();
				if (this.DKI != null && this.DKI._f3914_ != null)
				{
					foreach (FTComponent.ComponentAttribute componentAttribute in this.DKI._f3914_)
						list.Add(componentAttribute);
				}
				if (this.UserAttributes != null)
				{
					foreach (FTComponent.ComponentAttribute userAttribute in this.UserAttributes)
						list.Add(userAttribute);
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Follows designation_id links. It returns true when the next id is already in visited,
		/// meaning the chain loops back, and false when the chain ends (id not positive or not
		/// found) or throws. The circuit where a component was found becomes ref_circ for the next
		/// step. Example: A links to B and B links back to A; visited starts as {A}, B is found and
		/// added, and B's link to A hits visited, so the result is true.
		/// </summary>
		private bool _f38f1_(Dictionary<long, bool> visited, FTCircuit ref_circ, FTProject prj)
		{
			try
			{
				if (this._f340c_.designation_id > 0L)
				{
					if (visited.ContainsKey(this._f340c_.designation_id))
						return true;
					FTCircuit target = ref_circ;
					FTComponent ftComponent = ref_circ.FindComponent(this._f340c_.designation_id);
					if (ftComponent == null && prj != null)
						ftComponent = prj.FindComponent(this._f340c_.designation_id, out target);
					if (ftComponent != null)
					{
						visited.Add(ftComponent.ID, true);
						return ftComponent._f38f1_(visited, target, prj);
					}
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Seeding visited with this component's own ID makes a chain that returns to it count as a
		/// loop.
		/// </summary>
		public bool _f38f1_(FTCircuit ref_circ, FTProject prj)
		{
			Dictionary<long, bool> visited = new Dictionary<long, bool>();
			visited.Add(this.ID, true);
			return this._f38f1_(visited, ref_circ, prj);
		}

		/// <summary>
		/// Same walk as the designation_id one above, but following master_device_id.
		/// </summary>
		private bool _f38f2_(Dictionary<long, bool> visited, FTCircuit ref_circ, FTProject prj)
		{
			try
			{
				if (this.master_device_id > 0L)
				{
					if (visited.ContainsKey(this.master_device_id))
						return true;
					FTCircuit target = ref_circ;
					FTComponent ftComponent = ref_circ.FindComponent(this.master_device_id);
					if (ftComponent == null && prj != null)
						ftComponent = prj.FindComponent(this.master_device_id, out target);
					if (ftComponent != null)
					{
						visited.Add(ftComponent.ID, true);
						return ftComponent._f38f2_(visited, target, prj);
					}
				}
			}
			catch
			{
			}
			return false;
		}

		public bool _f38f2_(FTCircuit ref_circ, FTProject prj)
		{
			Dictionary<long, bool> visited = new Dictionary<long, bool>();
			visited.Add(this.ID, true);
			return this._f38f2_(visited, ref_circ, prj);
		}

		/// <summary>
		/// At each step the master_device_id link is tried first, then the designation_id link,
		/// with one visited dictionary shared by both branches and never unwound. Reaching any
		/// already-seen component by either route therefore returns true, including one reached
		/// twice by two different paths.
		/// </summary>
		private bool _f38f3_(Dictionary<long, bool> visited, FTCircuit ref_circ, FTProject prj)
		{
			try
			{
				if (this.master_device_id > 0L)
				{
					if (visited.ContainsKey(this.master_device_id))
						return true;
					FTCircuit target = ref_circ;
					FTComponent ftComponent = ref_circ.FindComponent(this.master_device_id);
					if (ftComponent == null && prj != null)
						ftComponent = prj.FindComponent(this.master_device_id, out target);
					if (ftComponent != null)
					{
						visited.Add(ftComponent.ID, true);
						if (ftComponent._f38f3_(visited, target, prj))
							return true;
					}
				}
				if (this._f340c_.designation_id > 0L)
				{
					if (visited.ContainsKey(this._f340c_.designation_id))
						return true;
					FTCircuit target = ref_circ;
					FTComponent ftComponent = ref_circ.FindComponent(this._f340c_.designation_id);
					if (ftComponent == null && prj != null)
						ftComponent = prj.FindComponent(this._f340c_.designation_id, out target);
					if (ftComponent != null)
					{
						visited.Add(ftComponent.ID, true);
						if (ftComponent._f38f3_(visited, target, prj))
							return true;
					}
				}
			}
			catch
			{
			}
			return false;
		}

		public bool _f38f3_(FTCircuit ref_circ, FTProject prj)
		{
			Dictionary<long, bool> visited = new Dictionary<long, bool>();
			visited.Add(this.ID, true);
			return this._f38f3_(visited, ref_circ, prj);
		}

		/// <summary>
		/// When the link walk reports a loop, the own in_id is returned at once, so the recursion
		/// below only runs on chains that end. A blueprint component without inherited_in keeps its
		/// own in_id. With inherited_in it defers to the linked component, provided that one is
		/// also a blueprint. Every other case (non-blueprint, no link, self link, target missing or
		/// not a blueprint, exception) falls back to ref_circ._f2e52_.
		/// </summary>
		public string _f3417_(FTCircuit ref_circ, FTProject prj)
		{
			if (this._f38f3_(ref_circ, prj))
				return this._f340c_.in_id;
			try
			{
				if (this._f340c_.blueprint_object)
				{
					if (!this._f340c_.inherited_in)
						return this._f340c_.in_id;
					// master_device_id takes precedence over designation_id, and a link to the
					// component's own ID is not followed.
					long num = this.master_device_id > 0L ? this.master_device_id : this._f340c_.designation_id;
					if (num > 0L && num != this.ID)
					{
						FTCircuit target = ref_circ;
						FTComponent ftComponent = ref_circ.FindComponent(num);
						if (ftComponent == null && prj != null)
							ftComponent = prj.FindComponent(num, out target);
						if (ftComponent != null && ftComponent._f340c_.blueprint_object)
							return ftComponent._f3417_(target, prj);
					}
				}
			}
			catch
			{
			}
			return ref_circ._f2e52_(prj);
		}

		/// <summary>
		/// Same resolution as _f3417_, applied to circ_id with inherited_circ, falling back to
		/// ref_circ._f2e53_.
		/// </summary>
		public string _f3418_(FTCircuit ref_circ, FTProject prj)
		{
			if (this._f38f3_(ref_circ, prj))
				return this._f340c_.circ_id;
			try
			{
				if (this._f340c_.blueprint_object)
				{
					if (!this._f340c_.inherited_circ)
						return this._f340c_.circ_id;
					long num = this.master_device_id > 0L ? this.master_device_id : this._f340c_.designation_id;
					if (num > 0L && num != this.ID)
					{
						FTCircuit target = ref_circ;
						FTComponent ftComponent = ref_circ.FindComponent(num);
						if (ftComponent == null && prj != null)
							ftComponent = prj.FindComponent(num, out target);
						if (ftComponent != null && ftComponent._f340c_.blueprint_object)
							return ftComponent._f3418_(target, prj);
					}
				}
			}
			catch
			{
			}
			return ref_circ._f2e53_(prj);
		}

		/// <summary>
		/// Same resolution as _f3417_, applied to loc_id with inherited_loc, falling back to
		/// ref_circ._f2e54_.
		/// </summary>
		public string _f3419_(FTCircuit ref_circ, FTProject prj)
		{
			if (this._f38f3_(ref_circ, prj))
				return this._f340c_.loc_id;
			try
			{
				if (this._f340c_.blueprint_object)
				{
					if (!this._f340c_.inherited_loc)
						return this._f340c_.loc_id;
					long num = this.master_device_id > 0L ? this.master_device_id : this._f340c_.designation_id;
					if (num > 0L && num != this.ID)
					{
						FTCircuit target = ref_circ;
						FTComponent ftComponent = ref_circ.FindComponent(num);
						if (ftComponent == null && prj != null)
							ftComponent = prj.FindComponent(num, out target);
						if (ftComponent != null && ftComponent._f340c_.blueprint_object)
							return ftComponent._f3419_(target, prj);
					}
				}
			}
			catch
			{
			}
			return ref_circ._f2e54_(prj);
		}

		/// <summary>
		/// The source ids are passed by ref, but since they are this method's own parameters, any
		/// change FormatDesignation makes to them stays local.
		/// </summary>
		public string _f341a_(
		  DesignationFormat _f3188_,
		  bool _f319f_,
		  string _f341b_,
		  string src_inherited_circ_id,
		  string src_inherited_loc_id,
		  string _f341c_,
		  string disp_inherited_circ_id,
		  string disp_inherited_loc_id,
		  string circuit_number)
		{
			return _f340c_.FormatDesignation(_f3188_, _f319f_, ref _f341b_, ref src_inherited_circ_id, ref src_inherited_loc_id, _f341c_, disp_inherited_circ_id, disp_inherited_loc_id, circuit_number, _f2f1_);
		}

		public string _f341a_(
		  DesignationFormat _f3188_,
		  string _f238e_,
		  string _f1130_,
		  string _f1131_,
		  string circuit_number)
		{
			// Uses the same three ids for both source and display and takes _f319f_ from _f340c_.
			return this._f341a_(_f3188_, this._f340c_._f319f_, _f238e_, _f1130_, _f1131_, _f238e_, _f1130_, _f1131_, circuit_number);
		}

		public string _f341a_(
		  bool _f319f_,
		  FTCircuit src_circ,
		  FTCircuit display_circ,
		  FTProject prj,
		  out bool _f124b_)
		{
			// Source ids come from the resolved chain in src_circ and display ids from
			// display_circ; _f124b_ is computed from the source circuit's designation format. On
			// any exception the result is null and _f124b_ is false.
			string str;
			try
			{
				DesignationFormat format = src_circ.FindDesignationFormat(prj);
				string str1 = this._f3417_(src_circ, prj);
				string str2 = this._f3418_(src_circ, prj);
				string str3 = this._f3419_(src_circ, prj);
				_f124b_ = this._f34b8_(format);
				string dispId = display_circ._f2e52_(prj);
				string dispCircId = display_circ._f2e53_(prj);
				string dispLocId = display_circ._f2e54_(prj);
				// The circuit number prefix starts as src_circ's. It is replaced by the number of
				// the circuit holding the master device, which is searched only in the project. A
				// blueprint with _f3878_ set overrides both with _f340c_._f54c_.
				string prefix = src_circ.circuit_number;
				if (this.master_device_id > 0L && prj != null)
				{
					FTCircuit target;
					FTComponent ftComponent = prj.FindComponent(this.master_device_id, out target);
					if (ftComponent != null && target != null)
						prefix = target.circuit_number;
				}
				if (this._f3878_ && this._f340c_.blueprint_object)
					prefix = this._f340c_._f54c_;
				str = this._f341a_(format, _f319f_, str1, str2, str3, dispId, dispCircId, dispLocId, prefix);
			}
			catch
			{
				_f124b_ = false;
				str = (string)null;
			}
			return str;
		}

		public string _f38f4_(
		  bool show_only_con_designation,
		  FTCircuit src_circ,
		  FTCircuit display_circ,
		  FTProject prj,
		  out bool _f124b_)
		{
			// These lookups are outside any try, so an exception here reaches the caller before
			// any field has been changed.
			DesignationFormat format = src_circ.FindDesignationFormat(prj);
			string str1 = this._f3417_(src_circ, prj);
			string str2 = this._f3418_(src_circ, prj);
			string str3 = this._f3419_(src_circ, prj);
			_f124b_ = this._f34b8_(format);
			string dispId = display_circ._f2e52_(prj);
			string dispCircId = display_circ._f2e53_(prj);
			string dispLocId = display_circ._f2e54_(prj);
			// designation_id and description are cleared, and inherited_object too when
			// show_only_con_designation is set, so formatting ignores the links. All three are
			// restored afterwards even if formatting throws, since that catch is empty. The result
			// then stays cm_id.
			long savedRefId = this._f340c_.designation_id;
			string savedRefText = this._f340c_.description;
			this._f340c_.designation_id = 0L;
			this._f340c_.description = "";
			string result = this._f340c_.cm_id;
			FTComponent.DetailedDesignation detailedDesignation = this._f340c_.inherited_object;
			if (show_only_con_designation)
				this._f340c_.inherited_object = (FTComponent.DetailedDesignation)null;
			try
			{
				result = this._f341a_(format, true, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, src_circ.circuit_number);
			}
			catch
			{
			}
			this._f340c_.inherited_object = detailedDesignation;
			this._f340c_.designation_id = savedRefId;
			this._f340c_.description = savedRefText;
			return result;
		}

		public bool display_in_parts_lists
		{
			get
			{
				return this._f38f7_;
			}
			set
			{
				this._f38f7_ = value;
			}
		}

		public string designation
		{
			get
			{
				return this._f3405_;
			}
			set
			{
				this._f3405_ = value;
			}
		}

		/// <summary>
		/// True when the visible designation is empty or starts with "?": a non-blueprint checks
		/// the designation property, a blueprint checks cm_id. An exception yields false.
		/// </summary>
		public bool _f3489_
		{
			get
			{
				try
				{
					if (!this._f340c_.blueprint_object && (string.IsNullOrEmpty(this.designation) || this.designation.StartsWith("?")))
						return true;
					if (this._f340c_.blueprint_object)
					{
						if (string.IsNullOrEmpty(this._f340c_.cm_id) || this._f340c_.cm_id.StartsWith("?"))
							return true;
					}
				}
				catch
				{
				}
				return false;
			}
		}

		/// <summary>
		/// Flattens all descendants depth-first in pre-order (each child, then that child's
		/// descendants); this component itself is not included. An exception returns whatever had
		/// been collected so far.
		/// </summary>
		public FTCircuit.ComponentList<FTComponent> _f391d_()
		{
			var val = new FTCircuit.ComponentList<FTComponent>();
			try
			{
				if (this._f388a_ != null)
				{
					
					foreach (FTComponent componentA in this._f388a_)
					{
						FTComponent app = componentA;
						val.Add(app);
						val.AddRange(componentA._f391d_());
					}
				}
			}
			catch
			{
			}
			return val;
		}

		public Bitmap GetBitmap(
		  Graphics g,
		  int width,
		  int height,
		  double zoom,
		  FTProject prj = null)
		{
			try
			{
				Bitmap bitmap = (Bitmap)null;
				// Builds a temporary circuit without a knowledge base that holds a clone of this
				// component plus the clone's descendants. Every entry is marked Selected before
				// the circuit is rendered at the requested size and zoom. Any exception returns
				// null.
				FTCircuit ftCircuit = new FTCircuit((FTKB)null);
				ftCircuit._f2d0a_ = false;
				ftCircuit.Components = new FTCircuit.ComponentList<FTComponent>();
				FTComponent cmp = this.Clone(true, true, true);
				ftCircuit.Components.Add(cmp);
				if (this._f388a_ != null)
					ftCircuit.Components.AddRange(cmp._f391d_());
				ftCircuit.Components = ftCircuit.Clone(true, true, true);
				foreach (FTComponent ftComponent in ftCircuit.Components)
					ftComponent.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
				ftCircuit.Components = ftCircuit._f2f0a_(false, false, false);
				FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions extentOptions = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
				extentOptions._f36de_ = true;
				RectangleD realExtent = ftCircuit.GetRealExtent(extentOptions);
				bitmap = ftCircuit.GetBitmap(g, width, height, -1L, zoom, false, 0, true, prj, (BackgroundWorker)null);
				return bitmap;
			}
			catch
			{
				return (Bitmap)null;
			}
		}

		/// <summary>
		/// Unless real_extent is set, a ~DimensionValue attribute is parsed as the result instead
		/// of the geometry, and it is not unit-converted. Otherwise the extent width scaled by
		/// |scale_x| is used, unless primitive 2 of layer 0 is a Rectangle; then the scaled
		/// distance between the endpoints of primitive 0 is used.
		/// </summary>
		public double _f391f_(bool real_extent, FTUnitLength unit)
		{
			double num1 = 0.0;
			try
			{
				string attributeValue1 = this.GetAttributeValue("~DimensionUnit");
				string str = real_extent ? (string)null : this.GetAttributeValue("~DimensionValue");
				if (str == null)
				{
					double num2 = this.GraphProps.extent.Width * Math.Abs(this.GraphProps.scale_x);
					if (this.GraphProps.Layers != null && this.GraphProps.Layers.Length != 0 && this.GraphProps.Layers[0].get_prim_count > 2)
					{
						FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive componentGraphics = this.GraphProps.Layers[0].Primitives[2];
						if (componentGraphics.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle)
						{
							double num3 = Math.Abs(this.GraphProps.scale_x);
							double num4 = Math.Abs(this.GraphProps.scale_y);
							FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive primitive = this.GraphProps.Layers[0].Primitives[0];
							num2 = FTCompare.Distance(new PointD(primitive.x1 * num3, primitive.y1 * num4), new PointD(primitive.x2 * num3, primitive.y2 * num4));
						}
					}
					// Raw lengths are divided by 101.6 for inches and multiplied by 0.025 for cm
					// or 0.25 for mm, other units leave them as they are. Example: 400 gives 100
					// mm, 10 cm or about 3.94 in.
					if (unit == FTUnitLength.Unit_in)
						num2 /= 101.6;
					else if (unit == FTUnitLength.Unit_cm)
						num2 *= 0.025;
					else if (unit == FTUnitLength.Unit_mm)
						num2 *= 0.25;
					// The value goes through a string so that the attribute and geometry paths
					// share one parse. Commas are turned into dots before parsing, so a culture
					// that writes a decimal comma still parses. An empty string leaves 0.
					str = num2.ToString();
				}
				try
				{
					if (str.Length > 0)
						num1 = double.Parse(str.Replace(',', '.'), (IFormatProvider)SharedResources.NumberFormat);
				}
				catch
				{
				}
			}
			catch
			{
			}
			return num1;
		}

		/// <summary>
		/// Measures the sweep of the last primitive on layer 0 when it is an Arc, from its _f2eef_
		/// angle to its end angle, each adjusted for the x and y scales. A negative sweep is
		/// wrapped: start 300 and end 30 give -270 + 360 = 90 degrees. Non-arcs without a
		/// ~DimensionValue attribute yield 0.
		/// </summary>
		public double _f391f_(bool real_extent, FTUnitAngle unit)
		{
			double num1 = 0.0;
			try
			{
				string attributeValue1 = this.GetAttributeValue("~DimensionUnit");
				string str = real_extent ? (string)null : this.GetAttributeValue("~DimensionValue");
				if (str == null && this.GraphProps.Layers != null && this.GraphProps.Layers.Length != 0 && this.GraphProps.Layers[0].get_prim_count > 0)
				{
					FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive primitive = this.GraphProps.Layers[0].Primitives[this.GraphProps.Layers[0].get_prim_count - 1];
					if (primitive.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc)
					{
						double num2 = Math.Abs(this.GraphProps.scale_x);
						double num3 = Math.Abs(this.GraphProps.scale_y);
						double num4 = GeometryMath.AngleFromRatio(primitive._f2eef_, num2 * 1.0, num3 * 1.0);
						double num5 = GeometryMath.AngleFromRatio(primitive.end, num2 * 1.0, num3 * 1.0);
						double d = num5 - num4;
						if (d < 0.0)
							d += 360.0;
						if (unit == FTUnitAngle.Unit_rad)
							d *= Math.PI / 180.0;
						str = d.ToString();
					}
				}
				try
				{
					if (!string.IsNullOrEmpty(str))
						num1 = double.Parse(str.Replace(',', '.'), (IFormatProvider)SharedResources.NumberFormat);
				}
				catch
				{
				}
			}
			catch
			{
			}
			return num1;
		}

		/// <summary>
		/// Length units are checked before angle units; a unit string that matches neither returns
		/// 0.
		/// </summary>
		public double _f391f_(bool real_extent, string unit_str)
		{
			try
			{
				if (FTConvert.ContainsInUnitLength(unit_str))
					return this._f391f_(real_extent, FTConvert.GetFTUnitLength(unit_str));
				if (FTConvert.ContainsInUnitAngle(unit_str))
					return this._f391f_(real_extent, FTConvert.GetFTUnitAngle(unit_str));
			}
			catch
			{
			}
			return 0.0;
		}

		/// <summary>
		/// With a ~DimensionScale attribute, the measured value times the scale is formatted with
		/// ~DimensionDecimals digits, and the unit text is appended when ~ShowUnit exists. Example:
		/// 12.345 times 2 with decimals "1" and unit mm gives "24.7 mm". An unknown unit leaves
		/// "?", and a bad scale or decimals value stores "?" through the catch. Without a scale
		/// attribute nothing is stored.
		/// </summary>
		public void _f3924_(bool update_dim_text)
		{
			string valueString = "?";
			try
			{
				string attributeValue1 = this.GetAttributeValue("~DimensionScale");
				if (attributeValue1 != null)
				{
					double scale = double.Parse(attributeValue1.Replace(',', '.'), (IFormatProvider)SharedResources.NumberFormat);
					string attributeValue2 = this.GetAttributeValue("~DimensionDecimals");
					string attributeValue3 = this.GetAttributeValue("~DimensionUnit");
					if (FTConvert.ContainsInUnitLength(attributeValue3))
						valueString = string.Format("{0:F" + attributeValue2 + "}", (object)(this._f391f_(false, FTConvert.GetFTUnitLength(attributeValue3)) * scale), (object)0);
					else if (FTConvert.ContainsInUnitAngle(attributeValue3))
						valueString = string.Format("{0:F" + attributeValue2 + "}", (object)(this._f391f_(false, FTConvert.GetFTUnitAngle(attributeValue3)) * scale), (object)0);
					if (this.GetAttributeValue("~ShowUnit") != null)
						valueString = valueString + " " + attributeValue3;
					this.SetAttribute("~DimensionValueString", valueString, "");
				}
			}
			catch
			{
				this.SetAttribute("~DimensionValueString", valueString = "?", "");
			}
			// The text box found through _f344d_ for the value-string attribute is updated even
			// when no scale attribute existed, in which case it receives "?".
			if (!update_dim_text)
				return;
			FTComponent ftComponent = this._f344d_("~DimensionValueString");
			if (ftComponent == null || ftComponent.GraphProps.text_box == null)
				return;
			ftComponent.GraphProps.text_box.lines = new string[] { valueString };
		}
	}
}

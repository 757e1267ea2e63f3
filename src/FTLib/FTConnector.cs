using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.ComponentModel;

using FTLib;


namespace FTLib {
	/// <summary>
	/// Term user class
	/// </summary>
	public partial class FTConnector :
		FTObject
	{
		public class ConnectorData {
			public string _f154a_;
			public string description;		///< Descriptive text
			public bool editable = false;
			public bool _f3986_ = false;	///<Hidden
			public bool _f319f_ = true;	///<If set and, no catalog number is chosen, write this connector to the catalog list
			public bool _f3987_ = true;	///<Enable component change indicator
			public bool _f3988_ = false;
			public bool _f398b_ = true;
			public bool _f398c_ = true;
			public long target_id;	///<Catalog number of this connector
			public long _f3989_;	///<Technology code of this connector for components that don't support changes of this code
			public long _f398a_;	///<Technology code of this connector for components that support changes of this code
			public string target_reference;	///<Sorting index that indicates the position of this term in the order of terms (pos. 2)
			public ConnectorData Clone() {
				// This is a shallow copy. Only value fields and string references are copied.
				ConnectorData mem = (ConnectorData )this.MemberwiseClone();
				return(mem);
			} // public ConnectorData Clone()
		} // public class ConnectorData

		public partial class ConnectorGraphics {
			[Flags]
			public enum StateFlags {
				None = 0,
				OpenPneumatic = 1,
				OpenElectric = 2,
				OpenHydraulic = 4,
				_f3f7d_ = 8,
				Flagged = 16,
				DoubleIds = 32,
				GrafcetConnection = 64,
				IncompatibleConnection = 128,
				ConIntersect = 256,
				OpenDigital = 512,
				AnimatedHighlighted = 1024,
				DoubleObjectReferences = 2048,
			}
			public enum State {
				Normal = 0,
				Selected = 1,
				_f12ac_ = 2,	///< Unconnable
				_f12ab_ = 3,	///< Hidden
			}
			public PointD _f3997_;
			public PointD _f3998_;
			public double _f3999_ = 0;//Rotation of the terminal relative to the components rotation in degrees (clockwise)
			public SizeD extent;	///< Size in pixels
			public int Layer; /// Layer number for PLEX features 
			public State state	{get{return(_f3549_);} set{_f3549_ = value;}}
			public bool visible = true;		///< True if visible on screen
			public State _f3549_ = State.Normal;
			public State _f3454_ = State.Normal;
			private int flags = 0;	///< used for simulation
			/// <summary>
			/// This is true only when every bit of the given flag is set.
			/// </summary>
			public bool HasState(StateFlags state) {return((flags & (int)state) == (int)state);}
			/// <summary>
			/// This is true when any one of the flags is fully set. An empty array gives false.
			/// </summary>
			public bool HasState(StateFlags[] states) {foreach(StateFlags i in states) {if(HasState(i)) return(true);} return(false);}
			public bool NoStateSet {get{return(flags == 0);}}
			public void SetState(StateFlags state) {flags |= (int)state;}
			public void ResetState(StateFlags state) { flags &= ~(int)state; }
			/// <summary>
			/// All bits not in the mask are cleared.
			/// </summary>
			public void _f3464_(int _f1b54_) {flags &= _f1b54_;}
			public void _f3465_() {flags = 0;}
			public ConnectorGraphics Clone() {
				// This is a shallow copy. The PointD and SizeD fields are copied by value only if
				// they are structs.
				ConnectorGraphics new_gp = (ConnectorGraphics)MemberwiseClone();
				return(new_gp);
			} // public ConnectorGraphics Clone()
		} // public class ConnectorGraphics

		public enum Pos {
			Left,
			Right,
			Top,
			Bottom,
			Center,
			_e4f_,
			_e50_,
		}
		public enum TerminatorType {
			NA,
			None,
			BlindPlug,
			_e1c3_,
			_e1c4_,
			Silencer,
			_e1c5_,
			_e1c6_,
			_e1c7_,
			Fitting,
			_f32f5_,
			EmptyPipe,	// the open pipe end FTCircuit.cs's terminating code asks for; no other name holds it
		}
		public const double _f39b1_ = 1;	///< Maximum distance in pixel in the original size of a term to connect to this term
		public FTObject.Domain domain = Domain.NA;
		public FTConnector.ConnectorGraphics GraphProps = new FTConnector.ConnectorGraphics();
		public FTConnector.ConnectorData _f39a5_ = null;
		public List<FTComponent.ComponentAttribute> UserAttributes = null;
		private bool showP = false;
		private bool showQ = false;
		public bool show_p		{get{return(showP);} set{showP = value;}}
		public bool show_q		{get{return(showQ);} set{showQ = value;}}
		public bool _f3994_		{get{return(showP);} set{showP = value;}}
		public bool _f3995_		{get{return(showQ);} set{showQ = value;}}
		public bool _f3996_		{get{return(showP);} set{showP = value;}}
		public bool _f3990_ { get { return((domain == Domain.Pneumatic) || (domain == Domain.Hydraulic) || (domain == Domain.Electric) || (domain == Domain.ElectricSinglePole) ||  (domain == Domain.Digital) || (domain == Domain.Grafcet) || (domain == Domain.Rotational) || (domain == Domain.Mechanical1d)); } }
		public bool _f3988_(FTKB.FTClass _f1378_) {
			string hide_terms_str;
			try {
				if(_f1378_ != null && !GraphProps.visible && _f2d74_ != null) {
					// The stored option value must read "<name>:True" exactly, using
					// bool.ToString, for a hidden connector to count as simulation-only.
					if((hide_terms_str = _f1378_.GetSlotString("sim-only")) != null && hide_terms_str == _f2d74_ + ":" + true.ToString()) return(true);
				} // if(_f1378_ != null && !GraphProps.visible && _f2d74_ != null)
			} catch {
			} // try
			return(false);
		} // public bool _f3988_()
		public bool _f3991_ {get{return((domain == Domain.ContactConnection) && (connection != null));}}
		public string name = null;		///< Belongs to data level and never to appear level
		public string label = null;		///< Belongs to data level and never to appear level
		public int _f39ab_;		///< Belongs to data level and never to appear level
		public PointD _f39ac_;
		/// <summary>
		/// Replacing the line marks the component as changed. Setting the same line again does not.
		/// </summary>
		public FTLine line	{get {return(lineValue);} set {if(this.line != value && component != null) component.changed = true; lineValue = value;}}
		private FTLine lineValue = null;
		public FTConnector connection = null;
		public FTComponent component = null;
		public FTComponent label_component = null;
		public TerminatorType terminator = TerminatorType.None;
		public bool _f39aa_ = false;
		public FTComponent.ComponentGraphics.GraphicsLayer layer = null;
		private string designationValue = null;
		public string designation		{get{return(designationValue);} set{designationValue = value;}}
		private string alternateDesignation = null;
		/// <summary>
		/// Without an alternate value, the normal designation is returned.
		/// </summary>
		public string _f39b0_ { get { return(alternateDesignation == null ? designation : alternateDesignation); } set { alternateDesignation = value; } }
		public bool IsFluid { get { return((domain == Domain.Pneumatic) || (domain == Domain.Hydraulic)); } }
		public bool IsElectric { get { return(domain == Domain.Electric); } }
		public bool IsLabel { get { return((domain == Domain.DigitalLabel) || (domain == Domain.ElectricLabel) || (domain == Domain.MechanicalLabel) || (domain == Domain.PropElectricLabel) || (domain == Domain.RotationalLabel)); } }
		public string _f2d74_ = null;
		/// <summary>
		/// A connector is free when it is unconnected, has no terminator, is not displaced onto a
		/// bus, and is visible, or is a ContactConnection.
		/// </summary>
		public bool IsFree { get { return(connection == null && terminator == TerminatorType.None && !_f39aa_ && (GraphProps.visible || domain == Domain.ContactConnection)); } }
		public string MoGateMapping {
			get {
				// This property throws if component is null.
				if(component.ObjType == FTObject.ObjectType._e159_ || component.ObjType == FTObject.ObjectType.connlink) return("A");
				if(component._f394c_ != null && component._f394c_.mo_class == "directional-valve") {
					if(_f2d74_ == "Y1") return("EL");
					if(_f2d74_ == "Y2") return("ER");
				} else if(component._f3500_) {
					return("A");
				} // if(component._f394c_ != null && component._f394c_.mo_class == "directional-valve") else
				return(_f2d74_);
			} // get
		} // public string MoGateMapping
		public FTConnector(FTObject.Domain type) {
			ObjType = FTObject.ObjectType.Connector;
			domain = type;
			// New connectors default to a 10×10 box, which the ±5 offsets elsewhere depend on.
			GraphProps.extent = new SizeD(10, 10);
		} // public FTConnector(FTObject.Domain type)
		public override string ToString() {
			// This throws when no component is attached.
			string res = ID.ToString() + " (" + component.ID.ToString() + ")";
			if(!string.IsNullOrEmpty(_f2d74_)) res = res + " [" + _f2d74_ + "]";
			if(!string.IsNullOrEmpty(designation)) res = res + " '" + designation + "*";
			return(res);
		} // public override string ToString()
		/// <summary>
		/// To be call from simulation this function sets all standard 'Y' connector names for all actuator coils.
		/// </summary>
		public void _f39b5_() {
			try {
				if(this.domain == FTObject.Domain.ElectricLabel) {
					if(_f39a5_ == null) _f39a5_ = new ConnectorData();
					_f39a5_._f154a_ = "solenoid-valve-coil-target";
					// Labels on the named left coil layers become Y1 and those on right coil
					// layers become Y2. The comparison ignores case.
					if((layer.name.ToUpper() == "AEML")
							|| (layer.name.ToUpper() == "APNEUEML")
							|| (layer.name.ToUpper() == "AHYDEML"))
						// Label in the left coil of a valve
						this._f2d74_ = "Y1";
					else
						if((layer.name.ToUpper() == "AEMR")
								|| (layer.name.ToUpper() == "APNEUEMR")
								|| (layer.name.ToUpper() == "AHYDEMR"))
						// Label in the right coil of a valve
						this._f2d74_ = "Y2";
					else
						// Label elsewhere in a circuit
						if((Math.Abs(GraphProps._f3997_.X) > Math.Abs(GraphProps._f3997_.Y))
										&& GraphProps._f3997_.X < 0
										|| ((Math.Abs(GraphProps._f3997_.X) <= Math.Abs(GraphProps._f3997_.Y))
												&& GraphProps._f3997_.Y > 0))
						this._f2d74_ = "Y1";
					else
						this._f2d74_ = "Y2";
					// Both coils share the description and differ only in _f398b_.
					if(this._f2d74_ == "Y1") {
						_f39a5_.description = "~ElectricValveActuation";
						_f39a5_._f398b_ = true;
					} else if(this._f2d74_ == "Y2") {
						_f39a5_.description = "~ElectricValveActuation";
						_f39a5_._f398b_ = false;
					} // if(_f2d74_ == "Y1") else if(_f2d74_ == "Y2")
				} else if(this.domain == FTObject.Domain.Pneumatic) {
					if(layer.name.ToUpper() == "EXTSUPL") this._f2d74_ = "SEL";
					else if(layer.name.ToUpper() == "EXTSUPR") this._f2d74_ = "SER";
					else if(layer.name.ToUpper() == "APNEUL") this._f2d74_ = "PL";
					else if(layer.name.ToUpper() == "APNEUR") this._f2d74_ = "PR";
					else if(layer.name.ToUpper() == "APNEUEML") this._f2d74_ = "PL";
					else if(layer.name.ToUpper() == "APNEUEMR") this._f2d74_ = "PR";
					else if(layer.name.ToUpper() == "PLAIREXL") this._f2d74_ = "PLE";
					else if(layer.name.ToUpper() == "PLAIREXR") this._f2d74_ = "PRE";
				} else if(this.domain == FTObject.Domain.Hydraulic) {
					if(layer.name.ToUpper() == "EXTSUPL") this._f2d74_ = "SEL";
					else if(layer.name.ToUpper() == "EXTSUPR") this._f2d74_ = "SER";
					else if(layer.name.ToUpper() == "AHYDL") this._f2d74_ = "HL";
					else if(layer.name.ToUpper() == "AHYDR") this._f2d74_ = "HR";
					else if(layer.name.ToUpper() == "AHYDEML") this._f2d74_ = "HL";
					else if(layer.name.ToUpper() == "AHYDEMR") this._f2d74_ = "HR";
				} else if(this.domain == FTObject.Domain.MechanicalLabel) {
					// Mechanical labels keep an existing name and are named from their layer only
					// when empty.
					if(string.IsNullOrEmpty(this._f2d74_)) {
						if(layer.name.ToUpper().StartsWith("AMECHL")) this._f2d74_ = "ML";
						else if(layer.name.ToUpper().StartsWith("AMECHR")) this._f2d74_ = "MR";
					} // if(string.IsNullOrEmpty(this._f2d74_))
				} //if(this.domain == FTObject.Domain.ElectricLabel) else if(this.domain == FTObject.Domain.Pneumatic) else if(this.domain == FTObject.Domain.Hydraulic) else if
			} catch {
			} // try
		} // public void _f39b5_()
		public void _f399c_(FTComponent term, FTCircuit circ, FTProject prj) {
			try {
				// A text designation is created only once per term (label_component == null), and not for
				// terms flagged _f3489_ or _f38b5_.
				if(!string.IsNullOrEmpty(term.designation) && !term._f3489_ && term.label_component == null && !term._f38b5_) {
					FTComponent des = new FTComponent(FTObject.ObjectType.Text, term._f3891_, false);
					des.GraphProps.extent.Width = 10.0;
					des.GraphProps.extent.Height = 10.0;
					// The label sits half the term's height plus 8 below its centre, rotated with
					// the term. Example: height 20 gives an offset of 18.
					PointD des_origin = FTObject.RotatePoint(term.GraphProps.rotation, new PointD(0, term.GraphProps.extent.Height / 2 + 8));
					FTComponent.ComponentGraphics._f354f_ text_alignment_horizontal = FTComponent.ComponentGraphics._f354f_.Center;
					FTComponent.ComponentGraphics._f3550_ text_alignnment_vertical = FTComponent.ComponentGraphics._f3550_.Center;
					// Alignment follows the offset. Beyond ±10 on an axis, the text is anchored on
					// the side facing the term.
					if(des_origin.X < -10) text_alignment_horizontal = FTComponent.ComponentGraphics._f354f_.Right;
					if(des_origin.X > 10) text_alignment_horizontal = FTComponent.ComponentGraphics._f354f_.Left;
					if(des_origin.Y < -10) text_alignnment_vertical = FTComponent.ComponentGraphics._f3550_.Bottom;
					if(des_origin.Y > 10) text_alignnment_vertical = FTComponent.ComponentGraphics._f3550_.Top;
					des_origin.Offset(term.GraphProps.center);
					des.GraphProps.origin = des_origin;
					des.GraphProps.layer = term.GraphProps.layer;
					string[] tl = new string[] {term.designation + FTConst.DotObjectID};
					des.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(tl, FTComponent.ComponentGraphics.FTTextBox._f35b5_._f65d_, 0, System.Drawing.Color.Black, text_alignment_horizontal, text_alignnment_vertical, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
					des.GraphProps.text_box.FrameStyle = term._f34b8_(circ.FindDesignationFormat(prj)) ? FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
					circ.Components.Add(des);
					term.label_component = des;
					des.parent_object = term;
					// For a narrow text box (width < 11), the text lines are reset to the bare
					// designation and the graphics are refreshed.
					if(term.label_component != null && term.label_component.GraphProps.extent.Width < 11) {
						term.label_component.GraphProps.text_box.lines = new string[] {term.designation};
						term.label_component.GraphProps.GetTextBounds();
					} // if(term.label_component != null)
					des.GraphProps.visible = false;
				} // if(!string.IsNullOrEmpty(term.designation) && !term._f3489_ && term.label_component == null && !term._f38b5_)
			} catch {
			} // try
		} // public void _f399c_(FTComponent term, FTCircuit circ)
		public FTConnector.Pos _f399d_(FTConnector.Pos con_pos) {
			try {
				FTConnector self = this;
				double comp_rotation = self.component.GraphProps.NormalizedRotation;
				double scale_x = self.component.GraphProps.scale_x;
				double scale_y = self.component.GraphProps.scale_y;
				// The side is rotated to match the component's rotation band. Roughly 90° maps
				// Bottom→Left and Top→Right, 180° mirrors, and 270° maps Right→Top. Angles outside
				// these bands, including values ≥ 315, leave it unchanged. scale_x and scale_y are
				// read but not used.
				if((comp_rotation > 45) && (comp_rotation < 135)) {
					if(con_pos == FTConnector.Pos.Bottom) con_pos = FTConnector.Pos.Left;
					else if(con_pos == FTConnector.Pos.Top) con_pos = FTConnector.Pos.Right;
					else if(con_pos == FTConnector.Pos.Left) con_pos = FTConnector.Pos.Top;
					else con_pos = FTConnector.Pos.Bottom;
				} else if((comp_rotation >= 135) && (comp_rotation <= 225)) {
					if(con_pos == FTConnector.Pos.Right) con_pos = FTConnector.Pos.Left;
					else if(con_pos == FTConnector.Pos.Bottom) con_pos = FTConnector.Pos.Top;
					else if(con_pos == FTConnector.Pos.Left) con_pos = FTConnector.Pos.Right;
					else con_pos = FTConnector.Pos.Bottom;
				} else if((comp_rotation > 225) && (comp_rotation < 315)) {
					if(con_pos == FTConnector.Pos.Right) con_pos = FTConnector.Pos.Top;
					else if(con_pos == FTConnector.Pos.Top) con_pos = FTConnector.Pos.Left;
					else if(con_pos == FTConnector.Pos.Bottom) con_pos = FTConnector.Pos.Right;
					else con_pos = FTConnector.Pos.Bottom;
				}
			} catch {
			} // try
			// If the component is missing, the exception is swallowed and the input side is
			// returned unchanged.
			return(con_pos);
		} // public FTConnector.Pos _f399d_(FTConnector.Pos con_pos)
		private bool FindLineEnd(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p, out double x, out double y, out double bx, out double by, out bool vertical, double bus) {
			x = y = bx = by = 0; vertical = false;
			try {
				if(p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) {
					PointD pos = GraphProps._f3997_;
					// Only short lines, under 15×bus on both axes, are treated as connector stubs.
					// bx and by are the stub's far end, and x or y is the ±6×bus step toward the
					// connector.
					if(Math.Abs(p.x1 - p.x2) < 15 * bus && Math.Abs(p.y1 - p.y2) < 15 * bus) {
						if(FTCompare.IsEqual(p.x1, p.x2) && FTCompare.IsEqual(p.x1, pos.X)) {
							vertical = true; bx = p.x1;
							if(FTCompare.IsEqual(p.y2, pos.Y) && p.y1 < p.y2) {y = 6 * bus; by = p.y1; return(true);}
							if(FTCompare.IsEqual(p.y2, pos.Y) && p.y1 > p.y2) {y = -6 * bus; by = p.y1; return(true);}
							if(FTCompare.IsEqual(p.y1, pos.Y) && p.y1 < p.y2) {y = -6 * bus; by = p.y2; return(true);}
							if(FTCompare.IsEqual(p.y1, pos.Y) && p.y1 > p.y2) {y = 6 * bus; by = p.y2; return(true);}
						} // if(FTCompare.IsEqual(p.x1, p.x2) && FTCompare.IsEqual(p.x1, pos.X))
						if(FTCompare.IsEqual(p.y1, p.y2) && FTCompare.IsEqual(p.y1, pos.Y)) {
							by = p.y1;
							if(FTCompare.IsEqual(p.x2, pos.X) && p.x1 < p.x2) {x = 6 * bus; bx = p.x1; return(true);}
							if(FTCompare.IsEqual(p.x2, pos.X) && p.x1 > p.x2) {x = -6 * bus; bx = p.x1; return(true);}
							if(FTCompare.IsEqual(p.x1, pos.X) && p.x1 < p.x2) {x = -6 * bus; bx = p.x2; return(true);}
							if(FTCompare.IsEqual(p.x1, pos.X) && p.x1 > p.x2) {x = 6 * bus; bx = p.x2; return(true);}
						} // if(FTCompare.IsEqual(p.y1, p.y2) && FTCompare.IsEqual(p.y1, pos.Y))
					} // if(Math.Abs(p.x1 - p.x2) < 15 * bus && Math.Abs(p.y1 - p.y2) < 15 * bus)
				} // if(p.shape_type == Line)
			} catch {
			} // try
			return(false);
		} // private bool FindLineEnd(...)
		/// <summary>
		/// A point lies on a bus when it is within 0.2×bus of a long line or rectangle edge (over
		/// 15×bus) and at least 1×bus away from that edge's ends.
		/// </summary>
		private bool IsOnBus(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p, PointD pt, double dx, double dy, bool vertical, double bus) {
			try {
				pt.Offset(dx, dy);
				double top_margin = bus * 1.0;
				double nb_margin = bus * 0.2;
				if(p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) {
					if(vertical && FTCompare.IsEqual(p.y1, p.y2) && Math.Abs(p.y1 - pt.Y) < nb_margin) {
						if((p.x1 <= pt.X - top_margin && p.x2 >= pt.X + top_margin || p.x2 <= pt.X - top_margin && p.x1 >= pt.X + top_margin) && Math.Abs(p.x1 - p.x2) > 15 * bus) return(true);
					} // if(vertical && ...)
				} else {
					if(p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle) {
						if(vertical && (Math.Abs(p.y1 - pt.Y) < nb_margin || Math.Abs(p.y1 + p.h - pt.Y) < nb_margin)) {
							if((p.x1 <= pt.X - top_margin && p.x1 + p.w >= pt.X + top_margin || p.x1 + p.w <= pt.X - top_margin && p.x1 >= pt.X + top_margin) && Math.Abs(p.w) > 15 * bus) return(true);
						} // if(vertical && ...)
					} // if(p.shape_type == Rectangle)
				} // if(p.shape_type == Line) else
				if(!vertical && p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) {
					if(FTCompare.IsEqual(p.x1, p.x2) && Math.Abs(p.x1 - pt.X) < nb_margin) {
						if((p.y1 <= pt.Y - top_margin && p.y2 >= pt.Y + top_margin || p.y2 <= pt.Y - top_margin && p.y1 >= pt.Y + top_margin) && Math.Abs(p.y1 - p.y2) > 15 * bus) return(true);
					} // if(FTCompare.IsEqual(p.x1, p.x2) && ...)
				} else {
					if(p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle) {
						if(!vertical && (Math.Abs(p.x1 - pt.X) < nb_margin || Math.Abs(p.x1 + p.w - pt.X) < nb_margin)) {
							if((p.y1 <= pt.Y - top_margin && p.y1 + p.h >= pt.Y + top_margin || p.y1 + p.h <= pt.Y - top_margin && p.y1 >= pt.Y + top_margin) && Math.Abs(p.h) > 15 * bus) return(true);
						} // if(!vertical && ...)
					} // if(p.shape_type == Rectangle)
				} // if(!vertical && p.shape_type == Line) else
			} catch {
			} // try
			return(false);
		} // private bool IsOnBus(...)
		private bool TouchesPoint(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p, PointD pt) {
			try {
				if(p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) {
					if(FTCompare.IsEqual(p.x1, pt.X) && FTCompare.IsEqual(p.y1, pt.Y)) return(true);
					if(FTCompare.IsEqual(p.x2, pt.X) && FTCompare.IsEqual(p.y2, pt.Y)) return(true);
				} // if(p.shape_type == Line)
			} catch {
			}// try
			return(false);
		} // private bool TouchesPoint(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p, PointD pt)
		public bool _f39a2_(double _fea7_, bool _f10c3_) {
			bool res = false;
			try {
				// With _f10c3_ set, this only checks whether a stub sits on a bus and changes
				// nothing.
				if(_f10c3_) {
					if(_f39aa_) return(true);
					foreach(FTComponent.ComponentGraphics.GraphicsLayer l in component.GraphProps.Layers) {
						if(l.get_prim_count > 0) {
							List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> ret_lines = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
							foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p in l.Primitives) {
								if(p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) {
									double x, y, bx, by;
									bool vertical = false;
									if(FindLineEnd(p, out x, out y, out bx, out by, out vertical, _fea7_)) {
										foreach(FTComponent.ComponentGraphics.GraphicsLayer l2 in component.GraphProps.Layers) {
											if(l2.get_prim_count > 0)
												foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p2 in l2.Primitives)
													if(p2.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line || p2.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle)
														if(IsOnBus(p2, new PointD(bx, by), l.reference_x - l2.reference_x, l.reference_y - l2.reference_y, vertical, _fea7_))
															return(true);
										} // foreach(FTComponent.ComponentGraphics.GraphicsLayer l2 in component.GraphProps.Layers)
									} // if(FindLineEnd(...))
								} // if(p.shape_type == Line)
							} // foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p in l.Primitives)
						} // if(l.get_prim_count > 0)
					} // foreach(FTComponent.ComponentGraphics.GraphicsLayer l in component.GraphProps.Layers)
					return(false);
				} // if(_f10c3_)
				// This displaces the connector onto the bus. The stub is replaced by two slanted
				// lines to the bus, the original is kept transparent, and the old position is
				// stored in _f3998_ for _f39a4_.
				if(!_f39aa_ && IsFree) {
					foreach(FTComponent.ComponentGraphics.GraphicsLayer l in component.GraphProps.Layers) {
						if(l.get_prim_count > 0) {
							List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> ret_lines = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
							foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p in l.Primitives) {
								FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive new_p = p;
								if(!_f39aa_ && p.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) {
									double x, y, bx, by;
									bool vertical = false;
									if(FindLineEnd(p, out x, out y, out bx, out by, out vertical, _fea7_)) {
										foreach(FTComponent.ComponentGraphics.GraphicsLayer l2 in component.GraphProps.Layers) {
											if(l2.get_prim_count > 0)
												foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p2 in l2.Primitives)
													if(p2.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line || p2.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle)
														if(IsOnBus(p2, new PointD(bx, by), l.reference_x - l2.reference_x, l.reference_y - l2.reference_y, vertical, _fea7_)) {
															terminator = TerminatorType.None;
															_f39aa_ = true;
															GraphProps._f3998_ = GraphProps._f3997_;
															res = true;
															// A vertical stub (|y| > 1) moves the connector in
															// Y. Otherwise it moves in X.
															if(Math.Abs(y) > 1) {
																new_p.AddLine(p.x1 - 3 * _fea7_, by, p.x1, by + y, p.thickness, p.color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
																new_p._f35fa_ = true;
																ret_lines.Add(new_p);
																new_p.AddLine(p.x1 + 3 * _fea7_, by, p.x1, by + y, p.thickness, p.color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
																new_p._f35fa_ = true;
																ret_lines.Add(new_p);
																new_p = p.Clone();
																new_p._f35fa_ = true;
																new_p.color = Color.Transparent;
																GraphProps._f3997_.Y = by + y;
															} else {
																new_p.AddLine(bx, p.y1 - 3 * _fea7_, bx + x, p.y1, p.thickness, p.color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
																new_p._f35fa_ = true;
																ret_lines.Add(new_p);
																new_p.AddLine(bx, p.y1 + 3 * _fea7_, bx + x, p.y1, p.thickness, p.color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
																new_p._f35fa_ = true;
																ret_lines.Add(new_p);
																new_p = p.Clone();
																new_p._f35fa_ = true;
																new_p.color = Color.Transparent;
																GraphProps._f3997_.X = bx + x;
															} // if(Math.Abs(y) > 1) else
															break; // We found the line we clicked on, so leave that loop
														}
										} // foreach(FTComponent.ComponentGraphics.GraphicsLayer l2 in component.GraphProps.Layers)
									} // if(FindLineEnd(...))
								} // if(p.shape_type == Line)
								ret_lines.Add(new_p);
							} // foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p in l.Primitives)
							// Only the first layer containing the stub is rewritten.
							if(res) { //We assume the line must be on this layer
								l.SetPrimitives(ret_lines);
								l._f359f_();
								break; //stop iterating the cgg layer
							} // if(res)
						} // if(l.get_prim_count > 0)
					} // foreach(FTComponent.ComponentGraphics.GraphicsLayer l in component.GraphProps.Layers)
				} // if(!_f39aa_ && IsFree)
			} catch {
			} // try
			return(res);
		} // public bool _f39a2_(double _fea7_, bool _f10c3_)
		public bool _f39a4_() {
			bool res = false;
			try {
				if(_f39aa_) {
					_f39aa_ = false;
					terminator = TerminatorType.None;
					foreach(FTComponent.ComponentGraphics.GraphicsLayer l in component.GraphProps.Layers) {
						List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> ret_lines = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
						foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p in l.Primitives) {
							FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive new_p = p;
							// The slanted lines (flag _f35fa_) at the current position and the
							// lines at the stored original position are dropped, except for the
							// transparent original, which is restored to black.
							if((p._f35fa_ && TouchesPoint(p, GraphProps._f3997_)) || TouchesPoint(p, GraphProps._f3998_)) {
								res = true;
								if(FTCompare.ColorEqual(p.color, Color.Transparent)) {
									new_p = p.Clone();
									new_p._f35fa_ = false;
									new_p.color = Color.Black;
								} else {
									continue;
								} // if(new_p.color == Color.Transparent)
							} //  if((p._f35fa_ && TouchesPoint(p, GraphProps._f3997_)) || TouchesPoint(p, GraphProps._f3998_))
							ret_lines.Add(new_p);
						} // foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive p in l.Primitives)
						if(res) {
							// The connector returns to its original position only if something was
							// restored.
							GraphProps._f3997_ = GraphProps._f3998_;
							l.SetPrimitives(ret_lines);
							l._f359f_();
							break;
						} // if(res)
					} // foreach(FTComponent.ComponentGraphics.GraphicsLayer l in component.GraphProps.Layers)
				} // if(_f39aa_)
			} catch {
			} // try
			return(res);
		} // public bool _f39a4_()
		public void CollectObjectIDs(Hashtable _f1c6e_, FTCircuit containing_circ) {
			_f1c6e_[ID] = this;
			// The negative ID maps to the containing circuit, so both lookups share one table.
			_f1c6e_[-ID] = containing_circ;
			if(line != null) line.CollectObjectIDs(_f1c6e_, containing_circ);
		} // public void CollectObjectIDs(Hashtable _f1c6e_, FTCircuit containing_circ)
		public void SelectObject() {
			GraphProps.state = ConnectorGraphics.State.Selected;
		} // public void SelectObject()
		public string _f398f_(out long id) {
			id = ID;
			try {
				if(component != null && component.ObjType == FTObject.ObjectType.connlink && component.connlink != null) {
					id = component.ID;
					return(component.connlink.designation == null ? "" : component.connlink.designation);
				} // if(component != null && component.ObjType == FTObject.ObjectType.connlink && component._e15a_ != null)
				return(designation == null ? "" : designation);
			} catch {
			} // try
			return("");
		} // public string _f398f_(out long id)
		public string _f398f_() {long id; return(_f398f_(out id));}
		public bool _f398d_(FTCircuit.ComponentList<FTComponent> components) {
			bool res = false;
			try {
				// For a fitting, this reports whether any connector lying on one of its connectors
				// is selected.
				if(FTCompare.ComponentGraphicsEqual(component, SharedResources.Fitting)) {
					foreach(FTConnector term in component.GetAllConnectors()) {
						List<FTConnector> cs = term._f39b8_(components);
						if(cs != null) {
							foreach(FTConnector c in cs) {
								if(c.GraphProps.state == ConnectorGraphics.State.Selected) {
									res = true;
									break;
								} // if(c.GraphProps.state == ConnectorGraphics.State.Selected)
							} // foreach(FTConnector c in cs)
						} // if(cs != null)
					} // foreach(FTConnector term in component.GetAllConnectors())
				} // if(FTCompare.ComponentGraphicsEqual(component, SharedResources.Fitting))
			} catch {
			} // try
			return(res);
		} // public bool _f398d_(FTCircuit.ComponentList<FTComponent> components)
		/**
		 * Collects the designations of all components connected to the other connectors of this connector's component
		 * and numbers the designation of 'term' until it is unique.
		 * If the '_f1145_' parameter is set to true the number is put in front of the designation, otherwise behind it.
		 */
		public void _f39b4_(FTComponent term, FTCircuit.ComponentList<FTComponent> comps, bool _f1145_, Dictionary<int, List<FTConnector>> con_cols = null, Dictionary<FTConnector, PointD> con_origins = null) {
			try {
				if(term == null || component == null) return;
				// If the term was already numbered against this component, it is not numbered
				// again.
				if(term._f340c_.blueprint_object && term._f340c_.designation_id == component.ID) return; // Already exists!
				if(!component._f340c_.blueprint_object
						|| (component._f340c_.designating_system != FTComponent.DesignatingSystem.Standard
						&& (component._f340c_.designating_system != FTComponent.DesignatingSystem.UserDefined))) {
					term._f340c_.blueprint_object = false;
					// When the component uses no automatic or user-defined designating system, the
					// term is marked with a leading "?" and left unnumbered.
					term.designation = "?" + term.designation;
					return;
				} // if(!component._f340c_._f38df_ || ...)
				term._f340c_.blueprint_object = true;
				// An empty base name falls back to "X" for both the base name and the designation.
				if(String.IsNullOrEmpty(term._f340c_.cm_id)) term._f340c_.cm_id = term.designation = "X";
				if(comps != null && term.designation != null && !term._f3489_) {
					List<FTConnector> ccg = new List<FTConnector>();
					// Column and origin caches are built here only when the caller did not pass
					// them in. Callers numbering many terms should pass them to avoid rebuilding.
					if(con_cols == null || con_origins == null) {
						con_cols = new Dictionary<int, List<FTConnector>>();
						con_origins = new Dictionary<FTConnector, PointD>();
						FTCircuit._f2e45_(comps, ref con_cols, ref con_origins);
					} // if(con_cols == null || con_origins == null)
					List<string> existing_designations = new List<string>();
					foreach(FTConnector c in component.GetAllConnectors(ccg)) {
						if((c != this)) {
							FTComponent connected = c._f39bd_(comps, con_cols, con_origins);
							if(connected != null) {
								existing_designations.Add(connected.designation);
								if(connected._f340c_.blueprint_object) existing_designations.Add(connected._f340c_.cm_id);
							} // if(connected != null)
						} // if(c != this)
					} // foreach(FTConnector c in component.GetAllConnectors(ccg))
					// Numbering runs from 1 upward until the candidate is not already used by a
					// neighbour. A number is only added when the name is taken or has no digit at
					// that end. Example: "X" with "1X" used becomes "2X" in prefix mode.
					if(_f1145_) {if(existing_designations.Contains(term.designation) || !Char.IsDigit(term.designation[0])) {for(int i = 1; true; i++) {if(term._f340c_.blueprint_object) {if(!existing_designations.Contains(i.ToString() + term._f340c_.cm_id)) {term._f340c_.cm_id = i.ToString() + term._f340c_.cm_id; break;}} else {if(!existing_designations.Contains(i.ToString() + term.designation)) {term.designation = i.ToString() + term.designation; break;}}}} // if(existing_designations.Contains(term.designation) || !Char.IsDigit(term.designation[0]))
					} else {if(existing_designations.Contains(term.designation) || !Char.IsDigit(term.designation[term.designation.Length - 1])) {for(int i = 1; true; i++) {if(term._f340c_.blueprint_object) {if(!existing_designations.Contains(term._f340c_.cm_id + i.ToString())) {term._f340c_.cm_id = term._f340c_.cm_id + i.ToString(); break;}} else {if(!existing_designations.Contains(term.designation + i.ToString())) {term.designation = term.designation + i.ToString(); break;}}}} // if(existing_designations.Contains(term.designation) || !Char.IsDigit(term.designation[term.designation.Length - 1]))
					} // if(_f1145_) else
				} // if(comps != null && term.designation != null && !term._f3489_)
				// The term records which system and which component it was numbered against, which
				// the early return above relies on.
				term._f340c_.designating_system = component._f340c_.designating_system;
				term._f340c_.designation_id = component.ID;
				//If an option is set we don't want to consider this a branch for automatic line designation.
				try {
					if(FTLib.Options.ProgramOptions.SkipSubObjectsForAutoLineDesignation.Value && term._f395b_) {
						if(term._f394c_ == null) term._f394c_ = new FTComponent.MORelationship();
						term._f394c_.is_super_class = true;
					} // if(FTLib.Options.ProgramOptions.SkipSubObjectsForAutoLineDesignation.Value && term._f395b_)
				} catch {
				}
			} catch {
			} // try
		} // public void _f39b4_(FTComponent term, FTCircuit.ComponentList<FTComponent> comps, bool _f1145_, Dictionary<int, List<FTConnector>> con_cols = null, Dictionary<FTConnector, PointD> con_origins = null)
		/** Looks for visible connectors of other components in the same drawing that lie on the position of this connector. */
		public List<FTConnector> _f39b7_(FTCircuit.ComponentList<FTComponent> comps) {
			List<FTConnector> ccg = null;
			if(GraphProps.visible) {
				PointD orig = Origin;
				try {
					foreach(FTComponent comp in comps) {
						if((comp != component) && (component._f3891_ == comp._f3891_)) {
							foreach(FTConnector term in comp.GetAllConnectors()) {
								// Unlike _f39b8_, this search accepts any object type and uses the
								// _f3f79_ distance.
								if(term.GraphProps.visible && FTCompare.Distance(orig, term.Origin) < 1) {
									if(ccg == null) ccg = new List<FTConnector>();
									ccg.Add(term);
								} // if (term.GraphProps.visible... )
							} // foreach(FTConnector term in comp.GetAllConnectors())
						} // if((comp != component) && (component._f3891_ == comp._f3891_))
					} // foreach(FTComponent comp in comps)
				} catch {
				} // try
			} // if(GraphProps.visible)
			return(ccg);
		} // public List<FTConnector> _f39b7_(FTCircuit.ComponentList<FTComponent> comps)
		public List<FTConnector> _f39b8_(List<FTComponent> comps) {
			if(comps != null) return(_f39b8_(new FTCircuit.ComponentList<FTComponent>(comps)));
			else return(null);
		} // public List<FTConnector> _f39b8_(List<FTComponent> comps)
		/** @brief Return a list of all connectors of components in the given list that are in the same drawing and that lie on the position of this connector.
		 */
		public List<FTConnector> _f39b8_(FTCircuit.ComponentList<FTComponent> comps) {
			List<FTConnector> ccg = null;
			if(comps != null && GraphProps.visible) {
				// Connectors within 1 unit of each other are treated as lying on the same point.
				double tol = 1.0; // How big is the tolerance to find connecting terms. With 1 its big enough !
				PointD origin = Origin;
				try {
					foreach(FTComponent comp in comps) {
					// Only components of type Component and LineEnd are considered, and only on
					// the same sheet (_f3891_).
					if((comp.ObjType == FTObject.ObjectType.Component || comp.ObjType == FTObject.ObjectType.LineEnd) && (comp != component) && (component._f3891_ == comp._f3891_)) {
							foreach(FTConnector term in comp.GetAllConnectors()) {
								if(term.GraphProps.visible && FTCompare.DistanceSquared(origin, term.Origin) < tol) {
									if(ccg == null) ccg = new List<FTConnector>();
									ccg.Add(term);
								} // if (term.GraphProps.visible...
							} // foreach(FTConnector term in comp.GetAllConnectors())
						} // if((comp.ObjType == Component || comp.ObjType == LineEnd) && (comp != component) && (component._f3891_ == comp._f3891_))
					} // foreach(FTComponent comp in comps)
				} catch {
				} // try
			} // if(comps != null && GraphProps.visible)
			return(ccg);
		} // public List<FTConnector> _f39b8_(FTCircuit.ComponentList<FTComponent> comps)
		/** @brief Same as above but uses connectors pre-sorted into columns and their cached origins.
		 */
		public List<FTConnector> _f39b8_(Dictionary<int, List<FTConnector>> con_cols, Dictionary<FTConnector, PointD> origins_list) {
			List<FTConnector> ccg = null;
			if(GraphProps.visible) {
				double tol = 1; // How big is the tolerance to find connecting terms. With 1 its big enough !
				PointD origin = Origin;
				// The connectors are bucketed into columns 16 units wide. The neighbouring columns
				// are searched as well, so matches within the tolerance of 1 are found across a
				// column boundary. Example: X=31.9 rounds to column 2, so columns 1 to 3 are
				// checked.
				int i_origin = (int)Math.Round(origin.X / 16.0);
				try {
					for(int i_col = i_origin - 1; i_col <= i_origin + 1; i_col++) {
						if(!con_cols.ContainsKey(i_col)) continue;
						foreach(FTConnector term in con_cols[i_col]) {
							if(term.GraphProps.visible && (term.component != component) && (component._f3891_ == term.component._f3891_)) {
								// origins_list must contain every connector in con_cols. A missing
								// key throws and ends the search through the empty catch.
								if(FTCompare.DistanceSquared(origin, origins_list[term]) < tol) {
									if(ccg == null) ccg = new List<FTConnector>();
									ccg.Add(term);
								} // if(FTCompare.DistanceSquared(origin, origins_list[term]) < tol)
							} // if(term.GraphProps.visible && ...)
						} // foreach(FTConnector term in con_cols[i_col])
					} // for(int i_col = i_origin - 1; i_col <= i_origin + 1; i_col++)
				} catch {
				} // try
			} // if(GraphProps.visible)
			return(ccg);
		} // public List<FTConnector> _f39b8_(Dictionary<int, List<FTConnector>> con_cols, Dictionary<FTConnector, PointD> origins_list)
		/** Checks if this connector is surounded by connectors of other components.
		 * Ignores fittings.
		 */
		public bool _f38c9_(FTCircuit.ComponentList<FTComponent> comps) {
			if(GraphProps.visible) {
				try {
					// Fittings are ignored on both sides, because they sit on other connectors by
					// design.
					if(component.ObjType != FTObject.ObjectType.Fitting) {
						PointD orig = Origin;
						foreach(FTComponent comp in comps) {
							if((comp != component) && (comp.ObjType != ObjectType.Fitting) && (component._f3891_ == comp._f3891_)) {
								foreach(FTConnector term in comp.GetAllConnectors()) {
									if(term.GraphProps.visible && FTCompare.Distance(orig, term.Origin) < 1) {
										return(true);
									} // if (term.GraphProps.visible... )
								} // foreach(FTConnector term in comp.GetAllConnectors())
							} // if((comp != component) && ...)
						} // foreach(FTComponent comp in comps)
					} // if(component.ObjType != Fitting)
				} catch {
				} // try
			} // if(GraphProps.visible)
			return(false);
		} // public bool _f38c9_(FTCircuit.ComponentList<FTComponent> comps)
		public bool _f38c9_(Dictionary<FTConnector, FTComponent> _fed0_, Dictionary<FTConnector, PointD> origins_list) {
			if(GraphProps.visible) {
				try {
					if(component.ObjType != ObjectType.Fitting) {
						PointD orig = Origin;
						foreach(FTConnector con in _fed0_.Keys) {
							if((con.GraphProps.visible) && (con.component != component) && (con.component.ObjType != ObjectType.Fitting) && (component._f3891_ == con.component._f3891_) && FTCompare.Distance(orig, origins_list[con]) < 1)
								return(true);
						} // foreach(FTConnector con in _fed0_.Keys)
					} // if(component.ObjType != Fitting)
				} catch {
				} // try
			} // if(GraphProps.visible)
			return(false);
		} // public bool _f38c9_(Dictionary<FTConnector, FTComponent> _fed0_, Dictionary<FTConnector, PointD> origins_list)
		/** Checks the given and 'this' connector are overlapping and are submembers of the same draft/sheet.
		 */
		public bool _f39b9_(FTConnector c_con) {
			try {
				return(c_con.GraphProps.visible && component._f3891_ == c_con.component._f3891_ && FTCompare.Distance(Origin, c_con.Origin) < 1);
			} catch {
			} // try
			return(false);
		} // public bool _f39b9_(FTConnector c_con)
		/** Return the location of the second last point of a connected line to this connector. */
		public PointD _f39ba_() {
			try {
				if(connection == null) return(component.GraphProps.center);
				PointD pos = component.GraphProps.center;
				double x = pos.X, y = pos.Y;
				pos = component.GraphProps.center;
				PointD pos2 = component.GraphProps.center;
				if(line != null) {
					int index = 1;
					while((index < line.GraphProps.point.Count - 1) && FTCompare.IsEqual(line._f347d_(index), line._f347d_(index - 1))) index++; // Get the most outer position of this line if this connected is connected to the origin of a line that does doubles back along it self
					pos2 = line._f347d_(index);
					// If that point is within 1.5 of the component's centre, it is too close to
					// show a direction, so the following point is used.
					if(FTCompare.NearlyEqual(component.GraphProps.center, pos2, 1.5) && (line.GraphProps.point.Count > (index + 1))) pos2 = line._f347d_(index + 1);
				} else if(connection.line != null) {
					int index = connection.line.GraphProps.point.Count - 1;
					while((index > 1) && FTCompare.IsEqual(connection.line._f347d_(index), connection.line._f347d_(index - 1))) index--; // Get the most outer position of this line if this connected is connected to the origin of a line that does doubles back along it self
					pos2 = connection.line._f347d_(index - 1);
					if(FTCompare.NearlyEqual(component.GraphProps.center, pos2, 1.5) && (index > 1)) pos2 = connection.line._f347d_(index - 2);
				} // if(line != null) else if(connection.line != null)
				return(pos2);
			} catch {
			} // try
			return(component.GraphProps.center);
		} // public PointD _f39ba_()
		/** Estimates the direction/ position of a connected line to this connector. */
		public int _f39bc_() {
			try {
				// 5 means no direction. 4, 6, 8 and 2 mean the line leaves toward smaller X,
				// larger X, smaller Y and larger Y. X is checked before Y.
				if(connection == null) return(5);
				PointD pos = Center;
				int X = (int)Math.Round(pos.X), Y = (int)Math.Round(pos.Y);
				pos = _f39ba_();
				int X1 = (int)Math.Round(pos.X), Y1 = (int)Math.Round(pos.Y);
				if(X1 < X) return(4);
				if(X1 > X) return(6);
				if(Y1 < Y) return(8);
				if(Y1 > Y) return(2);
			} catch {
			} // try
			return(5);
		} // public int _f39bc_()
		/** Returns the single component found on the position of this unconnected connector, or null. */
		public FTComponent _f39bd_(FTCircuit.ComponentList<FTComponent> component_list) {
			try {
				if(connection != null) return(null);
				List<FTConnector> comps = _f39b8_(component_list);
				// A component is returned only when exactly one foreign connector is found. Zero,
				// several, or an existing connection all give null.
				if(comps == null || comps.Count != 1) return(null);
				FTConnector other = comps[0];
				// The other component must be accepted by _f3890_ for its group parent.
				if(!component._f3890_(other.component.GroupParent)) return(null);
				// Connected components with several connectors are rejected unless they are
				// fittings.
				if(other.component.ConnectorCount != 1 && !FTCompare.ComponentGraphicsEqual(other.component, SharedResources.Fitting)) return(null); // The _f39d1_ function can't handle shifting for combined connections.
				return(other.component);
			} catch {
			} // try
			return(null);
		} // public FTComponent _f39bd_(FTCircuit.ComponentList<FTComponent> component_list)
		/** Returns the single component found on the position of this unconnected connector, or null. */
		public FTComponent _f39bd_(Dictionary<int, List<FTConnector>> con_cols, Dictionary<FTConnector, PointD> origins_list) {
			try {
				if(connection != null) return(null);
				List<FTConnector> comps = _f39b8_(con_cols, origins_list);
				if(comps == null || comps.Count != 1) return(null);
				FTConnector other = comps[0];
				if(!component._f3890_(other.component.GroupParent)) return(null);
				if(other.component.ConnectorCount != 1 && !FTCompare.ComponentGraphicsEqual(other.component, SharedResources.Fitting)) return(null); // The _f39d1_ function can't handle shifting for combined connections.
				return(other.component);
			} catch {
			} // try
			return(null);
		} // public FTComponent _f39bd_(Dictionary<int, List<FTConnector>> con_cols, Dictionary<FTConnector, PointD> origins_list)
		/** This functions performs a series of checks and rotations that will also make it fit on this connectors position. The components parent will be altered if it doesn't have a parent yet.
		 */
		public void _f39be_(FTCircuit.ComponentList<FTComponent> new_comps, FTComponent term, FTConnector.Pos con_pos) {
			FTComponent self = component;
			double new_rot = self.GraphProps.rotation;
			FTConnector.Pos dir = con_pos;
			FTConnector connected = term._f3969_();
			FTConnector.Pos dir2 = connected != null ? connected._f39d0_(false) : FTConnector.Pos.Bottom;
			// The added rotation turns the new component so that its connector's side (dir2) faces
			// this connector's side (dir). For example, if both are Top, the component is rotated
			// by 180.
			if(dir == FTConnector.Pos.Top) {
				if(dir2 == FTConnector.Pos.Top) new_rot += 180;
				else if(dir2 == FTConnector.Pos.Left) new_rot += 90;
				else if(dir2 == FTConnector.Pos.Right) new_rot += 270;
				else new_rot += 0;
			} else if(dir == FTConnector.Pos.Left) {
				if(dir2 == FTConnector.Pos.Top) new_rot += 270;
				else if(dir2 == FTConnector.Pos.Left) new_rot += 180;
				else if(dir2 == FTConnector.Pos.Right) new_rot += 0;
				else new_rot += 90;
			} else if(dir == FTConnector.Pos.Right) {
				if(dir2 == FTConnector.Pos.Top) new_rot += 90;
				else if(dir2 == FTConnector.Pos.Left) new_rot += 0;
				else if(dir2 == FTConnector.Pos.Right) new_rot += 180;
				else new_rot += 270;
			} else {
				if(dir2 == FTConnector.Pos.Top) new_rot += 0;
				else if(dir2 == FTConnector.Pos.Left) new_rot += 270;
				else if(dir2 == FTConnector.Pos.Right) new_rot += 90;
				else new_rot += 180;
			} // if(dir == TOP) else if(dir == LEFT) else if(dir == RIGHT)
			if(connected != null) {
				PointD con_origin = connected.GraphProps._f3997_;
				// The connector position is scaled by this component's scale before being rotated
				// into place. The new component takes the same scale, so both match.
				double t_x = con_origin.X * self.GraphProps.scale_x;
				double t_y = con_origin.Y * self.GraphProps.scale_y;
				double t_fx = FTObject.RotateCoordinate(1, new_rot, t_x, t_y);
				double t_fy = FTObject.RotateCoordinate(0, new_rot, t_x, t_y);
				term.GraphProps.scale_x = self.GraphProps.scale_x;
				term.GraphProps.scale_y = self.GraphProps.scale_y;
				// The +5 offsets undo the half-size of the 10×10 connector box in Origin. The
				// half-extent of the term centres it on this connector.
				term.GraphProps.origin = Origin + new SizeD(-t_fx - term.GraphProps.extent.Width / 2 + 5, -t_fy - term.GraphProps.extent.Height / 2 + 5);
			} // if(connected != null)
			term.GraphProps.rotation = new_rot;
			new_comps.Add(term);
			FTComponent par = self.GroupParent;
			// If there is no group yet, one is created that holds this component and the new one,
			// so both move together. The new group is added to new_comps as well.
			if(par == null) {
				par = new FTComponent(ObjectType._e15b_);
				par.GraphProps.layer = self.GraphProps.layer;
				new_comps.Add(par);
				self.GroupParent = par;
				par._f388a_ = new FTCircuit.ComponentList<FTComponent>(2, new_comps._fea7_);
				par._f388a_.Add(self);
			} // if(!par)
			term.GroupParent = par;
			par._f388a_.Add(term);
			par._f3212_();
		}
		/** This functions performs a series of checks and rotations that will also make it fit on this connectors position. The components parent will be altered if it doesn't have a parent yet.
		 */
		public void _f39bf_(FTCircuit.ComponentList<FTComponent> new_comps, FTComponent term, FTConnector.Pos con_pos) {
			try {
				FTComponent self = component;
				double new_rot = self.GraphProps.rotation;
				FTConnector.Pos dir = con_pos;
				FTConnector connected = term._f3969_();
				FTConnector.Pos dir2 = connected != null ? connected._f39d0_(false) : FTConnector.Pos.Bottom;
				if(dir == FTConnector.Pos.Top) {
					if(dir2 == FTConnector.Pos.Top) new_rot += 180;
					else if(dir2 == FTConnector.Pos.Left) new_rot += 90;
					else if(dir2 == FTConnector.Pos.Right) new_rot += 270;
					else new_rot += 0;
				} else if(dir == FTConnector.Pos.Left) {
					if(dir2 == FTConnector.Pos.Top) new_rot += 270;
					else if(dir2 == FTConnector.Pos.Left) new_rot += 180;
					else if(dir2 == FTConnector.Pos.Right) new_rot += 0;
					else new_rot += 90;
				} else if(dir == FTConnector.Pos.Right) {
					if(dir2 == FTConnector.Pos.Top) new_rot += 90;
					else if(dir2 == FTConnector.Pos.Left) new_rot += 0;
					else if(dir2 == FTConnector.Pos.Right) new_rot += 180;
					else new_rot += 270;
				} else {
					if(dir2 == FTConnector.Pos.Top) new_rot += 0;
					else if(dir2 == FTConnector.Pos.Left) new_rot += 270;
					else if(dir2 == FTConnector.Pos.Right) new_rot += 90;
					else new_rot += 180;
				} // if(dir == TOP) else if(dir == LEFT) else if(dir == RIGHT)
				if(connected != null) {
					PointD posn = connected.GraphProps._f3997_;
					double t_x = posn.X * self.GraphProps.scale_x;
					double t_y = posn.Y * self.GraphProps.scale_y;
					bool mirrored = self.GraphProps.scale_y < 0;
					// A negative Y scale means the component is mirrored. The rotation is turned
					// by 180 so the attached part faces the right way, and is then wrapped back
					// below 360.
					if(mirrored) new_rot += 180;
					while(new_rot >= 360) new_rot -= 360;
					double t_fx = FTObject.RotateCoordinate(1, new_rot, t_x, t_y);
					double t_fy = FTObject.RotateCoordinate(0, new_rot, t_x, t_y);
					term.GraphProps.scale_x = self.GraphProps.scale_x;
					term.GraphProps.scale_y = self.GraphProps.scale_y;
					term.GraphProps.origin = Origin + new SizeD(-t_fx - term.GraphProps.extent.Width / 2 + 5, -t_fy - term.GraphProps.extent.Height / 2 + 5);
				} // if(connected != null)
				term.GraphProps.rotation = new_rot;
				new_comps.Add(term);
				FTComponent par = self.GroupParent;
				if(par == null) {
					par = new FTComponent(ObjectType._e15b_);
					par.GraphProps.layer = self.GraphProps.layer;
					new_comps.Add(par);
					self.GroupParent = par;
					par._f388a_ = new FTCircuit.ComponentList<FTComponent>(2, new_comps._fea7_);
					par._f388a_.Add(self);
					// This variant also copies the rotation and scale to the group parent. _f39be_
					// does not.
					par.GraphProps.rotation = self.GraphProps.rotation;
				} // if(!par)
				term.GroupParent = par;
				par._f388a_.Add(term);
				par._f3212_();
				par.GraphProps.scale_x = self.GraphProps.scale_x;
				par.GraphProps.scale_y = self.GraphProps.scale_y;
			} catch {
			} // try
		} // public void _f39bf_(FTCircuit.ComponentList<FTComponent> new_comps, FTComponent term, FTConnector.Pos con_pos)
		/// <summary>
		/// The component list is ignored. Only the column index and cached origins are used.
		/// </summary>
		public FTComponent _f39bd_(FTCircuit.ComponentList<FTComponent> comps, Dictionary<int, List<FTConnector>> con_cols, Dictionary<FTConnector, PointD> origins_list) {return(_f39bd_(con_cols, origins_list));}
		public void _f39c0_(System.Drawing.Graphics g, System.Drawing.Pen pen, double rotation, double _f356f_, double _f3570_, double zoom, System.Drawing.PointF _fe36_) {
			PointD t = Origin;
			// This terminator is a stub of 5 down from the connector centre with a crossbar 8
			// wide, transformed around the centre.
			PointD pt1 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + _fe36_.Y),
						 pt2 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + 5 * zoom + _fe36_.Y);
			PointD pt3 = new PointD((t.X + 5) * zoom + _fe36_.X - 4 * zoom, (t.Y + 5) * zoom + 5 * zoom + _fe36_.Y),
						 pt4 = new PointD((t.X + 5) * zoom + _fe36_.X + 4 * zoom, (t.Y + 5) * zoom + 5 * zoom + _fe36_.Y);
			// The scaled transform is used when there is any rotation or a scale other than 1.
			// Otherwise a plain rotation is enough.
			if(!FTCompare.IsZero(rotation) || !FTCompare.IsEqual(_f356f_, 1) || !FTCompare.IsEqual(_f3570_, 1)) {
				pt2.RotateAt(pt1, rotation, _f356f_, _f3570_); pt3.RotateAt(pt1, rotation, _f356f_, _f3570_); pt4.RotateAt(pt1, rotation, _f356f_, _f3570_);
			} else {
				pt2.RotateAt(pt1, rotation); pt3.RotateAt(pt1, rotation); pt4.RotateAt(pt1, rotation);
			}
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt1, pt2);
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt3, pt4);
		} // public void _f39c0_(System.Drawing.Graphics g, System.Drawing.Pen pen, double rotation, double _f356f_, double _f3570_, double zoom, System.Drawing.PointF _fe36_)
		public void _f39c1_(System.Drawing.Graphics g, System.Drawing.Pen pen, double rotation, double _f356f_, double _f3570_, double zoom, System.Drawing.PointF _fe36_) {
			PointD t = Origin;
			// This terminator is a triangle 10 wide and 8 deep, pointing away from the connector.
			PointD pt1 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + _fe36_.Y),
						 pt2 = new PointD((t.X + 5) * zoom + _fe36_.X - 5 * zoom, (t.Y + 5) * zoom + _fe36_.Y),
						 pt3 = new PointD((t.X + 5) * zoom + _fe36_.X + 5 * zoom, (t.Y + 5) * zoom + _fe36_.Y),
						 pt4 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + 8 * zoom + _fe36_.Y);
			if(!FTCompare.IsZero(rotation) || !FTCompare.IsEqual(_f356f_, 1) || !FTCompare.IsEqual(_f3570_, 1)) {
				pt2.RotateAt(pt1, rotation, _f356f_, _f3570_); pt3.RotateAt(pt1, rotation, _f356f_, _f3570_); pt4.RotateAt(pt1, rotation, _f356f_, _f3570_);
			} else {
				pt2.RotateAt(pt1, rotation); pt3.RotateAt(pt1, rotation); pt4.RotateAt(pt1, rotation);
			}
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt2, pt3);
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt3, pt4); FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt4, pt2);
		} // public void _f39c1_(System.Drawing.Graphics g, System.Drawing.Pen pen, double rotation, double _f356f_, double _f3570_, double zoom, System.Drawing.PointF _fe36_)
		public void _f39c2_(System.Drawing.Graphics g, System.Drawing.Pen pen, double rotation, double _f356f_, double _f3570_, double zoom, System.Drawing.PointF _fe36_) {
			PointD t = Origin;
			// This marker is a 6×12 body with internal strokes and a point ending at 14.5, all
			// relative to the connector centre.
			PointD pt1 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + _fe36_.Y),
						 pt2 = new PointD((t.X + 5) * zoom + _fe36_.X - 3 * zoom, (t.Y + 5) * zoom + _fe36_.Y),
						 pt3 = new PointD((t.X + 5) * zoom + _fe36_.X + 3 * zoom, (t.Y + 5) * zoom + _fe36_.Y),
						 pt4 = new PointD((t.X + 5) * zoom + _fe36_.X - 3 * zoom, (t.Y + 5) * zoom + 12 * zoom + _fe36_.Y),
						 pt5 = new PointD((t.X + 5) * zoom + _fe36_.X + 3 * zoom, (t.Y + 5) * zoom + 12 * zoom + _fe36_.Y),
						 pt6 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + 3 * zoom + _fe36_.Y),
						 pt7 = new PointD((t.X + 5) * zoom + _fe36_.X + 3 * zoom, (t.Y + 5) * zoom + 3 * zoom + _fe36_.Y),
						 pt8 = new PointD((t.X + 5) * zoom + _fe36_.X - 3 * zoom, (t.Y + 5) * zoom + 6 * zoom + _fe36_.Y),
						 pt9 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + 6 * zoom + _fe36_.Y),
						 pt10 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + 9 * zoom + _fe36_.Y),
						 pt11 = new PointD((t.X + 5) * zoom + _fe36_.X + 3 * zoom, (t.Y + 5) * zoom + 9 * zoom + _fe36_.Y),
						 pt12 = new PointD((t.X + 5) * zoom + _fe36_.X - 1.5 * zoom, (t.Y + 5) * zoom + 12 * zoom + _fe36_.Y),
						 pt13 = new PointD((t.X + 5) * zoom + _fe36_.X + 1.5 * zoom, (t.Y + 5) * zoom + 12 * zoom + _fe36_.Y),
						 pt14 = new PointD((t.X + 5) * zoom + _fe36_.X, (t.Y + 5) * zoom + 14.5 * zoom + _fe36_.Y);
			if(!FTCompare.IsZero(rotation) || !FTCompare.IsEqual(_f356f_, 1) || !FTCompare.IsEqual(_f3570_, 1)) {
				pt2.RotateAt(pt1, rotation, _f356f_, _f3570_); pt3.RotateAt(pt1, rotation, _f356f_, _f3570_); pt4.RotateAt(pt1, rotation, _f356f_, _f3570_); pt5.RotateAt(pt1, rotation, _f356f_, _f3570_); pt6.RotateAt(pt1, rotation, _f356f_, _f3570_); pt7.RotateAt(pt1, rotation, _f356f_, _f3570_); pt8.RotateAt(pt1, rotation, _f356f_, _f3570_); pt9.RotateAt(pt1, rotation, _f356f_, _f3570_); pt10.RotateAt(pt1, rotation, _f356f_, _f3570_); pt11.RotateAt(pt1, rotation, _f356f_, _f3570_); pt12.RotateAt(pt1, rotation, _f356f_, _f3570_); pt13.RotateAt(pt1, rotation, _f356f_, _f3570_); pt14.RotateAt(pt1, rotation, _f356f_, _f3570_);
			} else {
				pt2.RotateAt(pt1, rotation); pt3.RotateAt(pt1, rotation); pt4.RotateAt(pt1, rotation); pt5.RotateAt(pt1, rotation); pt6.RotateAt(pt1, rotation); pt7.RotateAt(pt1, rotation); pt8.RotateAt(pt1, rotation); pt9.RotateAt(pt1, rotation); pt10.RotateAt(pt1, rotation); pt11.RotateAt(pt1, rotation); pt12.RotateAt(pt1, rotation); pt13.RotateAt(pt1, rotation); pt14.RotateAt(pt1, rotation);
			} // if(!FTCompare.IsZero(rotation) || ...)
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt2, pt3); FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt2, pt4); FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt3, pt5); FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt4, pt5);
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt6, pt7);	FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt8, pt9);	FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt10, pt11);
			FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt12, pt14); FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.DrawLine(g, pen, pt13, pt14);
		} // public void _f39c2_(System.Drawing.Graphics g, System.Drawing.Pen pen, double rotation, double _f356f_, double _f3570_, double zoom, System.Drawing.PointF _fe36_)
		public void Draw(System.Drawing.Graphics g, double zoom, System.Drawing.PointF _fe36_) {
		} // public void Draw(System.Drawing.Graphics g, double zoom, System.Drawing.PointF _fe36_)
		/// <summary>
		/// MemberwiseClone copies ID. A new ID is only assigned when requested.
		/// </summary>
		public FTConnector Clone(bool _f52ee_) {
			FTConnector n_t = (FTConnector )this.MemberwiseClone();
			if(_f52ee_) n_t.ID = SharedResources.NextObjectId; //Clone methods work with 'MemberwiseClone()' which will copy the value for 'ID' as well, so create a new ID here.
			// The graphics properties and _f39a5_ are cloned separately, so the copy does not
			// share them with the original.
			n_t.GraphProps = this.GraphProps.Clone();
			if(_f39a5_ != null) n_t._f39a5_ = _f39a5_.Clone();
			// The original and the copy point at each other through _f34bf_.
			n_t._f34bf_ = this;
			this._f34bf_ = n_t;
			// The copy starts detached, with no line, partner, component or layer.
			n_t.line = null;
			n_t.connection = null;
			n_t.component = null;
			n_t.layer = null;
			return(n_t);
		} // public FTConnector Clone(bool _f52ee_)
		public PointD _f39c4_(double _f14e1_, double l_rot, double _f14e2_, double _f14e3_, double _f3a16_, double l_scale_y, double l_ref_x, double l_ref_y, double _f1125_, double _f1126_, RectangleD _fde1_) {
			// The offsets are applied in this order: layer offset, layer scale, layer rotation,
			// reference, component scale, component rotation, box centre. The final -5 turns the
			// centre into the top-left of the 10×10 connector box.
			double t_x2 = (GraphProps._f3997_.X + _f1125_) * _f3a16_, t_y2 = (GraphProps._f3997_.Y + _f1126_) * l_scale_y;
			double t_fx = FTObject.RotateCoordinate(1, l_rot, t_x2, t_y2), t_fy = FTObject.RotateCoordinate(0, l_rot, t_x2, t_y2);
			t_x2 = (t_fx + l_ref_x) * _f14e2_; t_y2 = (t_fy + l_ref_y) * _f14e3_;
			double t_fx1 = FTObject.RotateCoordinate(1, _f14e1_, t_x2, t_y2), t_fy1 = FTObject.RotateCoordinate(0, _f14e1_, t_x2, t_y2);
			PointD res = new PointD(_fde1_.X + _fde1_.Width / 2 + (t_fx1) - 5, _fde1_.Y + _fde1_.Height / 2 + (t_fy1) - 5);
			return(res);
		} // public PointD _f39c4_(double _f14e1_, double l_rot, double _f14e2_, double _f14e3_, double _f3a16_, double l_scale_y, double l_ref_x, double l_ref_y, double _f1125_, double _f1126_, RectangleD _fde1_)
		/** Returns the absolute coordinate relative to the document's origin (~(0,0) top left corner). */
		public PointD Origin {
			get {
				return(_f39c4_(component.GraphProps.rotation, layer.rotation, component.GraphProps.scale_x, component.GraphProps.scale_y, layer._f247_, layer._f248_, layer.reference_x, layer.reference_y, layer._fdcd_, layer._fdce_, component.GraphProps._f357b_()));
			} // get
		} // public PointD Origin
		/** Returns the absolute coordinate relative to the document's origin (~(0,0) top left corner). */
		public PointD Center {
			get {
				PointD res = _f39c4_(component.GraphProps.rotation, layer.rotation, component.GraphProps.scale_x, component.GraphProps.scale_y, layer._f247_, layer._f248_, layer.reference_x, layer.reference_y, layer._fdcd_, layer._fdce_, component.GraphProps._f357b_());
				res.Offset(GraphProps.extent.Width / 2, GraphProps.extent.Height / 2);
				return(res);
			} // get
		} // public PointD Center
		/** Returns the absolute coordinate relative to the document's origin (~(0,0) top left corner). Uses values from previous rotation for vector comparison (used during symbol design interaction). */
		public PointD _f39c7_ {
			get {
				// This uses the previous rotation, scale and reference values.
				return(_f39c4_(component.GraphProps.rotationBeforeMove, layer.rotation, component.GraphProps.scaleXBeforeMove, component.GraphProps.scaleYBeforeMove, layer._f247_, layer._f248_, layer._f36d3_, layer.reference_y_before_move, layer._fdcd_, layer._fdce_, component.GraphProps._f357d_(0, 0, 1)));
			} // get
		} // public PointD _f39c7_
		/** Returns the absolute coordinate relative to the document's origin (~(0,0) top left corner). Uses values from previous rotation for vector comparison (used during symbol design interaction). */
		public PointD _f39c8_ {
			get {
				PointD res = _f39c7_;
				res.Offset(GraphProps.extent.Width / 2, GraphProps.extent.Height / 2);
				return(res);
			} // get
		} // public PointD _f39c8_
		/**
		 * @brief Determines on which side of its component this connector sits. If multiple sides match, the position will be chosen in the order Left -> Right -> Top -> Bottom
		 */
		public FTConnector.Pos _f39c9_(bool exact_edge, bool consider_macro_parent, double delta) {
			// Components of type NA and _e159_ have no meaningful sides and always report Center.
			if(component.ObjType == FTObject.ObjectType.NA) return(Pos.Center);
			if(component.ObjType == FTObject.ObjectType._e159_ || component.ObjType == FTObject.ObjectType.NA) return(Pos.Center);
			FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions ignored = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true);
			ignored._f36dd_ = false;
			RectangleD comp_ext = component.GraphProps.GetRealExtent(ignored);
			// Tiny components with no drawn primitives in their first layer use their box
			// (_f357b_) instead of the drawn extent.
			if(comp_ext.Width < 11 && comp_ext.Height < 11 && (component.GraphProps.Layers != null && component.GraphProps.Layers.Length != 0 && component.GraphProps.Layers[0].get_prim_count < 1)) {
				comp_ext = component.GraphProps._f357b_();
			} // if(width < 11 && height < 11 && ...)
			PointD orig = Origin;
			// While a connector is displaced by _f39a2_, its original position (_f3998_) is used,
			// so the side does not change.
			if(_f39aa_) orig.Offset(GraphProps._f3998_.X - GraphProps._f3997_.X, GraphProps._f3998_.Y - GraphProps._f3997_.Y);
			// Origin is the top-left of the connector's 10×10 box, so adding 5,5 gives its centre.
			orig.Offset(new PointD(5, 5));
			if(consider_macro_parent && component._f38b5_) {
				FTComponent main_ = component._f38b1_();
				comp_ext = main_.GraphProps.GetRealExtent();
			} // if(consider_macro_parent && component._f38b5_)
			// The distances to the four edges are rounded to whole units, so near-ties become
			// exact ties and fall into the tie rule below.
			int left = (int)Math.Round(Math.Abs(orig.X - comp_ext.Left)), right = (int)Math.Round(Math.Abs(comp_ext.Left + comp_ext.Width - orig.X)), top = (int)Math.Round(Math.Abs(orig.Y - comp_ext.Top)), bottom = (int)Math.Round(Math.Abs(comp_ext.Top + comp_ext.Height - orig.Y));
			// With exact_edge set, a connector further than delta from every edge is inside the
			// component and counts as Center.
			if(exact_edge && left > delta && right > delta && top > delta && bottom > delta) return(FTConnector.Pos.Center);
			bool b1_ = left < right, b2_ = !b1_;
			bool b3_ = top < bottom, b4_ = !b3_;
			int min_ = Math.Min(left, right), min_2 = Math.Min(top, bottom);
			// On a tie between the horizontal and vertical distances, a horizontal primitive line
			// ending at the connector's X, or a wider horizontal spread, decides Left/Right.
			// Otherwise the choice is Top/Bottom.
			if(min_ == min_2) {
				bool det_line = false;
				if(b1_ || b2_)try {
						if(component.GraphProps.Layers[0].Primitives != null) {
							double x_ = GraphProps._f3997_.X;
							foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive s in component.GraphProps.Layers[0].Primitives)
								if(s.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line && FTCompare.IsEqual(s.y1, s.y2) && (FTCompare.IsEqual(s.x1, x_) || FTCompare.IsEqual(s.x2, x_))) det_line = true;
						} // if(component.GraphProps.Layers[0].Primitives != null)
					} catch {
					} // try
				if(det_line || (Math.Max(left, right) > Math.Max(top, bottom) && Math.Min(top, bottom) != 0)) {b3_ = b4_ = false;}
				else {b1_ = b2_ = false;}
			} else if(Math.Min(left, right) < Math.Min(top, bottom)) {b3_ = b4_ = false;}
			else {b1_ = b2_ = false;}
			// Left wins over Right on equal distances only because b1_ needs left < right. An
			// exact tie falls through to Right, and for vertical sides to Bottom.
			if(b1_) return(FTConnector.Pos.Left);
			if(b2_) return(FTConnector.Pos.Right);
			if(b3_) return(FTConnector.Pos.Top);
			return(FTConnector.Pos.Bottom);
		} // public FTConnector.Pos _f39c9_(bool exact_edge, bool consider_macro_parent, double delta)
		public FTConnector.Pos _f39c9_(bool exact_edge, bool consider_macro_parent) {return(_f39c9_(exact_edge, consider_macro_parent, 5));}
		public FTConnector.Pos _f39c9_() {return(_f39c9_(false, true));}
		public FTConnector.Pos _f39d0_(bool consider_macro_parent) {
			double comp_rot = component.GraphProps.rotation, scale_x = component.GraphProps.scale_x, scale_y = component.GraphProps.scale_y;
			// The side is taken in the component's unrotated, unscaled frame. The state is
			// restored right after the call.
			component.GraphProps.rotation = 0; component.GraphProps.scale_x = 1; component.GraphProps.scale_y = 1;
			FTConnector.Pos res = _f39c9_(false, consider_macro_parent);
			component.GraphProps.rotation = comp_rot; component.GraphProps.scale_x = scale_x; component.GraphProps.scale_y = scale_y;
			return(res);
		} // public FTConnector.Pos _f39d0_()
		/**
		 * Clears the connection of this connector and of the connected connector.
		 * @return true if a connection was removed */
		public bool _f39d1_() {
			// The partner is cleared first, through connection, before this side is nulled.
			// Reversing the order would lose the reference to the partner.
			if(connection != null) {
				connection.line = null;
				connection.connection = null;
				connection = null;
				line = null;
				return(true);
			} // if(connection != null)
			return(false);
		} // public bool _f39d1_()
		/**
		 * Determines which sides of this connectors component are still free of connected lines.
		 */
		public void _f39d2_(out bool _f25fa_, out bool _f25fb_, out bool _f25fc_, out bool _f25fd_) {
			_f25fa_ = true; _f25fb_ = true; _f25fc_ = true; _f25fd_ = true;
			FTComponent self = component;
			// Each attached line blocks the side it leaves from. The line's direction is judged
			// from its first segment, or from the last segment of the partner's line when the line
			// belongs to the partner.
			foreach(FTConnector term in self.GetAllConnectors()) {
				if(term.line != null && term.line.GraphProps.point != null && term.line.GraphProps.point.Count > 1) {
					if(Math.Abs(term.line.Point(0).X - term.line.Point(1).X) < Math.Abs(term.line.Point(0).Y - term.line.Point(1).Y)) {
						if(term.line.Point(0).Y > term.line.Point(1).Y) _f25fa_ = false;
						else _f25fb_ = false;
					} else {
						if(term.line.Point(0).X > term.line.Point(1).X) _f25fc_ = false;
						else _f25fd_ = false;
					} // if(vertical) else
				} else {
					FTConnector con = term.connection;
					if(con != null && con.line != null && con.line.GraphProps.point != null && con.line.GraphProps.point.Count > 1) {
						if(Math.Abs(con.line.Point(con.line.GraphProps.point.Count - 1).X - con.line.Point(con.line.GraphProps.point.Count - 2).X) < Math.Abs(con.line.Point(con.line.GraphProps.point.Count - 1).Y - con.line.Point(con.line.GraphProps.point.Count - 2).Y)) {
							if(con.line.Point(con.line.GraphProps.point.Count - 2).Y < con.line.Point(con.line.GraphProps.point.Count - 1).Y) _f25fa_ = false;
							else _f25fb_ = false;
						} else {
							if(con.line.Point(con.line.GraphProps.point.Count - 2).X < con.line.Point(con.line.GraphProps.point.Count - 1).X) _f25fc_ = false;
							else _f25fd_ = false;
						} // if(vertical) else
					} // if(con != null && con.line != null)
				} // if(term.line != null && term.line.GraphProps.point != null && term.line.GraphProps.point.Count > 1)
			} // foreach(FTConnector term in self.GetAllConnectors())
		} // public void _f39d2_(out bool _f25fa_, out bool _f25fb_, out bool _f25fc_, out bool _f25fd_)
		/** Connects this connector with 'drop_con' by a new, orthogonally routed line. */
		public bool Connect(SetStatusTextDelegate _f1c25_, FTCircuit circ, FTConnector drop_con, bool drop_preview, FTLine line1, int sindex1, FTLine _f3780_, int sindex2, System.Drawing.Color color, double thickness, LineStyle style, LineEndCap _f345a_, LineEndCap _f345b_, int _fef8_, double extra_dist_grid, FTLine _fdec_ = null) {
			try {
				bool avoid_obstacles = false;
				// The detour distance is capped at 24, so loops around the component never stand
				// off more than 24 units.
				if(extra_dist_grid > 24) extra_dist_grid = 24;
				if(connection == null) {
					// Only a free target (IsFree) is accepted. Its component must either be of
					// type _e159_ or not already sit on another component's connector, so an
					// occupied point is not connected twice.
					if(drop_con != null && this != drop_con && drop_con.IsFree && (drop_con.component.ObjType == FTObject.ObjectType._e159_ || !drop_con._f38c9_(circ.Components))) {
						FTComponent comp1 = component, comp2 = drop_con.component;
						comp1.GraphProps.RemoveConnectorGraphics(this, false);
						comp2.GraphProps.RemoveConnectorGraphics(drop_con, false);
						FTComponent split_comp = null;
						FTConnector split_con = null, split_partner = null, original_drop = null;
						// When dropping onto a fitting while a line (_f3780_) is given, that line
						// is temporarily split at the fitting's centre. Routing then targets the
						// split component's connector, and the split is undone after routing.
						if(comp2.ObjType == FTObject.ObjectType.Fitting && _f3780_ != null && drop_con.component == comp2) {
							original_drop = drop_con;
							PointD drop_center = drop_con.Center;
							split_con = _f3780_.connector;
							split_partner = split_con.connection;
							// The split works on a clone of the line. The original _f3780_ stays
							// unchanged, so it can be reattached during the restore below.
							split_con.line = _f3780_.Clone(true, true, false);
							split_con.line.connector = split_con;
							split_comp = split_con.line._f34a8_(circ, sindex2, drop_center.X, drop_center.Y, color, thickness, style, FTComponent.ComponentGraphics.TriConStyle.None, false);
							if(split_comp != null) {
								comp2 = split_comp;
								drop_con = split_comp._f3969_();
								// The route now starts at the first point of the split piece.
								sindex2 = 0;
							} // if(split_comp != null)
						} // if(comp2.ObjType == Fitting && _f3780_ != null ...)
						// pos1 and pos2 are the sides of each component where the connectors sit.
						// Center means no single side could be determined.
						FTConnector.Pos pos1 = _f39c9_(), pos2 = drop_con._f39c9_();
						bool top_free = true, bottom_free = true, left_free = true, right_free = true;
						bool drop_top_free = true, drop_bottom_free = true, drop_left_free = true, drop_right_free = true;
						// For a central connector, the free sides come from the lines already
						// attached to the component. For an edge connector, only the side it sits
						// on is free.
						if(pos1 == Pos.Center) {
							_f39d2_(out top_free, out bottom_free, out left_free, out right_free);
						} else {
							if(pos1 == Pos.Left) right_free = bottom_free = top_free = false;
							if(pos1 == Pos.Right) left_free = bottom_free = top_free = false;
							if(pos1 == Pos.Top) right_free = bottom_free = left_free = false;
							if(pos1 == Pos.Bottom) right_free = left_free = top_free = false;
						} // if(pos1 == Pos.Center) else
						if(pos2 == Pos.Center) {
							drop_con._f39d2_(out drop_top_free, out drop_bottom_free, out drop_left_free, out drop_right_free);
						} else {
							if(pos2 == Pos.Left) drop_right_free = drop_bottom_free = drop_top_free = false;
							if(pos2 == Pos.Right) drop_left_free = drop_bottom_free = drop_top_free = false;
							if(pos2 == Pos.Top) drop_right_free = drop_bottom_free = drop_left_free = false;
							if(pos2 == Pos.Bottom) drop_right_free = drop_left_free = drop_top_free = false;
						} // if(pos2 == Pos.Center) else
						// If the route starts on an existing line segment, the directions along
						// that segment are blocked, so the new line leaves it at a right angle.
						if(line1 != null && sindex1 > 0) {
							if(Math.Abs(line1.Point(sindex1).X - line1.Point(sindex1 - 1).X) < Math.Abs(line1.Point(sindex1).Y - line1.Point(sindex1 - 1).Y)) top_free = bottom_free = false;
							else left_free = right_free = false;
						} // if(line1 != null && sindex1 > 0)
						if(_f3780_ != null && sindex2 > 0) {
							if(Math.Abs(_f3780_.Point(sindex2).X - _f3780_.Point(sindex2 - 1).X) < Math.Abs(_f3780_.Point(sindex2).Y - _f3780_.Point(sindex2 - 1).Y)) drop_top_free = drop_bottom_free = false;
							else drop_left_free = drop_right_free = false;
						} // if(_f3780_ != null && sindex2 > 0)
						PointD orig = Origin, drop_orig = drop_con.Origin;
						// Two central connectors on the same row or column are joined straight
						// across, facing each other. Within 1 unit counts as aligned.
						if(pos1 == Pos.Center && pos2 == Pos.Center && (Math.Abs(orig.Y - drop_orig.Y) < 1 || Math.Abs(orig.X - drop_orig.X) < 1)) {
							if(Math.Abs(orig.Y - drop_orig.Y) <= Math.Abs(orig.X - drop_orig.X)) {
								if(orig.X <= drop_orig.X) {pos1 = Pos.Right; pos2 = Pos.Left;}
								else {pos1 = Pos.Left; pos2 = Pos.Right;}
							} else {
								if(orig.Y <= drop_orig.Y) {pos1 = Pos.Bottom; pos2 = Pos.Top;}
								else {pos1 = Pos.Top; pos2 = Pos.Bottom;}
							} // if(horizontal) else
						} else {
							// A central connector turns toward the target when the target's side
							// faces it and that side is still free.
							if(pos1 == Pos.Center) {
								if(pos2 == Pos.Bottom && orig.Y > drop_orig.Y && top_free) pos1 = Pos.Top;
								if(pos2 == Pos.Top && orig.Y < drop_orig.Y && bottom_free) pos1 = Pos.Bottom;
								if(pos2 == Pos.Left && orig.X < drop_orig.X && right_free) pos1 = Pos.Right;
								if(pos2 == Pos.Right && orig.X > drop_orig.X && left_free) pos1 = Pos.Left;
							} // if(pos1 == Pos.Center)
							if(pos2 == Pos.Center) {
								if(pos1 == Pos.Bottom && orig.Y < drop_orig.Y && drop_top_free) pos2 = Pos.Top;
								if(pos1 == Pos.Top && orig.Y > drop_orig.Y && drop_bottom_free) pos2 = Pos.Bottom;
								if(pos1 == Pos.Left && orig.X > drop_orig.X && drop_right_free) pos2 = Pos.Right;
								if(pos1 == Pos.Right && orig.X < drop_orig.X && drop_left_free) pos2 = Pos.Left;
							} // if(pos2 == Pos.Center)
							PointD o1 = comp1.GraphProps.origin, o2 = comp2.GraphProps.origin;
							// For ordinary components, side pairs are chosen from how the two
							// components' boxes lie relative to each other. Later rules override
							// earlier ones, so the diagonal cases at the end win when several
							// apply.
							if(comp2.ObjType != FTObject.ObjectType.Fitting && comp2.ObjType != FTObject.ObjectType._e159_) {
								if(o1.X + comp1.GraphProps.extent.Width < o2.X && right_free && drop_left_free) {pos1 = Pos.Right; pos2 = Pos.Left;}
								if(o1.X > o2.X + comp2.GraphProps.extent.Width && left_free && drop_right_free) {pos1 = Pos.Left; pos2 = Pos.Right;}
								if(o1.Y + comp1.GraphProps.extent.Height < o2.Y && bottom_free && drop_top_free) {pos1 = Pos.Bottom; pos2 = Pos.Top;}
								if(o1.Y > o2.Y + comp2.GraphProps.extent.Height && top_free && drop_bottom_free) {pos1 = Pos.Top; pos2 = Pos.Bottom;}
								if(o1.X < o2.X && o1.Y < o2.Y && right_free && drop_top_free) {pos1 = Pos.Right; pos2 = Pos.Top;}
								if(o1.X < o2.X && o1.Y < o2.Y && bottom_free && drop_left_free) {pos1 = Pos.Bottom; pos2 = Pos.Left;}
								if(o1.X < o2.X && o1.Y > o2.Y && right_free && drop_bottom_free) {pos1 = Pos.Right; pos2 = Pos.Bottom;}
								if(o1.X < o2.X && o1.Y > o2.Y && top_free && drop_left_free) {pos1 = Pos.Top; pos2 = Pos.Left;}
								if(o1.X > o2.X && o1.Y < o2.Y && left_free && drop_top_free) {pos1 = Pos.Left; pos2 = Pos.Top;}
								if(o1.X > o2.X && o1.Y < o2.Y && bottom_free && drop_right_free) {pos1 = Pos.Bottom; pos2 = Pos.Right;}
								if(o1.X > o2.X && o1.Y > o2.Y && left_free && drop_bottom_free) {pos1 = Pos.Left; pos2 = Pos.Bottom;}
								if(o1.X > o2.X && o1.Y > o2.Y && top_free && drop_right_free) {pos1 = Pos.Top; pos2 = Pos.Right;}
							} // if(comp2 is no fitting)
							// These are fallbacks for a side that is still undetermined. Bottom
							// wins over Top, and Top over Right, Right over Left, because each
							// later free side overwrites the earlier choice.
							if(pos1 == Pos.Center) {
								if(left_free && o2.X < o1.X) pos1 = Pos.Left;
								if(right_free && o2.X >= o1.X) pos1 = Pos.Right;
								if(top_free && o2.Y < o1.Y) pos1 = Pos.Top;
								if(bottom_free && o2.Y >= o1.Y) pos1 = Pos.Bottom;
							} // if(pos1 == Pos.Center)
							if(pos2 == Pos.Center) {
								if(drop_left_free && o1.X < o2.X) pos2 = Pos.Left;
								if(drop_right_free && o1.X >= o2.X) pos2 = Pos.Right;
								if(drop_top_free && o1.Y < o2.Y) pos2 = Pos.Top;
								if(drop_bottom_free && o1.Y >= o2.Y) pos2 = Pos.Bottom;
							} // if(pos2 == Pos.Center)
						} // if(aligned) else
						FTLine new_line = null;
						List<RectangleD> obstacles = null;
						while(true) {
							if(_fdec_ != null && SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7)) {
								new_line = _fdec_.Clone(true, true, false);
							} else {
								bool in_line_list = false, in_parts_list = false;
								if(SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7)) {
									in_parts_list = FTLib.Options.ProgramOptions.DisplayLinesInPartsListsV7.Value;
									if(domain == FTObject.Domain.Pneumatic && FTLib.Options.ProgramOptions.DisplayLinesInTubeListsV7.Value) in_line_list = true;
									else if(domain == FTObject.Domain.Electric && FTLib.Options.ProgramOptions.DisplayLinesInWiringListsV7.Value) in_line_list = true;
								} // if(FluidDrawV7)
								new_line = new FTLine(in_parts_list, in_line_list);
								new_line.GraphProps.color = color;
								new_line.GraphProps.thickness = thickness;
								new_line.GraphProps.style = style;
								new_line.GraphProps.layer = _fef8_;
								if(SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6)) {
									new_line.GraphProps._f345a_ = _f345a_;
									new_line.GraphProps._f345b_ = _f345b_;
								} // if(FluidDrawV6)
							} // if(_fdec_ != null && FluidDrawV7) else
							line = new_line;
							new_line.connector = this;
							// All route points are relative to this connector's origin. dx and dy
							// are the offsets to the target.
							double ox = Origin.X, oy = Origin.Y, px = drop_con.Origin.X, py = drop_con.Origin.Y;
							double dx = px - ox, dy = py - oy;
							List<PointD> pts;
							// When dropping onto an existing fitting without a preview, the line
							// is a simple L: one bend, turning on the axis given by pos1.
							if(split_comp == null && drop_con.component.ObjType == FTObject.ObjectType.Fitting && !drop_preview) {
								pts = new List<PointD>(4);
								pts.Add(new PointD(0, 0));
								if(pos1 == Pos.Top || pos1 == Pos.Bottom) pts.Add(new PointD(0, dy));
								else pts.Add(new PointD(dx, 0));
								pts.Add(new PointD(dx, dy));
							} else if((pos1 == Pos.Bottom && pos2 == Pos.Top && oy < py) || (pos1 == Pos.Top && pos2 == Pos.Bottom && oy > py) || (pos1 == Pos.Right && pos2 == Pos.Left && ox > px) || (pos1 == Pos.Left && pos2 == Pos.Right && ox < px)) {
								pts = new List<PointD>(6);
								pts.Add(new PointD(0, 0));
								double off = 0;
								if(pos1 == Pos.Left) off = -extra_dist_grid;
								if(pos1 == Pos.Right) off = extra_dist_grid;
								if(off != 0) pts.Add(new PointD(off, 0));
								if(off == 0 && avoid_obstacles) {
									double off_y = pos1 == Pos.Bottom ? extra_dist_grid : -extra_dist_grid;
									pts.Add(new PointD(0, off_y));
									pts.Add(new PointD(dx / 2, off_y));
									pts.Add(new PointD(dx / 2, dy - off_y));
									pts.Add(new PointD(dx, dy - off_y));
								} else {
									// The middle crossing sits at half of dy. Example: dy=80 puts
									// the horizontal leg at y=40.
									pts.Add(new PointD(off, dy / 2));
									off = dx;
									if(pos2 == Pos.Left) off = dx - extra_dist_grid;
									if(pos2 == Pos.Right) off = dx + extra_dist_grid;
									pts.Add(new PointD(off, dy / 2));
									if(off != dx) pts.Add(new PointD(off, dy));
								} // if(off == 0 && avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if((pos1 == Pos.Right && pos2 == Pos.Left && ox < px) || (pos1 == Pos.Left && pos2 == Pos.Right && ox > px) || (pos1 == Pos.Bottom && pos2 == Pos.Top && oy > py) || (pos1 == Pos.Top && pos2 == Pos.Bottom && oy < py)) {
								pts = new List<PointD>(6);
								pts.Add(new PointD(0, 0));
								double off = 0;
								if(pos1 == Pos.Top) off = -extra_dist_grid;
								if(pos1 == Pos.Bottom) off = extra_dist_grid;
								if(off != 0) pts.Add(new PointD(0, off));
								if(off == 0 && avoid_obstacles) {
									double off_x = pos1 == Pos.Right ? extra_dist_grid : -extra_dist_grid;
									pts.Add(new PointD(off_x, 0));
									pts.Add(new PointD(off_x, dy / 2));
									pts.Add(new PointD(dx - off_x, dy / 2));
									pts.Add(new PointD(dx - off_x, dy));
								} else {
									pts.Add(new PointD(dx / 2, off));
									off = dy;
									if(pos2 == Pos.Top) off = dy - extra_dist_grid;
									if(pos2 == Pos.Bottom) off = dy + extra_dist_grid;
									pts.Add(new PointD(dx / 2, off));
									if(off != dy) pts.Add(new PointD(dx, off));
								} // if(off == 0 && avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if((pos1 == Pos.Top && pos2 == Pos.Left && oy > py && ox < px) || (pos1 == Pos.Top && pos2 == Pos.Right && oy > py && ox > px) || (pos1 == Pos.Bottom && pos2 == Pos.Left && oy < py && ox < px) || (pos1 == Pos.Bottom && pos2 == Pos.Right && oy < py && ox > px)) {
								pts = new List<PointD>(5);
								pts.Add(new PointD(0, 0));
								if(avoid_obstacles) {
									pts.Add(new PointD(0, dy / 2));
									pts.Add(new PointD(dx / 2, dy / 2));
									pts.Add(new PointD(dx / 2, dy));
								} else {
									pts.Add(new PointD(0, dy));
								} // if(avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if((pos1 == Pos.Left && pos2 == Pos.Top && oy < py && ox > px) || (pos1 == Pos.Right && pos2 == Pos.Top && oy < py && ox < px) || (pos1 == Pos.Left && pos2 == Pos.Bottom && oy > py && ox > px) || (pos1 == Pos.Right && pos2 == Pos.Bottom && oy > py && ox < px)) {
								pts = new List<PointD>(4);
								pts.Add(new PointD(0, 0));
								if(avoid_obstacles) {
									pts.Add(new PointD(dx / 2, 0));
									pts.Add(new PointD(dx / 2, dy / 2));
									pts.Add(new PointD(dx, dy / 2));
								} else {
									pts.Add(new PointD(dx, 0));
								} // if(avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if(pos1 == Pos.Left && pos2 == Pos.Left) {
								pts = new List<PointD>(4);
								double off = -extra_dist_grid;
								pts.Add(new PointD(0, 0));
								if(avoid_obstacles) {
									// Math.Min keeps the loop at least extra_dist_grid left of
									// both connectors. Example: dx=-30, off=-24 gives min(-39,
									// -24) = -39.
									pts.Add(new PointD(Math.Min(dx / 2 + off, off), 0));
									pts.Add(new PointD(Math.Min(dx / 2 + off, off), dy / 2));
									if(ox > px) {
										pts.Add(new PointD(Math.Min(dx + off, off), dy / 2));
										pts.Add(new PointD(Math.Min(dx + off, off), dy));
									} else {
										pts.Add(new PointD(dx / 2 + off, dy / 2));
										pts.Add(new PointD(dx / 2 + off, dy));
									} // if(ox > px) else
								} else {
									// The plain Left/Left route is a U-bend whose vertical leg
									// lies left of the leftmost of the two connectors.
									pts.Add(new PointD(Math.Min(dx + off, off), 0));
									pts.Add(new PointD(Math.Min(dx + off, off), dy));
								} // if(avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if(pos1 == Pos.Right && pos2 == Pos.Right) {
								pts = new List<PointD>(6);
								double off = extra_dist_grid;
								pts.Add(new PointD(0, 0));
								if(avoid_obstacles) {
									pts.Add(new PointD(Math.Max(dx / 2 + off, off), 0));
									pts.Add(new PointD(Math.Max(dx / 2 + off, off), dy / 2));
									if(ox < px) {
										pts.Add(new PointD(Math.Max(dx + off, off), dy / 2));
										pts.Add(new PointD(Math.Max(dx + off, off), dy));
									} else {
										pts.Add(new PointD(dx / 2 + off, dy / 2));
										pts.Add(new PointD(dx / 2 + off, dy));
									} // if(ox < px) else
								} else {
									pts.Add(new PointD(Math.Max(dx + off, off), 0));
									pts.Add(new PointD(Math.Max(dx + off, off), dy));
								} // if(avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if(pos1 == Pos.Top && pos2 == Pos.Top) {
								pts = new List<PointD>(4);
								double off = -extra_dist_grid;
								pts.Add(new PointD(0, 0));
								if(avoid_obstacles) {
									pts.Add(new PointD(0, Math.Min(dy / 2 + off, off)));
									pts.Add(new PointD(dx / 2, Math.Min(dy / 2 + off, off)));
									if(oy > py) {
										pts.Add(new PointD(dx / 2, Math.Min(dy + off, off)));
										pts.Add(new PointD(dx, Math.Min(dy + off, off)));
									} else {
										pts.Add(new PointD(dx / 2, dy / 2 + off));
										pts.Add(new PointD(dx, dy / 2 + off));
									} // if(oy > py) else
								} else {
									pts.Add(new PointD(0, Math.Min(dy + off, off)));
									pts.Add(new PointD(dx, Math.Min(dy + off, off)));
								} // if(avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if(pos1 == Pos.Bottom && pos2 == Pos.Bottom) {
								pts = new List<PointD>(4);
								double off = extra_dist_grid;
								pts.Add(new PointD(0, 0));
								if(avoid_obstacles) {
									pts.Add(new PointD(0, Math.Max(dy / 2 + off, off)));
									pts.Add(new PointD(dx / 2, Math.Max(dy / 2 + off, off)));
									if(oy < py) {
										pts.Add(new PointD(dx / 2, Math.Max(dy + off, off)));
										pts.Add(new PointD(dx, Math.Max(dy + off, off)));
									} else {
										pts.Add(new PointD(dx / 2, dy / 2 + off));
										pts.Add(new PointD(dx, dy / 2 + off));
									} // if(oy < py) else
								} else {
									pts.Add(new PointD(0, Math.Max(dy + off, off)));
									pts.Add(new PointD(dx, Math.Max(dy + off, off)));
								} // if(avoid_obstacles) else
								pts.Add(new PointD(dx, dy));
							} else if((pos1 == Pos.Left && (pos2 == Pos.Top || pos2 == Pos.Bottom) && ox < px) || (pos1 == Pos.Right && (pos2 == Pos.Top || pos2 == Pos.Bottom) && ox > px) || ((pos1 == Pos.Right || pos1 == Pos.Left) && pos2 == Pos.Top && oy > py) || ((pos1 == Pos.Right || pos1 == Pos.Left) && pos2 == Pos.Bottom && oy < py)) {
								double off_x = pos1 == Pos.Left ? -extra_dist_grid : extra_dist_grid;
								double off_y = pos2 == Pos.Top ? -extra_dist_grid : extra_dist_grid;
								pts = new List<PointD>(4);
								pts.Add(new PointD(0, 0));
								pts.Add(new PointD(off_x, 0));
								pts.Add(new PointD(off_x, dy + off_y));
								pts.Add(new PointD(dx, dy + off_y));
								pts.Add(new PointD(dx, dy));
							} else if(((pos1 == Pos.Top || pos1 == Pos.Bottom) && pos2 == Pos.Left && ox > px) || ((pos1 == Pos.Top || pos1 == Pos.Bottom) && pos2 == Pos.Right && ox < px) || ((pos2 == Pos.Right || pos2 == Pos.Left) && pos1 == Pos.Top && oy < py) || ((pos2 == Pos.Right || pos2 == Pos.Left) && pos1 == Pos.Bottom && oy > py)) {
								double off_y = pos1 == Pos.Top ? -extra_dist_grid : extra_dist_grid;
								double off_x = pos2 == Pos.Left ? -extra_dist_grid : extra_dist_grid;
								pts = new List<PointD>(4);
								pts.Add(new PointD(0, 0));
								pts.Add(new PointD(0, off_y));
								pts.Add(new PointD(dx + off_x, off_y));
								pts.Add(new PointD(dx + off_x, dy));
								pts.Add(new PointD(dx, dy));
							} else if(!FTCompare.IsEqual(ox, px)) {
								pts = new List<PointD>(4);
								pts.Add(new PointD(0, 0));
								if(pos1 == Pos.Top && py > oy) {
									pts.Add(new PointD(0, -extra_dist_grid));
									pts.Add(new PointD(dx, -extra_dist_grid));
								} else {
									pts.Add(new PointD(0, dy / 2));
									pts.Add(new PointD(dx, dy / 2));
								} // if(pos1 == Pos.Top && py > oy) else
								pts.Add(new PointD(dx, dy));
							} else {
								pts = new List<PointD>(4);
								pts.Add(new PointD(0, 0));
								if(pos1 == Pos.Left && px > ox) {
									pts.Add(new PointD(-extra_dist_grid, 0));
									pts.Add(new PointD(-extra_dist_grid, dy));
								} else {
									pts.Add(new PointD(dx / 2, 0));
									pts.Add(new PointD(dx / 2, dy));
								} // if(pos1 == Pos.Left && px > ox) else
								pts.Add(new PointD(dx, dy));
							} // shape selection
							new_line.GraphProps.point = pts;
							// The connection is linked in both directions before the obstacle cost
							// is measured. The obstacle list is collected relative to this
							// connector.
							connection = drop_con;
							drop_con.connection = this;
							// For two _e159_ components, the new line gets _f34a1_ applied.
							if(comp1.ObjType == FTObject.ObjectType._e159_ && comp2.ObjType == FTObject.ObjectType._e159_) new_line._f34a1_();
							long sheet_id = component == null || component._f3891_ == null ? 0 : component._f3891_.ID;
							obstacles = circ._f3236_(this, true, true, sheet_id);
							// Routing runs at most twice. The first pass uses the simple
							// orthogonal shapes. If the cost from _f39f1_ (path length plus 1000
							// per unit of overlap with an obstacle) is above 40000, the loop
							// repeats with avoid_obstacles set. The second pass always breaks,
							// because avoid_obstacles is then true.
							if(avoid_obstacles || _f39f1_(new_line.GraphProps.point, Center, obstacles) <= 40000) break;
							// Setting this flag switches every shape branch above to its detour
							// variant on the next pass. It also makes the obstacle optimiser run
							// after the loop.
							avoid_obstacles = true;
						} // while(true)
						// The optimiser only runs when the plain route crossed too many obstacles,
						// so routes that are already clear keep their simple shape.
						if(avoid_obstacles) _f3a01_(_f1c25_, obstacles);
						// This restores the line that was split. The temporary split component is
						// deleted, the original line and its partner are relinked, and this
						// connector is connected to the fitting connector originally dropped on.
						if(split_comp != null) {
							circ.Delete(split_comp);
							split_con.line = _f3780_;
							split_con.connection = split_partner;
							split_partner.connection = split_con;
							connection = original_drop;
							original_drop.connection = this;
							line = new_line;
						} // if(split_comp != null)
					} // if(drop_con != null && ...)
				} // if(connection == null)
				// This returns true even when no connection was made (already connected or target
				// not free). Only an exception yields false.
				return(true);
			} catch {
			} // try
			return(false);
		} // public bool Connect(...)
		/** Connects this connector with 'drop_con' by a new line using the given points. */
		public FTLine Connect(FTConnector drop_con, PointD[] points, bool check_for_fixed_terminator, bool connect_only_if_no_fixed_terminator) {
			// This overload uses the caller's points as they are, with no routing. The same
			// free-target rule applies, but the target may already sit on another component's
			// connector.
			if(connection == null && drop_con != null && this != drop_con && drop_con.IsFree) {
				FTComponent comp1 = component, comp2 = drop_con.component;
				if(comp1 != null && comp2 != null) {
					if(check_for_fixed_terminator) {
						if(connect_only_if_no_fixed_terminator) {
							// With the "only if no fixed terminator" option, a connector that
							// already has a fixed terminator aborts the call before any state is
							// changed.
							if(comp1.GraphProps.RemoveConnectorGraphics(this, true)) return(null);
							if(comp2.GraphProps.RemoveConnectorGraphics(drop_con, true)) return(null);
						} // if(connect_only_if_no_fixed_terminator)
						comp1.GraphProps.RemoveConnectorGraphics(this, false);
						comp2.GraphProps.RemoveConnectorGraphics(drop_con, false);
					} // if(check_for_fixed_terminator)
					line = new FTLine(false, false);
					line.connector = this;
					// The points are copied into a new list, so later edits to the caller's array
					// do not affect the line.
					if(points != null) line.GraphProps.point = new List<PointD>(points);
					connection = drop_con;
					drop_con.connection = this;
					return(line);
				} // if(comp1 != null && comp2 != null)
			} // if(connection == null && ...)
			return(null);
		} // public FTLine Connect(FTConnector drop_con, PointD[] points, bool check_for_fixed_terminator, bool connect_only_if_no_fixed_terminator)
		/** Shifts the points of the connected line by the given offsets, keeping the line orthogonal. */
		public void _f39e3_(FTConnector c_gate, double _fdcd_, double _fdce_) {
			try {
				if(line.GraphProps._f3459_ != null) {
					List<PointD> points = line.GraphProps.point;
					int count = points.Count;
					int n = line.GraphProps._f3459_.Length;
					if(count >= 2 && n >= 2) {
						PointD[] pts = (PointD[])line.GraphProps._f3459_.Clone();
						// The direction of the first and last segments decides which axis can move
						// directly and which needs a perpendicular segment to absorb the shift.
						bool start_vertical = Math.Abs(pts[0].Y - pts[1].Y) > Math.Abs(pts[0].X - pts[1].X);
						bool end_vertical = Math.Abs(pts[n - 1].Y - pts[n - 2].Y) > Math.Abs(pts[n - 1].X - pts[n - 2].X);
						if(c_gate == this) {
							if(start_vertical) {
								// When the start is vertical, a Y shift moves every point after
								// the first by the same amount, so the vertical leg keeps its
								// direction.
								if(_fdce_ != 0) for(int i = 1; i < n; i++) pts[i].Y -= _fdce_;
								if(_fdcd_ != 0) {
									bool found = false;
									for(int i = 1; i < n; i++) {
										// After the first horizontal segment is found, every later
										// point moves in X, so the sideways shift is absorbed at
										// that bend.
										if(FTCompare.IsEqual(pts[i - 1].Y, pts[i].Y)) found = true;
										if(found) pts[i].X -= _fdcd_;
									} // for(int i = 1; i < n; i++)
									// If the line has no horizontal segment, two points are
									// inserted at the middle of the first segment to form a new
									// horizontal jog. Example: pts (0,0),(0,40) with shift 10
									// gives (0,0),(0,20),(-10,20),(-10,40).
									if(!found) {
										double mid = (pts[0].Y + pts[1].Y) / 2;
										PointD[] res = new PointD[n + 2];
										res[0] = pts[0];
										res[1] = new PointD(pts[0].X, mid);
										res[2] = new PointD(pts[1].X - _fdcd_, mid);
										for(int i = 1; i < n; i++) {res[i + 2].X = pts[i].X - _fdcd_; res[i + 2].Y = pts[i].Y;}
										points.Clear();
										points.AddRange(res);
										return;
									} // if(!found)
								} // if(_fdcd_ != 0)
							} else {
								if(_fdcd_ != 0) for(int i = 1; i < n; i++) pts[i].X -= _fdcd_;
								if(_fdce_ != 0) {
									bool found = false;
									for(int i = 1; i < n; i++) {
										if(FTCompare.IsEqual(pts[i - 1].X, pts[i].X)) found = true;
										if(found) pts[i].Y -= _fdce_;
									} // for(int i = 1; i < n; i++)
									if(!found) {
										double mid = (pts[0].X + pts[1].X) / 2;
										PointD[] res = new PointD[n + 2];
										res[0] = pts[0];
										res[1] = new PointD(mid, pts[0].Y);
										res[2] = new PointD(mid, pts[1].Y - _fdce_);
										for(int i = 1; i < n; i++) {res[i + 2].X = pts[i].X; res[i + 2].Y = pts[i].Y - _fdce_;}
										points.Clear();
										points.AddRange(res);
										return;
									} // if(!found)
								} // if(_fdce_ != 0)
							} // if(start_vertical) else
							points.Clear();
							points.AddRange(pts);
						} else {
							if(end_vertical) {
								// For the other end, only the last point moves along the end
								// segment's axis. The perpendicular shift is absorbed from the
								// last matching bend toward the end.
								if(_fdce_ != 0) pts[n - 1].Y += _fdce_;
								if(_fdcd_ != 0) {
									bool found = false;
									int found_index = -1;
									for(int i = n - 1; i > 0; i--) {
										if(FTCompare.IsEqual(pts[i - 1].Y, pts[i].Y)) {found = true; found_index = i; break;}
									} // for(int i = n - 1; i > 0; i--)
									// Only the points from the last horizontal segment to the end
									// move, so the part near the start stays where it is.
									if(found) for(int i = n - 1; i >= found_index; i--) pts[i].X += _fdcd_;
									if(!found) {
										double mid = (pts[0].Y + pts[1].Y) / 2;
										PointD[] res = new PointD[n + 2];
										res[0] = pts[0];
										res[1] = new PointD(pts[0].X, mid);
										res[2] = new PointD(pts[1].X + _fdcd_, mid);
										for(int i = 1; i < n; i++) {res[i + 2].X = pts[i].X + _fdcd_; res[i + 2].Y = pts[i].Y;}
										points.Clear();
										points.AddRange(res);
										return;
									} // if(!found)
								} // if(_fdcd_ != 0)
							} else {
								if(_fdcd_ != 0) pts[n - 1].X += _fdcd_;
								if(_fdce_ != 0) {
									bool found = false;
									int found_index = -1;
									for(int i = n - 1; i > 0; i--) {
										if(FTCompare.IsEqual(pts[i - 1].X, pts[i].X)) {found = true; found_index = i; break;}
									} // for(int i = n - 1; i > 0; i--)
									if(found) for(int i = n - 1; i >= found_index; i--) pts[i].Y += _fdce_;
									if(!found) {
										double mid = (pts[0].X + pts[1].X) / 2;
										PointD[] res = new PointD[n + 2];
										res[0] = pts[0];
										res[1] = new PointD(mid, pts[0].Y);
										res[2] = new PointD(mid, pts[1].Y + _fdce_);
										for(int i = 1; i < n; i++) {res[i + 2].X = pts[i].X; res[i + 2].Y = pts[i].Y + _fdce_;}
										points.Clear();
										points.AddRange(res);
										return;
									} // if(!found)
								} // if(_fdce_ != 0)
							} // if(end_vertical) else
							points.Clear();
							points.AddRange(pts);
						} // if(c_gate == this) else
					} // if(count >= 2 && n >= 2)
				} // if(line.GraphProps._f3459_ != null)
			} catch {
			} // try
		} // public void _f39e3_(FTConnector c_gate, double _fdcd_, double _fdce_)
		/// <summary>
		/// Coordinates are narrowed to float for GDI+, so very large values lose precision.
		/// </summary>
		public static void DrawLines(System.Drawing.Graphics e, System.Drawing.Pen pen, PointD[] pointsd) {
			System.Drawing.PointF[] pts = new System.Drawing.PointF[pointsd.Length];
			for(int i = 0; i < pointsd.Length; i++) {
				pts[i].X = (float)pointsd[i].X;
				pts[i].Y = (float)pointsd[i].Y;
			} // for(int i = 0; i < pointsd.Length; i++)
			e.DrawLines(pen, pts);
		} // public static void DrawLines(System.Drawing.Graphics e, System.Drawing.Pen pen, PointD[] pointsd)
		public static void _f39ee_(System.Drawing.Graphics e, System.Drawing.Pen pen, RectangleD[] _fea5_) {
			// The rectangles are converted to RectangleF the same way and drawn in one call.
			System.Drawing.RectangleF[] rects = new System.Drawing.RectangleF[_fea5_.Length];
			for(int i = 0; i < rects.Length; i++) rects[i] = new System.Drawing.RectangleF((float)_fea5_[i].X, (float)_fea5_[i].Y, (float)_fea5_[i].Width, (float)_fea5_[i].Height);
			e.DrawRectangles(pen, rects);
		} // public static void _f39ee_(System.Drawing.Graphics e, System.Drawing.Pen pen, RectangleD[] _fea5_)

		private static int _f39ef_(double x, double y, int i) {
			// Operator precedence groups this as (x << i) ^ ((y << i) + i + 1). The index i makes
			// the same coordinates at different path positions hash differently. Example: x=3,
			// y=5, i=1 gives 6 ^ (10 + 2) = 10. Coordinates are truncated to int first.
			return(((int)x << i) ^ ((int)y << i) + i + 1);
		} // static int _f39ef_(double x, double y, int i)
		private static unsafe int _f39f0_(PointD* darray, int len) {
			int hash = 0;
			// XOR lets one point's contribution be removed later by XOR-ing the same term again,
			// which _f39f9_ and its siblings rely on.
			for(int i = 0; i < len; i++) hash ^= _f39ef_(darray[i].X, darray[i].Y, i);
			return(hash);
		} // static int _f39f0_(PointD* darray, int len)
		private static unsafe double _f39f1_(LineSegmentD line, RectangleD* rects, int rect_count) {
			// One segment's length is measured along its own axis. Each unit of overlap with an
			// obstacle adds 1000, so avoiding a 1-unit overlap is worth a 1000-unit detour.
			double res = FTCompare.IsEqual(line.p1.Y, line.p2.Y) ? Math.Abs(line.p1.X - line.p2.X) : Math.Abs(line.p1.Y - line.p2.Y);
			for(int i = 0; i < rect_count; i++) {
				RectangleD rect = rects[i];
				res += IntersectsWith(rect, line) * 1000;
			} // for(int i = 0; i < rect_count; i++)
			return(res);
		} // static double _f39f1_(LineSegmentD line, RectangleD* rects, int rect_count)
		/// <summary>
		/// This variant works on raw arrays with the same cost rule: path length plus 1000 per unit
		/// of overlap.
		/// </summary>
		private static unsafe double _f39f1_(PointD* p_array, int array_len, RectangleD* rects, int rect_count) {
			double res = 0;
			double lx = p_array[0].X, ly = p_array[0].Y;
			for(int i = 1; i < array_len; i++) {
				double rx = p_array[i].X, ry = p_array[i].Y;
				LineSegmentD line = new LineSegmentD(new PointD(lx, ly), new PointD(rx, ry));
				res += FTCompare.IsEqual(ly, ry) ? Math.Abs(lx - rx) : Math.Abs(ly - ry);
				for(int j = 0; j < rect_count; j++) {
					RectangleD rect = rects[j];
					res += IntersectsWith(rect, line) * 1000;
				} // for(int j = 0; j < rect_count; j++)
				lx = rx; ly = ry;
			} // for(int i = 1; i < array_len; i++)
			return(res);
		} // static double _f39f1_(PointD* p_array, int array_len, RectangleD* rects, int rect_count)
		private static double _f39f1_(List<PointD> p_array, PointD offset, List<RectangleD> rects) {
			double res = 0;
			// The points of the new line are relative to the connector, so the offset (Center)
			// moves them into absolute coordinates before they are compared with obstacles.
			double lx = offset.X + p_array[0].X, ly = offset.Y + p_array[0].Y;
			for(int i = 1; i < p_array.Count; i++) {
				double rx = offset.X + p_array[i].X, ry = offset.Y + p_array[i].Y;
				LineSegmentD line = new LineSegmentD(new PointD(lx, ly), new PointD(rx, ry));
				res += FTCompare.IsEqual(ly, ry) ? Math.Abs(lx - rx) : Math.Abs(ly - ry);
				for(int j = 0; j < rects.Count; j++) {
					RectangleD rect = rects[j];
					res += IntersectsWith(rect, line) * 1000;
				} // for(int j = 0; j < rects.Count; j++)
				lx = rx; ly = ry;
			} // for(int i = 1; i < p_array.Count; i++)
			return(res);
		} // static double _f39f1_(List<PointD> p_array, PointD offset, List<RectangleD> rects)
		private static bool Contains(RectangleD rect, double x, double y) {
			if(x < rect.X || x > rect.X + rect.Width) return(false);
			if(y < rect.Y || y > rect.Y + rect.Height) return(false);
			return(true);
		} // static bool Contains(RectangleD rect, double x, double y)
		private static double IntersectsWith(RectangleD rect, LineSegmentD l) {return(IntersectsWith(rect, l.p1.X, l.p1.Y, l.p2.X, l.p2.Y));}
		/// <summary>
		/// The return value is the length of a segment's overlap with the rectangle interior, not a
		/// yes/no answer. Touching an edge scores 0, because the comparisons are strict on the
		/// perpendicular axis.
		/// </summary>
		private static double IntersectsWith(RectangleD rect, double x1, double y1, double x2, double y2) {
			if(FTCompare.IsEqual(x1, x2)) {
				// A zero-length segment (a single point) strictly inside the rectangle scores 1,
				// so degenerate segments still count as a collision.
				if(FTCompare.IsEqual(y1, y2) && x1 - 0 > rect.X && x1 + 0 < rect.X + rect.Width && y1 + 0 > rect.Y && y1 + 0 < rect.Y + rect.Height) return(1);
				if(x1 - 0 > rect.X && x1 + 0 < rect.X + rect.Width) {
					double min = Math.Min(y1, y2);
					double max = Math.Max(y1, y2);
					if(max <= rect.Y || min >= rect.Y + rect.Height) return(0);
					// A segment that spans the rectangle's full height scores height minus 5.
					// Example: height 40 gives 35.
					if(min <= rect.Y && max >= rect.Y + rect.Height) return(rect.Height - 5);
					// The segment enters only through the top edge, so it scores the part below
					// rect.Y. Example: Y=100, segment 90..120 gives 20.
					if(min <= rect.Y && max >= rect.Y) return(max - rect.Y);
					if(min <= rect.Y + rect.Height && max >= rect.Y + rect.Height) return(rect.Y + rect.Height - min);
					// This is the case where the segment lies entirely within the rectangle's
					// range.
					return(max - min);
				} // if(x1 - 0 > rect.X && x1 + 0 < rect.X + rect.Width)
			} else {
				if(FTCompare.IsEqual(x1, x2) && x1 - 0 > rect.X && x1 + 0 < rect.X + rect.Width && y1 + 0 > rect.Y && y1 + 0 < rect.Y + rect.Height) return(1);
				// A horizontal segment is tested only when its Y lies strictly inside the
				// rectangle's vertical range.
				if(y1 - 0 > rect.Y && y1 + 0 < rect.Y + rect.Height) {
					double min = Math.Min(x1, x2);
					double max = Math.Max(x1, x2);
					if(max <= rect.X || min >= rect.X + rect.Width) return(0);
					if(min <= rect.X && max >= rect.X + rect.Width) return(rect.Width - 5);
					if(min <= rect.X && max >= rect.X) return(max - rect.X);
					if(min <= rect.X + rect.Width && max >= rect.X + rect.Width) return(rect.X + rect.Width - min);
					return(max - min);
				} // if(y1 - 0 > rect.Y && y1 + 0 < rect.Y + rect.Height)
			} // if(FTCompare.IsEqual(x1, x2)) else
			return(0);
		} // static double IntersectsWith(RectangleD rect, double x1, double y1, double x2, double y2)
		private static unsafe double _f39f4_(RectangleD* rects, int rect_count, double x, double y) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				// This binary search narrows l toward the first rectangle whose X is not greater
				// than x. The search assumes the array is sorted by descending X, as DescendingXComparer
				// produces. Rectangles before l are not scanned afterwards.
				if((rects[l].X > x) && (rects[c].X > x)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					// A point inside a rectangle is pushed 8 units past that rectangle's left
					// edge. The scan continues, so later rectangles that contain the new x push it
					// further.
					if(Contains(rect, x, y)) x = rect.X - 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(x);
		} // static double _f39f4_(RectangleD* rects, int rect_count, double x, double y)
		private static unsafe double _f39f5_(RectangleD* rects, int rect_count, double x, double y) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].X < x) && (rects[c].X < x)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					if(Contains(rect, x, y)) x = rect.X + rect.Width + 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(x);
		} // static double _f39f5_(RectangleD* rects, int rect_count, double x, double y)
		private static unsafe double _f39f6_(RectangleD* rects, int rect_count, double x, double y) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].Y > y) && (rects[c].Y > y)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					if(Contains(rect, x, y)) y = rect.Y - 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(y);
		} // static double _f39f6_(RectangleD* rects, int rect_count, double x, double y)
		private static unsafe double _f39f7_(RectangleD* rects, int rect_count, double x, double y) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].Y < y) && (rects[c].Y < y)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					if(Contains(rect, x, y)) y = rect.Y + rect.Height + 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(y);
		} // static double _f39f7_(RectangleD* rects, int rect_count, double x, double y)
		private static unsafe double _f39f4_(RectangleD* rects, int rect_count, double x, double y1, double y2) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].X > x) && (rects[c].X > x)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					// The segment version only pushes when the overlap is longer than 5. Grazing
					// contacts of up to 5 units are tolerated, which matches the 5-unit reduction
					// applied to full crossings in IntersectsWith.
					if(IntersectsWith(rect, x, y1, x, y2) > 5) x = rect.X - 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(x);
		} // static double _f39f4_(RectangleD* rects, int rect_count, double x, double y1, double y2)
		private static unsafe double _f39f5_(RectangleD* rects, int rect_count, double x, double y1, double y2) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].X < x) && (rects[c].X < x)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					if(IntersectsWith(rect, x, y1, x, y2) > 5) x = rect.X + rect.Width + 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(x);
		} // static double _f39f5_(RectangleD* rects, int rect_count, double x, double y1, double y2)
		private static unsafe double _f39f6_(RectangleD* rects, int rect_count, double x1, double x2, double y) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].Y > y) && (rects[c].Y > y)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					if(IntersectsWith(rect, x1, y, x2, y) > 5) y = rect.Y - 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(y);
		} // static double _f39f6_(RectangleD* rects, int rect_count, double x1, double x2, double y)
		private static unsafe double _f39f7_(RectangleD* rects, int rect_count, double x1, double x2, double y) {
			int l = 0, r = rect_count - 1;
			while((r - l) > 1) {
				int c = (l + r) / 2;
				if((rects[l].Y < y) && (rects[c].Y < y)) l = c;
				else r = c;
			} // while((r - l) > 1)
			bool not_done = true;
			while(not_done) {
				not_done = false;
				for(int i = l; i < rect_count; i++) {
					RectangleD rect = rects[i];
					if(IntersectsWith(rect, x1, y, x2, y) > 5) y = rect.Y + rect.Height + 8;
				} // for(int i = l; i < rect_count; i++)
			} // while(not_done)
			return(y);
		} // static double _f39f7_(RectangleD* rects, int rect_count, double x1, double x2, double y)
		private static unsafe double _f39f8_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_x) {
			// This is an incremental cost update. The cost of the two segments that touch point i
			// is removed, the point is moved, and the cost of the same two segments is added
			// again. The rest of the path is not rescanned.
			double new_res = cost - _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) - _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count);
			p_array[i].X = new_x;
			return(new_res + _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) + _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count));
		} // static double _f39f8_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_x)
		private static unsafe int _f39f9_(PointD* p_array, int i, double new_x, int hash) {
			// The old point's term is XORed out and the term for the moved position is XORed in,
			// giving the hash of the changed path.
			hash ^= _f39ef_(p_array[i].X, p_array[i].Y, i);
			hash ^= _f39ef_(new_x, p_array[i].Y, i);
			return(hash);
		} // static int _f39f9_(PointD* p_array, int i, double new_x, int hash)
		private static unsafe double _f39fa_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_y) {
			double new_res = cost - _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) - _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count);
			p_array[i].Y = new_y;
			return(new_res + _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) + _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count));
		} // static double _f39fa_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_y)
		private static unsafe int _f39fb_(PointD* p_array, int i, double new_y, int hash) {
			hash ^= _f39ef_(p_array[i].X, p_array[i].Y, i);
			hash ^= _f39ef_(p_array[i].X, new_y, i);
			return(hash);
		} // static int _f39fb_(PointD* p_array, int i, double new_y, int hash)
		private static unsafe double _f39fc_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_x) {
			// Moving two adjacent points touches three segments: (i-2,i-1), (i-1,i) and (i,i+1).
			// All three are subtracted before the move and added again after it.
			double new_res = cost - _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) - _f39f1_(new LineSegmentD(p_array[i - 1], p_array[i - 2]), rects, rect_count) - _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count);
			p_array[i].X = p_array[i - 1].X = new_x;
			return(new_res + _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) + _f39f1_(new LineSegmentD(p_array[i - 1], p_array[i - 2]), rects, rect_count) + _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count));
		} // static double _f39fc_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_x)
		private static unsafe int _f39fd_(PointD* p_array, int i, double new_x, int hash) {
			hash ^= _f39ef_(p_array[i].X, p_array[i].Y, i);
			hash ^= _f39ef_(p_array[i - 1].X, p_array[i - 1].Y, i - 1);
			hash ^= _f39ef_(new_x, p_array[i].Y, i);
			hash ^= _f39ef_(new_x, p_array[i - 1].Y, i - 1);
			return(hash);
		} // static int _f39fd_(PointD* p_array, int i, double new_x, int hash)
		private static unsafe double _f39fe_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_y) {
			double new_res = cost - _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) - _f39f1_(new LineSegmentD(p_array[i - 1], p_array[i - 2]), rects, rect_count) - _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count);
			p_array[i].Y = p_array[i - 1].Y = new_y;
			return(new_res + _f39f1_(new LineSegmentD(p_array[i], p_array[i - 1]), rects, rect_count) + _f39f1_(new LineSegmentD(p_array[i - 1], p_array[i - 2]), rects, rect_count) + _f39f1_(new LineSegmentD(p_array[i], p_array[i + 1]), rects, rect_count));
		} // static double _f39fe_(PointD* p_array, RectangleD* rects, int rect_count, double cost, int i, double new_y)
		private static unsafe int _f39ff_(PointD* p_array, int i, double new_y, int hash) {
			hash ^= _f39ef_(p_array[i].X, p_array[i].Y, i);
			hash ^= _f39ef_(p_array[i - 1].X, p_array[i - 1].Y, i - 1);
			hash ^= _f39ef_(p_array[i].X, new_y, i);
			hash ^= _f39ef_(p_array[i - 1].X, new_y, i - 1);
			return(hash);
		} // static int _f39ff_(PointD* p_array, int i, double new_y, int hash)
		private static unsafe void _f3a00_(LineSegmentD line, RectangleD** rect_grid, bool* rects_flag) {
			int res_sqrt = 16;
			// The collision grid covers 16×16 cells over a 40000×40000 area, so each cell is 2500
			// units wide. Cells are widened by 2 on every side, so segments on a cell edge are
			// counted in both neighbouring cells.
			int width = res_sqrt * 1250 * 2, height = res_sqrt * 1250 * 2;
			int cur_index = 0;
			for(int i = 0; i < res_sqrt; i++) {for(int j = 0; j < res_sqrt; j++) {
					if(rect_grid[cur_index] != null) {
						RectangleD cell = new RectangleD(i * width / res_sqrt - 2, j * height / res_sqrt - 2, width / res_sqrt + 4, height / res_sqrt + 4);
						// Only cells that hold rectangles (non-null list) are tested. Empty cells
						// are never flagged even when the segment crosses them.
						if(IntersectsWith(cell, line) > 0d) rects_flag[cur_index] = true;
					} // if(rect_grid[cur_index] != null)
					cur_index++;
				} //  for(int j = 0; j < res_sqrt; j++)
			} //  for(int i = 0; i < res_sqrt; i++)
		} // private static void _f3a00_(LineSegmentD line, RectangleD** rect_grid, bool* rects_flag)
		private static unsafe double _f3a01_(PointD* p_array, int array_len, int start, RectangleD* rects, int rect_count, int rek, CostTable done, bool try_swap, ref double best_res, PointD* p_best_points, double cost, int p_hash, RectangleD** rect_grid, RectangleD* p_sorted_rects_left, RectangleD* p_sorted_rects_right, int lr_rect_count, RectangleD* p_sorted_rects_top, RectangleD* p_sorted_rects_bottom, int tb_rect_count) {
			// A cost below 1 means the path has no length and no overlap left to improve. The
			// search stops at once and passes the value up, so callers see "< 1" as "perfect, stop
			// searching".
			if(cost < 1) return(cost);
			// The recursion depth is capped at 10. Deeper branches report 1000000, so they can
			// never become best_res.
			if(rek > 10) return(1000000);
			// Once no segment from start onward can be moved, this arrangement is complete. It is
			// recorded in the done table and copied out if it beats best_res.
			if((array_len - start) < 2) { // If we got to the end of the array, this is the best value for cost
				if(!done.ContainsKey(p_hash)) done.Add(p_hash, cost);
				if(cost < best_res) {best_res = cost; for(int i = 0; i < array_len; i++) p_best_points[i] = p_array[i];}
				return(cost);
			} // if((array_len - start) < 2)
			// First try the branch that leaves the current point unchanged and only looks further
			// along the path. If that already reaches a zero-cost path, there is no need to try
			// moves here.
			if(!done.ContainsKey(p_hash) && _f3a01_(p_array, array_len, start + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, cost, p_hash, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count) < 1) return(0);
			for(int index1 = start; index1 < array_len - 1; index1++) {
				// prevprevp is only valid for index1 > 1. For index1 == 1 it is default(PointD)
				// and is never used, because had_horizontal and had_vertical are then false.
				PointD prevprevp = index1 > 1 ? p_array[index1 - 2] : default(PointD), prevp = p_array[index1 - 1], p = p_array[index1], nextp = p_array[index1 + 1];
				// Exact == is used here, not the tolerant compare, because the points come from
				// this routine's own orthogonal construction.
				bool had_horizontal = index1 > 1 && prevp.Y == prevprevp.Y, had_vertical = index1 > 1 && prevp.X == prevprevp.X;
				bool is_horizontal = p.Y == prevp.Y, is_vertical = p.X == prevp.X;
				bool next_is_horizontal = p.Y == nextp.Y, next_is_vertical = p.X == nextp.X;
				LineSegmentD cur_line = new LineSegmentD(p, prevp);
				// Create a grid to speed up the line collission detection
				const int grid_res = 16;bool* has_lines = stackalloc bool[grid_res * grid_res];
				_f3a00_(cur_line, rect_grid, has_lines);
				int pos = -1;
				for(int gx = 0; gx < grid_res; gx++) {
				for(int gy = 0; gy < grid_res; gy++) {
					if(!has_lines[++pos]) continue;
					for(int index3 = 0; ; index3++) {
						RectangleD rd = rect_grid[pos][index3];
						// Each cell's rectangle list ends with an all-zero rectangle. A real
						// obstacle at X=0, Y=0 with zero height would end the scan early as well.
						if(rd.X == 0 && rd.Y == 0 && rd.Height == 0) break;
						// Obstacles that the segment only touches or misses do not create
						// alternative placements.
						if(IntersectsWith(rd, cur_line) <= 0d) continue;
						if(is_horizontal) {
							if(next_is_horizontal) { // Move the point left or right of the rectangle
								// A horizontal point between two horizontal segments is shifted
								// sideways past the obstacle. _f39f4_ then keeps pushing it left
								// while it still falls inside any other rectangle.
								double new_x = _f39f4_(p_sorted_rects_left, lr_rect_count, rd.X - 8, p.Y);
								// The path hash is updated incrementally for the moved point, so
								// already-explored arrangements are skipped without rehashing the
								// whole array.
								int ih = _f39f9_(p_array, index1, new_x, p_hash);
								if(!done.ContainsKey(ih)) {
									// _f39f8_ changes p_array in place. The recursive call sees
									// the moved point, and the next line puts it back before the
									// next alternative is tried.
									double new_cost = _f39f8_(p_array, rects, rect_count, cost, index1, new_x);
									_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
									// Restoring the coordinate from the saved copy p is required.
									// Without it, later alternatives in this loop would start from
									// a shifted path.
									p_array[index1].X = p.X;
								} // if(!done.ContainsKey(ih))
								new_x = _f39f5_(p_sorted_rects_right, lr_rect_count, rd.X + rd.Width + 8, p.Y);
								ih = _f39f9_(p_array, index1, new_x, p_hash);
								if(!done.ContainsKey(ih)) {
									double new_cost = _f39f8_(p_array, rects, rect_count, cost, index1, new_x);
									_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
									p_array[index1].X = p.X;
								} // if(!done.ContainsKey(ih))
							} // if(next_is_horizontal)
							if(index1 > 1) {
								// A point with vertical segments on both sides moves together with
								// its predecessor, so both vertical segments shift up or down as a
								// pair and the path stays orthogonal.
								if(had_vertical && next_is_vertical) { // Move both vertical lines
									double new_y = _f39f6_(p_sorted_rects_top, tb_rect_count, p.X, prevp.X, rd.Y - 8);
									int ih = _f39ff_(p_array, index1, new_y, p_hash);
									if(!done.ContainsKey(ih)) {
										double new_cost = _f39fe_(p_array, rects, rect_count, cost, index1, new_y);
										_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
										// Both points moved by _f39fe_ are restored to the
										// original Y.
										p_array[index1].Y = p_array[index1 - 1].Y = p.Y;
									} // if(!done.ContainsKey(ih))
									new_y = _f39f7_(p_sorted_rects_bottom, tb_rect_count, p.X, prevp.X, rd.Y + rd.Height + 8);
									ih = _f39ff_(p_array, index1, new_y, p_hash);
									if(!done.ContainsKey(ih)) {
										double new_cost = _f39fe_(p_array, rects, rect_count, cost, index1, new_y);
										_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
										p_array[index1].Y = p_array[index1 - 1].Y = p.Y;
									} // if(!done.ContainsKey(ih))
								} // if(had_vertical && next_is_vertical)
							} // if(index1 > 1)
						} // if(is_horizontal)
						if(is_vertical) {
							if(next_is_vertical) { // Move the point above or below the rectangle
								double new_y = _f39f6_(p_sorted_rects_top, tb_rect_count, p.X, rd.Y - 8);
								int ih = _f39fb_(p_array, index1, new_y, p_hash);
								if(!done.ContainsKey(ih)) {
									double new_cost = _f39fa_(p_array, rects, rect_count, cost, index1, new_y);
									_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
									p_array[index1].Y = p.Y;
								} // if(!done.ContainsKey(ih))
								new_y = _f39f7_(p_sorted_rects_bottom, tb_rect_count, p.X, rd.Y + rd.Height + 8);
								ih = _f39fb_(p_array, index1, new_y, p_hash);
								if(!done.ContainsKey(ih)) {
									double new_cost = _f39fa_(p_array, rects, rect_count, cost, index1, new_y);
									_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
									p_array[index1].Y = p.Y;
								} // if(!done.ContainsKey(ih))
							} // if(next_is_vertical)
							if(index1 > 1) {
								if(had_horizontal && next_is_horizontal) { // Move both horizontal lines
									// For a vertical segment between two horizontal ones, the
									// whole vertical segment, both ends, is moved sideways.
									// _f39fc_ moves points i and i-1 together.
									double new_x = _f39f4_(p_sorted_rects_left, lr_rect_count, rd.X - 8, prevp.Y, p.Y);
									int ih = _f39fd_(p_array, index1, new_x, p_hash);
									if(!done.ContainsKey(ih)) {
										double new_cost = _f39fc_(p_array, rects, rect_count, cost, index1, new_x);
										_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
										p_array[index1].X = p_array[index1 - 1].X = p.X;
									} // if(!done.ContainsKey(ih))
									new_x = _f39f5_(p_sorted_rects_right, lr_rect_count, rd.X + rd.Width + 8, prevp.Y, p.Y);
									ih = _f39fd_(p_array, index1, new_x, p_hash);
									if(!done.ContainsKey(ih)) {
										double new_cost = _f39fc_(p_array, rects, rect_count, cost, index1, new_x);
										_f3a01_(p_array, array_len, index1 + 1, rects, rect_count, rek + 1, done, true, ref best_res, p_best_points, new_cost, ih, rect_grid, p_sorted_rects_left, p_sorted_rects_right, lr_rect_count, p_sorted_rects_top, p_sorted_rects_bottom, tb_rect_count);
										p_array[index1].X = p_array[index1 - 1].X = p.X;
									} // if(!done.ContainsKey(ih))
								} // if(had_horizontal && next_is_horizontal)
							} // if(index1 > 1)
						} // if(is_vertical)
					} // for(int index3 = 0; ; index3++)
				} // for(int gy = 0; gy < grid_res; gy++)
				} // for(int gx = 0; gx < grid_res; gx++)
			} // for(int index1 = start; index1 < array_len - 1; index1++)
			// best_res is shared by reference across the whole search, so this returns the best
			// cost found anywhere so far, not only in this branch.
			return(best_res);
		} // static unsafe double _f3a01_(...)

		public class CostTable {
			private int len = 10000;
			private double[] array = null;
			/// <summary>
			/// The table size is fixed at construction. Memory is len doubles, and collisions
			/// become more frequent as more paths are explored.
			/// </summary>
			public CostTable(int l) {len = l; array = new double[len];}
			/// <summary>
			/// A slot reading 0 counts as empty, so a stored cost of exactly 0 cannot be told apart
			/// from "not visited". Keys share slots modulo len, so a later Add overwrites an
			/// earlier entry in the same slot.
			/// </summary>
			public bool ContainsKey(int key) {return(array[Math.Abs(key) % len] != 0);}
			public void Add(int key, double val) {array[Math.Abs(key) % len] = val;}
		} // public class CostTable

		public class DescendingXComparer : IComparer<RectangleD> {
			/// <summary>
			/// This sorts by descending X. The difference is truncated to int, so rectangles less
			/// than one unit apart compare as equal, and very large differences can overflow the
			/// cast.
			/// </summary>
			public int Compare(RectangleD a, RectangleD b) {return(-(int)(a.X - b.X));}
		} // public class DescendingXComparer

		public class AscendingRightComparer : IComparer<RectangleD> {
			/// <summary>
			/// This sorts by ascending right edge (X + Width), with the same integer truncation as
			/// above.
			/// </summary>
			public int Compare(RectangleD a, RectangleD b) {return((int)(a.X + a.Width - b.X - b.Width));}
		} // public class AscendingRightComparer

		public class DescendingYComparer : IComparer<RectangleD> {
			/// <summary>
			/// This sorts by descending Y for the top-side search.
			/// </summary>
			public int Compare(RectangleD a, RectangleD b) {return(-(int)(a.Y - b.Y));}
		} // public class DescendingYComparer

		public class AscendingBottomComparer : IComparer<RectangleD> {
			/// <summary>
			/// This sorts by ascending bottom edge (Y + Height).
			/// </summary>
			public int Compare(RectangleD a, RectangleD b) {return((int)(a.Y + a.Height - b.Y - b.Height));}
		} // public class AscendingBottomComparer
	} // public class FTConnector
} // namespace FTLib

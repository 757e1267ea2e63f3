/*
 * Builds an XML string that describes the symbols found in circuit trees, and loads a circuit file
 * into a list of components ready for placement. _f134e_ walks every project in symbolTrees and
 * passes each root node to _f134d_, which recurses through child nodes and appends to one shared
 * StringBuilder. For each symbol it writes the name, the size and the connectors. _f13aa_ imports
 * a file, applies symbol specifications and fills in placeholder designations. It then highlights
 * the components or wraps them in a new group, shifts them vertically and stamps domain and build
 * data on them. GetMISPartNumber looks up a part number after initialising IMX.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

using FTIdent;

namespace FTLib {
  public partial class FTIdentCode {

    public string _f134e_() {
      try {
        StringBuilder str = new StringBuilder();
        str.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        str.AppendLine("<symbol-infos>");
        foreach( var project in symbolTrees ) {
          if( project._f4252_ != null ) {
            _f134d_( project._f4252_, str );
          }
        }
        str.AppendLine("</symbol-infos>");
        return str.ToString();
      }
      catch {
      }
      // Any exception while building the document makes the whole result null rather than a
      // partial XML string.
      return null;
    }

    private static void _f134d_( FTTreeNode tree, StringBuilder str ) {
      try {
        if( tree.Circuits != null ) {
          foreach( var circuit in tree.Circuits ) {
            // The builder length is recorded before each circuit, so a failure partway through a
            // symbol can be truncated away and only complete symbol-info elements remain.
            int mark = str.Length;
            try {
              if( circuit.file_name == null ) {
                continue;
              }
              // The lowercased file name without its extension becomes the symbol name, for
              // example "Valve.xml" gives "valve".
              string name = Path.GetFileNameWithoutExtension( circuit.file_name ).ToLower();
              if( name.IndexOfAny(Path.GetInvalidFileNameChars()) > 0 ) {
                continue;
              }
              foreach( var comp in circuit.Components ) {
                bool is_symbol_1 =
                  comp._f38d5_ &&
                  comp.parent_object == null &&
                  !comp._f38a8_ &&
                  comp.ObjType != FTObject.ObjectType.Table &&
                  !comp._f38aa_;
                if( is_symbol_1 ) {
                  // A qualifying component is written when it is not in a group, or when it is
                  // grouped but its DKI symbol name equals the circuit's name.
                  if( comp.GroupParent == null ||
                      comp.DKI != null && comp.DKI.sym_name == name ) {
                    RectangleD r = comp.GraphProps._f357b_();
                    // The name is XML-escaped; the size is written as plain numbers.
                    str.AppendLine(string.Format("<symbol-info name=\"{0}\" width=\"{1}\" height=\"{2}\">",System.Security.SecurityElement.Escape(name), r.ToRectangle().Width, r.ToRectangle().Height));
                    foreach( var connector in comp.GetAllConnectors() ) {
                      str.AppendLine(string.Format("<connector ident=\"{0}\" type=\"{1}\" x=\"{2}\" y=\"{3}\"/>", connector._f2d74_, connector.domain.ToString(), connector.Center.ToPoint().X, connector.Center.ToPoint().Y));
                    }
                    str.AppendLine("</symbol-info>");
                    // Advancing the mark after each closed element means a later exception only
                    // rolls back to the last finished symbol-info.
                    mark = str.Length;
                  }
                }
              }
            }
            catch {
              str.Length = mark;
            }
          }
        }
        // Child nodes are visited after this node's circuits, so parent symbols come before child
        // symbols in the output.
        if( tree.TreeNodes != null ) {
          foreach( var tree2 in tree.TreeNodes ) {
            _f134d_(tree2, str);
          }
        }
      }
      catch {
      }
    }

    public static FTCircuit.ComponentList<FTComponent> _f13aa_( FTKB _f12fb_, Dictionary<string, FTCircuit> sym_lib_graphics, string _f1030_, string domain, string fd_main, int build, int _f13a6_, double _f50e_, out RectangleD bounding_box ) {
      FTCircuit.ComponentList<FTComponent> comp_list = null;
      bounding_box = new RectangleD();
      try {
        if( _f1030_ != null && File.Exists( _f1030_ ) ) {
          XMLInOut xml_inout = new XMLInOut( _f12fb_ );
          FTCircuit circuit = xml_inout.Import_FT2( _f1030_, null, sym_lib_graphics, false, null );
          if( circuit != null ) {
            circuit.SetBasicUnit( 1.0d, false );
            circuit = _f3bf7_( circuit );
            comp_list = circuit.Components;
            if( comp_list.Count > 0 ) {
              foreach( var c in comp_list ) {
                var comp = c;
                // Exceptions here, for example a null DKI, are swallowed so that the placeholder
                // step below still runs for the component.
                try {
                  string sym_name = comp.DKI.sym_name;


                  if( sym_name != null ) {
                    // A non-Standard designating system turns the component into a blueprint
                    // object and copies the specification's designation into both designation and
                    // cm_id.
                    if( SharedResources.SymbolSpecification != null && SharedResources.SymbolSpecification.ContainsKey( sym_name ) ) {
                      var sym_spec = SharedResources.SymbolSpecification[sym_name];
                      FTComponent.DesignatingSystem des_sys = sym_spec.designating_system;
                      comp.DKI.sym_name = sym_name;
                      if( des_sys != FTComponent.DesignatingSystem.Standard ) {
                        comp._f340c_.designating_system = des_sys;
                        comp._f340c_.blueprint_object = true;
                        comp.designation = comp._f340c_.cm_id = sym_spec.designation;
                      }
                    }
                  }
                }
                catch  {
                }
                // Missing identifiers get a placeholder from the component ID, for example ID 42
                // gives "?42".
                if( ( comp._f340c_.blueprint_object ) && String.IsNullOrEmpty( comp._f340c_.cm_id ) ) {
                  comp._f340c_.cm_id = "?" + comp.ID;
                }
                if( String.IsNullOrEmpty( comp.designation ) ) {
                  comp.designation = "?" + comp.ID;
                }
              }

              int num_ets = 0;
              foreach( var comp in comp_list ) {
                if( comp._f38d5_ ) {
                  ++num_ets;
                }
              }

              // If exactly one component has _f38d5_ set, or build is not 1, each component is
              // highlighted on its own. Otherwise the top-level components are gathered into a new
              // group.
              if( (num_ets == 1) || ( build != 1 ) ) {
                foreach( var comp in comp_list ) {
                  comp._f38c1_( FTComponent.ComponentGraphics.HighlightState.Selected, FTCircuit.ObjectTypes.All, false, 0, false );
                }
              }
              else {
                // Generate group object of all graphical components only
                FTComponent gg = new FTComponent( FTComponent.ObjectType._e15b_ );
                gg._f38a6_ = true;
                FTCircuit.ComponentList<FTComponent> group_elements = new FTCircuit.ComponentList<FTComponent>();
                foreach( var go in comp_list ) {
                  if( go.GroupParent == null ) {
                    group_elements.Add( go );
                  }
                }
                // A group is created only for two or more top-level elements, or for a single one
                // that is not already of the group type.
                if( group_elements.Count > 1 || ( ( group_elements.Count > 0 ) && ( group_elements[0].ObjType != FTComponent.ObjectType._e15b_ ) ) ) {
                  gg._f388a_ = group_elements;
                  gg._f38c1_( FTComponent.ComponentGraphics.HighlightState.Selected, FTCircuit.ObjectTypes.All, false, 0, false );
                  comp_list.Add( gg );
                  FTCircuit._f3212_( comp_list );
                  gg._f38bf_();
                  // Moves the group so that its origin sits at (0,0).
                  gg.GraphProps.Offset( -gg.GraphProps.origin.X, -gg.GraphProps.origin.Y );
                }
              }

              ++SharedResources.StyleIndex;
              bounding_box = circuit.GetRealExtent();

              // Each component is shifted so the extent's top lands at _f50e_, for example top 30
              // and _f50e_ 5 add -25 to every Y. The extent is then recomputed.
              foreach( var g in comp_list ) {
                g.GraphProps.origin.Y += -bounding_box.Top + _f50e_;
              }
              bounding_box = circuit.GetRealExtent();
            }
          }
        }
        // If no circuit was loaded, comp_list is still null here, so this loop throws and the
        // method returns null through the catch.
        foreach( var g in comp_list ) {
          if( g.DKI == null ) {
            g.DKI = new FTComponent.DkiAttributes();
          }
          g.DKI.domain = domain;
          g.DKI.build = build;
          g.DKI._f13a6_ = _f13a6_;
        }
        return comp_list;
      }
      catch {
      }
      return null;
    }

    public async Task<string> GetMISPartNumber(string _f13b0_, string _f13b1_) {
      try {
        await InitializeIMX();
        (bool, List<imx.IMXArtikel>) result = FTIdent.Main._f399e_(_f13b0_, _f13b1_);
        // A part number is returned only when Item1 is false, taken from the first article. An
        // empty list throws and yields null.
        if( !result.Item1 ) {
          return result.Item2[0].Artikelnummer;
        }
      }
      catch {
      }
      return null;
    }



  }
}

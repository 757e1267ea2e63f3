using System.Drawing;
using System.Threading.Tasks;

namespace FTLib
{
    // Members of FTIdentCode that its other files call and the first commit does not hold.
    public partial class FTIdentCode
    {
        /// <summary>
        /// The components for an ident code (PART 1 of the ident-code generators, FTIdentCode.Generators/.SymbolStreams):
        /// the two codes are the ident categories GetSymbolComponents looks the symbols up by (the
        /// pair GetMISPartNumber and _f13ae_ take); the result is (components or null, the part
        /// number used, the log).
        /// </summary>
        private Task<(FTCircuit.ComponentList<FTComponent>, string, string)> GenerateIdentCodeCircuit(string ident_code, string display_ident_code,
            string part_number, string symbol_name, string plan_type)
        {
            return GetSymbolComponents(symbol_name, part_number, ident_code, display_ident_code, plan_type);
        }

        /// <summary>
        /// PART 2 of the generators: the part data of part_number and the designation texts go onto
        /// the circuit's components, inside prj (a new one-page project when null), which is
        /// returned. The two codes are the part's ident categories, as ApplyIdentCodeToCircuit
        /// stores them (ident1, ident2).
        /// </summary>
        private Task<FTProject> AssignReferenceDesignations(FTCircuit circuit, string ident_code, string display_ident_code,
            string part_number, FTProject prj = null)
        {
            return ApplyIdentCodeToCircuit(circuit, ident_code, display_ident_code, part_number, prj);
        }

        /// <summary>
        /// The circuit for a part (FTIdentCode.AssembleAndExport's GetIdentCode* calls, which run it on a worker
        /// thread): the components GenerateIdentCodeCircuit finds for the two ident categories
        /// (domain, section), on a new circuit; null when none are found. warnings is the lookup's
        /// log; no ident code is assembled on this path, so identcode is null.
        /// </summary>
        private FTCircuit GetCircuitFromIdent(string domain, string section, string part_number, string symbol_name, string plan_type,
            out string identcode, out string warnings)
        {
            (FTCircuit.ComponentList<FTComponent> components, string used_part_number, string log) =
                GenerateIdentCodeCircuit(domain, section, part_number, symbol_name, plan_type).GetAwaiter().GetResult();
            identcode = null;
            warnings = log;
            return components == null ? null : new FTCircuit(ftkb, components);
        }

        /// <summary>
        /// The symbol of that name from the built-in symbol libraries (symbolTrees: zallevia.lib,
        /// sym.lib, hyd.lib, which SetAggregatorFiles_from_Stream loads), the fallback CreateSymbolSet
        /// takes when no symbol file of the name exists; null when no library holds it.
        /// </summary>
        private FTCircuit CreateBuiltInSymbol(string symbol_name)
        {
            return _f1359_(symbol_name);
        }

        /// <summary>
        /// Adds to list a label text for comp on the given layer showing comp's attribute named by
        /// format, in the reference form "designation.attribute" that AddDesignationText uses for
        /// the designation (FTConst.DotObjectID). The label sits under the component; the callers
        /// place the label list afterwards (_f212b_).
        /// </summary>
        private Task _f1eb6_(FTCircuit.ComponentList<FTComponent> list, FTComponent comp, int layer, string format, string lang, object unused)
        {
            FTComponent label = new FTComponent(FTObject.ObjectType.Text, comp._f3891_, true);
            label.GraphProps.extent.Width = 10;
            label.GraphProps.extent.Height = 10;
            label.GraphProps.origin = new PointD(comp.GraphProps.origin.X, comp.GraphProps.origin.Y + comp.GraphProps.extent.Height);
            label.GraphProps.layer = layer;
            label.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { comp.designation + "." + format },
                FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18e_, 0, Color.Black,
                FTComponent.ComponentGraphics._f354f_.Left, FTComponent.ComponentGraphics._f3550_.Top,
                FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
            label.GraphProps.text_box.attributeIds = new long[] { comp.ID };
            label.parent_object = comp;
            list.Add(label);
            return Task.CompletedTask;
        }
    }
}

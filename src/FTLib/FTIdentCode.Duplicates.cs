// Out of the build (see README): the competing copies of
// FTIdentCode members, moved here verbatim. The copies that are built: _f13a4_ and InitializeIMX in
// FTIdentCode.Imx.cs, FindDomainsOfPartNumber in FTIdentCode.AssembleAndExport.cs, GetLicenseInfo1/2_delegate in FTIdentCode.cs, _f13ae_ in FTIdentCode.Imx.cs.
using System;
using System.IO;
using System.Threading.Tasks;
using FTIdent;

namespace FTLib {
  public partial class FTIdentCode {
    // from FTIdentCode.SymbolInfo.cs
    private async Task<Stream> _f13a4_( string file ) {
      // The file is opened for exclusive read-write access and its whole content is copied into a
      // memory stream rewound to the start. The caller then reads from memory after the finally
      // block has closed the file. Any failure, including a file held open elsewhere, lands in the
      // catch and gives null.
      try {
        if( file == null ) {
          return null;
        }
        for( int index = 0; index < 3; index++ ) {
          FileStream file_stream = File.Open( file, FileMode.Open, FileAccess.ReadWrite, FileShare.None );
          try {
            MemoryStream mem_stream = new MemoryStream();
            file_stream.CopyTo( mem_stream );
            mem_stream.Seek( 0, SeekOrigin.Begin );
            return mem_stream;
          }
          finally {
            file_stream.Close();
          }
        }
        return null;
      }
      catch {
      }
      return null;
    }

    private async Task<IMX> InitializeIMX() {
      try {
        IMX imx_instance = null;
        // The IMX object is built and passed to FTIdent.Main._f3821_ on a thread-pool task, and
        // the captured local carries it back after the await; an exception gives null.
        await System.Threading.Tasks.Task.Run(() => {
          imx_instance = new imx.IMX();
          FTIdent.Main._f3821_( imx_instance );
        } );
        return imx_instance;
      }
      catch {
      }
      return null;
    }
    

    public async Task<string[]> FindDomainsOfPartNumber( string partNumber ) {
      // The lookup _f4253_ runs on a thread-pool task so the caller can await it.
      return await System.Threading.Tasks.Task.Run(() => { return _f4253_( partNumber ); });
    }
    // from FTIdentCode.SymbolInfo.cs (the built copy is FTIdentCode.Imx.cs's, declared there as _83eb_ and renamed _f13ae_)
    public async Task<(Dictionary<string, FTCircuit.ComponentList<FTComponent>>, string)> _f13ae_( string _f13b0_, string _f13b1_, string part_number ) {
      // Returns the components found per symbol library, keyed by library name, and the name of
      // the first library that gave any; (null, null) when _f399e_ reports true or anything
      // throws.
      try {
        await InitializeIMX();
        Dictionary<string, FTCircuit.ComponentList<FTComponent>> components_by_symbol = new Dictionary<string, FTCircuit.ComponentList<FTComponent>>();
        (bool, List<imx.IMXArtikel>) result = FTIdent.Main._f399e_(_f13b0_, _f13b1_);
        if (result.Item1 == false) {
          string first_file_name = null;
          string first_sym_name = null;
          if (SoftwareConfigurationManager.SymbolLibraryFileLookupTable != null) {
            // Each library in the lookup table that exists under the symbol path is loaded. It
            // counts only when _f79f_ returns more than zero and at least one component has
            // _f34eb_ false.
            foreach (FTSettings._c1656_ entry in SoftwareConfigurationManager.SymbolLibraryFileLookupTable) {
              string lib_file = Path.Combine(SharedResources.SymbolPath, entry.file_name);
              if (File.Exists(lib_file)) {
                FTCircuit lib_circuit = Main._f3606_(lib_file, null, false);
                int num_components = 0;
                if(lib_circuit._f79f_() > 0) {
                  for(int i0 = 0; i0 < lib_circuit.Components.Count; i0++) {
                    if(!lib_circuit.Components[i0]._f34eb_) {
                      ++num_components;
                    }
                  }
                }
                if(num_components > 0) {
                  // The key is the library file name without extension, so "hyd.lib" is stored as
                  // "hyd". A later table entry with the same name replaces the earlier result.
                  string sym_name = Path.GetFileNameWithoutExtension(entry.file_name);
                  components_by_symbol[sym_name] = _f4249_(_f13b0_, _f13b1_, part_number, sym_name);

                  // The first library in table order with a non-empty list sets first_sym_name; it
                  // stays null when every list is empty.
                  if ((first_file_name == null) && (components_by_symbol[sym_name].Count > 0)) {
                    first_sym_name = sym_name;
                    first_file_name = entry.file_name;
                  }
                }
              }
            }
          }
          return (components_by_symbol, first_sym_name);
        }
        return (null, null);
      }
      catch (Exception e1) {}
      return (null, null);
    }
    // from FTIdentCode.SymbolComponents.cs
        private delegate int GetLicenseInfo1_delegate(int product,
            int featureId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            string serverNameOrIp, out int totalLicenses, out int usedLicenses,
            out UInt32 expires, out UInt32 Serial);
        /// <summary>
        /// Same signature as GetLicenseInfo1_delegate; the server name is marshalled as an ANSI
        /// string (LPStr), and the results come back through the out parameters.
        /// </summary>
        private delegate int GetLicenseInfo2_delegate(int product,
            int featureId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            string serverNameOrIp, out int totalLicenses, out int usedLicenses,
            out UInt32 expires, out UInt32 Serial);
  }
}

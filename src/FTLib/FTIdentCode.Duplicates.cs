// Out of the build (see /work/notes-helpers/ftlib-excluded.md, README): the competing copies of
// FTIdentCode members, moved here verbatim. The copies that are built: _f13a4_ and InitializeIMX in
// FTIdentCode.9.cs, FindDomainsOfPartNumber in FTIdentCode.5.cs, GetLicenseInfo1/2_delegate in FTIdentCode.cs.
using System;
using System.IO;
using System.Threading.Tasks;
using FTIdent;

namespace FTLib {
  public partial class FTIdentCode {
    // from FTIdentCode.3.cs
    private async Task<Stream> _f13a4_( string file ) {
      try {
        if( file == null ) {
          return null;
        }
        // Every pass either returns the copied stream or throws into the outer catch, so the loop
        // runs its body at most once.
        for( int index = 0; index < 3; index++ ) {
          // FileShare.None fails while any other handle holds the file open; the error lands in
          // the catch and the method returns null.
          FileStream file_stream = File.Open( file, FileMode.Open, FileAccess.ReadWrite, FileShare.None );
          try {
            // The content is copied into memory so the caller can read it after the file handle is
            // closed.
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
        // The catalogue object is built and registered on a pool thread so the caller's thread is
        // not blocked.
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
      return await System.Threading.Tasks.Task.Run(() => { return _f4253_( partNumber ); });
    }
    // from FTIdentCode.10.cs
        private delegate int GetLicenseInfo1_delegate(int product,
            int featureId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            string serverNameOrIp, out int totalLicenses, out int usedLicenses,
            out UInt32 expires, out UInt32 Serial);
        private delegate int GetLicenseInfo2_delegate(int product,
            int featureId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
            string serverNameOrIp, out int totalLicenses, out int usedLicenses,
            out UInt32 expires, out UInt32 Serial);
  }
}

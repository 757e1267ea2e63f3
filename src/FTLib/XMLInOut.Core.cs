using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace FTLib {

  /// <summary>
  /// The state every read and write of XMLInOut shares: the reader and writer, the password, the
  /// knowledge base, the header values read from or written to the root element, the id maps of
  /// a read, the switches callers set before a read or write, and the checks on the file kind.
  /// </summary>
  public partial class XMLInOut {
    /// <summary>
    /// The reader a read runs on and the writer a write runs on; each load or save sets the one
    /// it needs and closes it again.
    /// </summary>
    public XmlReader input;
    public XmlWriter output;
    /// <summary>
    /// Password of the encrypted file being read or written; null for a plain or gzip file.
    /// </summary>
    public string password;
    /// <summary>
    /// Knowledge base the read components and lines are looked up in; may be null.
    /// </summary>
    public FTKB _f12fb_;

    /// <summary>
    /// Creator and version attributes of the root element: set by a read, written by a save.
    /// </summary>
    public string program_name;
    public string file_version;
    /// <summary>
    /// Template version of a project read with a symbol library, and the flag a version below 1.1
    /// sets.
    /// </summary>
    public string format_version;
    public bool legacy_format;

    /// <summary>
    /// Asked for the password of an encrypted file before it is opened, and told when a file
    /// of another program fails the schema check.
    /// </summary>
    public AskForPasswordDelegate FTFileEncrypted;
    public ShowValidationMessagesDelegate FTFileInvalid;
    /// <summary>
    /// Schema messages of the last file read that another program wrote; FTFileInvalid is called
    /// when there are any, so it can show them.
    /// </summary>
    public string[] validation_errors;

    /// <summary>
    /// Switches set by the callers before a read or write.
    /// </summary>
    public bool is_compressed;          // the file is written compressed
    public bool high_compression;                // the file read was gzip-compressed with the highest compression
    public bool output_binary_as_hex;   // with is_compressed: binary content (coordinates, images) goes as hex
    public bool frame_editor_mode;      // the drawing frame editor saves: its own creator text, no properties
    public bool skip_drawing_settings;
    public bool skip_page_division;
    public bool write_png_preview;
    public bool read_ids;
    public bool _f4758_;
    public bool _f475a_;   // a component is written with its attributes only
    public bool _f475c_;
    public bool _f475d_;
    public bool _f475e_;
    public bool _f4763_;   // clipboard import
    public bool SuppressDatabaseID;
    public bool UseXmlRounding;
    public bool read_keys;              // a component's key attribute replaces the key the reader gave it
    public bool update_symbols;         // symbols are refreshed after a read (Update_Symbols)
    public bool skip_symbol_update;     // the circuit's symbol definitions are not refreshed after a read
    public bool keep_wd_dim;            // FTCircuit.FlexListTables sets it (with _f475c_) before reading a rendered table; nothing reads it

    /// <summary>
    /// Id maps of a read: old ids of components, attributes and circuits to the new objects, and
    /// the link indices read for each component.
    /// </summary>
    public Dictionary<long, FTComponent> comp_id_mapping = new Dictionary<long, FTComponent>();
    public Dictionary<long, FTComponent.ComponentAttribute> attrib_id_mapping = new Dictionary<long, FTComponent.ComponentAttribute>();
    public Dictionary<FTComponent, long[]> link_mapping = new Dictionary<FTComponent, long[]>();
    public Dictionary<long, long> circuit_mapping = new Dictionary<long, long>();

    /// <summary>
    /// Circuits of a project loaded in background tasks and the tree node each one belongs to;
    /// XMLReadProject waits for them and hands each result to its node. No code here starts one.
    /// </summary>
    private List<System.Threading.Tasks.Task<FTCircuit>> _f4273_ = new List<System.Threading.Tasks.Task<FTCircuit>>();
    private Dictionary<System.Threading.Tasks.Task<FTCircuit>, FTTreeNode> _f4270_ = new Dictionary<System.Threading.Tasks.Task<FTCircuit>, FTTreeNode>();

    /// <summary>
    /// Primitives of the layer being read, in the order they are added to it.
    /// </summary>
    private List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> _f4765_ = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();

    /// <summary>
    /// A path stored relative to the file starts with this prefix and a backslash.
    /// </summary>
    private const string _f12f9_ = "";

    public XMLInOut() {
    }

    public XMLInOut(FTKB _f12fb_) {
      this._f12fb_ = _f12fb_;
    }

    /// <summary>
    /// True when the reader stands on a root element: the file writer names it _f4593_ followed
    /// by the format version number, or _f4593_ alone.
    /// </summary>
    private bool IsFT2Tag() {
      string name = input.Name;
      if (!name.StartsWith(_f4593_, StringComparison.Ordinal))
        return false;
      for (int i = _f4593_.Length; i < name.Length; i++) {
        if (!char.IsDigit(name[i]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// True when the stream starts with SharedResources.EncryptedFileHeader; the stream is then
    /// left behind the header, where the encrypted data begins. Otherwise it is set back to the
    /// start.
    /// </summary>
    private static bool ReadEncryptedFileHeader(Stream stream) {
      byte[] header = SharedResources.EncryptedFileHeader;
      byte[] buffer = new byte[header.Length];
      long start = stream.Position;
      int len = stream.Read(buffer, 0, buffer.Length);
      if (len == header.Length) {
        bool equal = true;
        for (int i = 0; i < header.Length && equal; i++)
          equal = buffer[i] == header[i];
        if (equal)
          return true;
      }
      stream.Position = start;
      return false;
    }

    /// <summary>
    /// True when the stream starts with the gzip magic number; the stream is set back to where
    /// it was.
    /// </summary>
    private static bool IsGZipStream(Stream stream) {
      byte[] buffer = new byte[2];
      long start = stream.Position;
      int len = stream.Read(buffer, 0, 2);
      stream.Position = start;
      return len == 2 && BitConverter.ToUInt16(buffer, 0) == 0x8B1F;
    }

    /// <summary>
    /// True when the file exists and starts with the encrypted file header.
    /// </summary>
    private bool IsEncryptedFluidFile(string filename) {
      try {
        if (filename != null && File.Exists(filename)) {
          using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
            return ReadEncryptedFileHeader(fs);
          }
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// True when the encrypted file opens with the password: its content decrypts, unpacks and
    /// starts as XML.
    /// </summary>
    private bool _f476d_(string filename, string password) {
      try {
        using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
          if (!ReadEncryptedFileHeader(fs))
            return false;
          using (AesCryptoHashStream cs = _f2cf5_(fs, password))
          using (GZipStream gzipstream = new GZipStream(cs.cs, CompressionMode.Decompress))
          using (XmlReader reader = XmlReader.Create(gzipstream)) {
            return reader.Read();
          }
        }
      }
      catch { }
      return false;
    }
  }

}// namespace FTLib

using System.IO;

namespace FTLib
{
    // Members of FTIdentCode that its other files use and the first commit does not hold.
    public partial class FTIdentCode
    {
        /// <summary>
        /// Set once CheckT2R_ has found a licence; a failed check leaves it false, so the next call
        /// asks the licence library again.
        /// </summary>
        private bool _f3c02_ = false;

        /// <summary>
        /// The licence gate of the ident-code bitmap and DXF generators (FTIdentCode.Generators): the same
        /// licence query as CheckT2R_ (PPLIB or FastPlot in the ftprof licence library); false, and
        /// so "Missing license!", while no licence is found.
        /// </summary>
        private bool _detect_HW()
        {
            return CheckT2R_();
        }

        /// <summary>
        /// Copies a stream into a new temporary file with the given extension and returns its path,
        /// for readers that take a file name; the caller deletes the file. A null stream gives an
        /// empty file.
        /// </summary>
        private string _f3be6_(Stream stream, string extension)
        {
            string fileName = Path.ChangeExtension(SharedResources.GetTempFileName(), extension);
            using (FileStream file = File.Create(fileName))
            {
                if (stream != null)
                {
                    if (stream.CanSeek)
                        stream.Seek(0, SeekOrigin.Begin);
                    stream.CopyTo(file);
                }
            }
            return fileName;
        }
    }
}

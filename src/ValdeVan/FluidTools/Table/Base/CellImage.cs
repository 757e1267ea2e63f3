/*
 * Describes a cell's background image as either a resource entry named by ResourceIdent or a file
 * path, together with its size mode. CellBase builds it when loading or setting a background and
 * writes it out as attributes. Both strings read as empty rather than null, and copying and
 * comparison work on those values.
 */
using System;
using System.Diagnostics;
using ValdeVan.Common;

namespace ValdeVan.FluidTools.Table.Base
{
    public class CellImage
    {
        /// <summary>
        /// Null until set or read; the getter turns null into "" and stores it.
        /// </summary>
        private string _filePath;

        private string _resourceIdent;

        /// <summary>
        /// true, if this image is an external resource file inside zip container
        /// </summary>
        public bool IsResource { get; set; }

        /// <summary>
        /// path and filename inside zip container
        /// </summary>
        public string FilePath
        {
            get
            {
                // Reading stores the empty string, so after any read the field is no longer null.
                return _filePath ?? (_filePath = "");
            }
            set
            {
                // Assigning null stores "", so FilePath never returns null.
                _filePath = value ?? "";
            }
        }

        /// <summary>
        /// path to resource inside zip container, like "##ident"
        /// </summary>
        public string ResourceIdent
        {
            get
            {
                return _resourceIdent ?? (_resourceIdent = "");
            }
            set
            {
                _resourceIdent = value ?? "";
            }
        }

        public ImageAlignment SizeMode { get; set; }

        public CellImage()
        {

        }

        /// <summary>
        /// String fields are copied as references. Strings are immutable, so changing the source
        /// later cannot change the copy. A null field stays null and still reads as "".
        /// </summary>
        protected CellImage(CellImage copy)
        {
            try
            {
                IsResource = copy.IsResource;

                if (copy._filePath != null)
                    _filePath = copy._filePath;
                if (copy._resourceIdent!=null)
                    _resourceIdent = copy._resourceIdent;
                SizeMode = copy.SizeMode;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellImage.ctor(CellImage): " + exception.Message);
            }
        }

        public CellImage CreateCopy()
        {
            var cellImage = new CellImage(this);
            return cellImage;
        }

        /// <summary>
        /// Compares through the getters with ordinal string equality, so a null field and "" count
        /// as equal. For example, a new CellImage matches one whose FilePath was set to "". Both
        /// images keep "" in their fields afterwards.
        /// </summary>
        public bool IsEqualTo(CellImage other)
        {
            try
            {
                if (other == null)
                    return false;
                if (other == this)
                    return true;

                if (IsResource != other.IsResource) return false;
                if (!string.Equals(FilePath, other.FilePath, StringComparison.Ordinal)) return false;
                if (!string.Equals(ResourceIdent, other.ResourceIdent, StringComparison.Ordinal)) return false;
                if (SizeMode != other.SizeMode) return false;
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("Exception in CellImage.IsEqualTo: " + exception.Message);
            }

            return false;
        }
    }
}

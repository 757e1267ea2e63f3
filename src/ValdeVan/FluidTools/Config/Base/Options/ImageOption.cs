using System;
using System.Drawing;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    /// <summary>
    /// Owns its Image: copies clone it and Dispose releases it, so two options never share one
    /// bitmap.
    /// </summary>
    public class ImageOption : BooleanOption, IDisposable
    {
        public Image Image { get; set; }

        private bool _disposedValue = false;

        public ImageOption( string ident, bool value, Image image )
            : base( ident, value )
        {
            this.Image = image;
        }

        internal ImageOption( string ident )
            : this( ident, false, null )
        {
            // NOTE: This constructor is intentionally internal to avoid accidental calls with wrong types.
        }

        protected ImageOption( ImageOption copy )
            : base( copy )
        {
            // A copy made from an option without an image keeps a null Image.
            if ( copy.Image != null )
                Image = (Image)copy.Image.Clone();
        }

        public override IOption CreateCopy()
        {
            IOption copy = new ImageOption( this );
            return copy;
        }

        /// <summary>
        /// Runs only once; the finalizer path also disposes the image, because no other managed
        /// state is held.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            if ( !_disposedValue )
            {
                if ( Image != null )
                {
                    Image.Dispose();
                    Image = null;
                }
                _disposedValue = true;
            }
        }

        ~ImageOption()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" oben ein.
            Dispose( false );
        }

        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" oben ein.
            Dispose( true );
            GC.SuppressFinalize( this );
        }
    }
}

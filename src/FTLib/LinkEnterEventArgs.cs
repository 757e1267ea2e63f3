using System;

namespace FTLib
{
    /// <summary>
    /// Extended Eventargs
    /// </summary>
    public class LinkEnterEventArgs : EventArgs
    {
        private String url;

        /// <summary>
        /// extends the given param with the URL at the mouse 
        /// </summary>
        /// <param name="url">URL at Mousecoordinates</param>
        public LinkEnterEventArgs(String url)
        {
            // The URL is stored as given and may be null.
            this.url = url;
        }

        /// <summary>
        /// takes the fixed URL
        /// </summary>
        public String URL
        {
            get { return url; }
        }
    }
}

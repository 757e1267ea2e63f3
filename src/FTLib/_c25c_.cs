using System;

namespace FTLib
{
    public partial class _c25c_ : IDisposable
    {
        /// <summary>
        /// Private constants compile into every use; changing them needs a rebuild.
        /// </summary>
        private const int _f4460_ = 8;
        private const int _f4461_ = 0xFA0D;

        /// <summary>
        /// The class holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

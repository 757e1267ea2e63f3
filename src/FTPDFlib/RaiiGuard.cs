/*
 * Runs a given cleanup action on a wrapped value when disposed, so using blocks can release raw
 * handles such as FontResolver's GDI ones.
 */
using System;

namespace FTPDFlib
{
    internal sealed class RaiiGuard<T> : IDisposable
    {
        public T Value { get; private set; }
        private Action<T> Cleanup;

        public RaiiGuard(T guarded_obj, Action<T> cleanup)
        {
            Value= guarded_obj;
            Cleanup= cleanup;
        }

        public void Dispose()
        {
            Cleanup?.Invoke(Value);
            // Clearing the action makes any later Dispose, including the finalizer's call, do
            // nothing.
            Cleanup = null;
        }

        ~RaiiGuard()
        {
            Dispose();
        }
    }
}

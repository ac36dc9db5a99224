// Stand-in for the maker's UtilsStandard library (not available): the dispose pattern.
using System;

namespace UtilsStandard
{
    public abstract class IDisposableBase : IDisposable
    {
        bool disposed;

        public abstract void DisposeManaged();
        public abstract void DisposeUnManaged();

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            DisposeManaged();
            DisposeUnManaged();
            GC.SuppressFinalize(this);
        }
    }
}

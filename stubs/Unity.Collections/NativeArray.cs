// Stand-in for Unity.Collections.NativeArray and Allocator (Unity engine, UnityEngine.CoreModule).
using System;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        /// <summary>
        /// A managed array replaces the unmanaged memory Unity allocates, so an undisposed array is
        /// just garbage collected.
        /// </summary>
        private T[] buffer;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            buffer = new T[length];
        }

        public int Length => buffer?.Length ?? 0;

        public T this[int index]
        {
            get => Buffer[index];
            set => Buffer[index] = value;
        }

        public void Dispose()
        {
            if (buffer == null) throw new ObjectDisposedException("The NativeArray has been deallocated.");
            buffer = null;
        }

        private T[] Buffer => buffer ?? throw new ObjectDisposedException("The NativeArray has been deallocated.");
    }
}

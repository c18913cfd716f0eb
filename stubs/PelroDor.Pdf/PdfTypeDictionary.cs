// Stand-in for the PelroDor PDF engine: in-memory PDF objects (dictionaries the annotations keep their entries in).
using System;
using System.Collections.Generic;
using System.Threading;

namespace PelroDor.Pdf.Net.BasicTypes
{
    public abstract class PdfTypeBase : IDisposable
    {
        private static int _lastObjectNumber;

        protected PdfTypeBase()
        {
            ObjectNumber = Interlocked.Increment(ref _lastObjectNumber);
            Handle = new IntPtr(ObjectNumber);
        }

        /// <summary>
        /// Every object made in memory gets its own number, a clone included.
        /// </summary>
        public int ObjectNumber { get; }

        public IntPtr Handle { get; }

        public bool IsDisposed { get; private set; }

        public abstract PdfTypeBase Clone(bool cloneIndirect = false);

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>
    /// Key/value entries; values are strings, numbers, engine value types or other PDF objects
    /// (kept by reference, as indirect objects are).
    /// </summary>
    public class PdfTypeDictionary : PdfTypeBase
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public static PdfTypeDictionary Create() => new PdfTypeDictionary();

        public object this[string key]
        {
            get => _items.TryGetValue(key, out var value) ? value : null;
            set
            {
                if (value == null)
                {
                    _items.Remove(key);
                }
                else
                {
                    _items[key] = value;
                }
            }
        }

        public IEnumerable<string> Keys => _items.Keys;

        public int Count => _items.Count;

        public bool ContainsKey(string key) => _items.ContainsKey(key);

        public bool Remove(string key) => _items.Remove(key);

        /// <summary>
        /// A new dictionary with the same entries; entries that are PDF objects (the /Parent or
        /// /Popup of an annotation) stay shared, as indirect references are.
        /// </summary>
        public override PdfTypeBase Clone(bool cloneIndirect = false)
        {
            var clone = new PdfTypeDictionary();
            foreach (var item in _items)
            {
                clone._items[item.Key] = item.Value;
            }
            return clone;
        }

        public override void Dispose()
        {
            _items.Clear();
            base.Dispose();
        }
    }
}

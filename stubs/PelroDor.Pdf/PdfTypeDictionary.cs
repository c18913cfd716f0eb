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

        public abstract PdfTypeBase Clone(bool cloneIndirect = false);

        public abstract void Dispose();
    }

    /// <summary>
    /// Key/value entries; values are strings, numbers, engine value types or other PDF objects
    /// (kept by reference, as indirect objects are).
    /// </summary>
    public class PdfTypeDictionary : PdfTypeBase
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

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

        public bool ContainsKey(string key) => _items.ContainsKey(key);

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
        }
    }
}

// Stand-in for ArcObjects' ESRI.ArcGIS.esriSystem and ESRI.ArcGIS.ADF (property sets, arrays, UID, JSON reader and
// writer, COM releaser): plain .NET types with the members this project calls.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    /// <summary>
    /// Plain collections and wrappers stand in for the COM classes. The JSON reader only keeps the
    /// string it is given, where the ArcObjects reader parses it.
    /// </summary>
    public enum esriUnits { esriUnknownUnits, esriMeters, esriDecimalDegrees }

    public interface IClone { IClone Clone(); }

    public interface IName { object Open(); }

    public interface IPropertySet
    {
        void SetProperty(string name, object value);
        object GetProperty(string name);
        int Count { get; }
    }

    public class PropertySetClass : IPropertySet
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void SetProperty(string name, object value) { values[name] = value; }
        public object GetProperty(string name) => values.TryGetValue(name, out object v) ? v : null;
        public int Count => values.Count;
    }

    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object item);
    }

    public class ArrayClass : IArray
    {
        private readonly List<object> items = new List<object>();
        public int Count => items.Count;
        public object get_Element(int index) => items[index];
        public void Add(object item) { items.Add(item); }
    }

    public class UID
    {
        public object Value { get; set; }
    }

    public interface IJSONReader { void ReadFromString(string json); string Text { get; } }

    public class JSONReaderClass : IJSONReader
    {
        public string Text { get; private set; }
        public void ReadFromString(string json) { Text = json; }
    }

    public interface IJSONWriter
    {
        void WriteToString();
        byte[] GetStringBuffer();
        void WriteRaw(string text);
    }

    public class JSONWriterClass : IJSONWriter
    {
        private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
        public void WriteToString() { text.Clear(); }
        public void WriteRaw(string value) { text.Append(value); }
        public byte[] GetStringBuffer() => System.Text.Encoding.UTF8.GetBytes(text.ToString());
    }
}

namespace ESRI.ArcGIS.ADF
{
    /// <summary>Stand-in for the ADF COM releaser: the stand-in objects are plain .NET objects, so nothing is released.</summary>
    public class ComReleaser : IDisposable
    {
        public void ManageLifetime(object o) { }
        public void Dispose() { }
    }
}

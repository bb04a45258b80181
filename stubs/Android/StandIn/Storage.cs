// Part of the Android stand-in: the app's private storage on the device (Application.Properties and
// Forms' isolated storage), kept under $DEVICE_DIR.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    /// <summary>
    /// Keeps Application.Properties in $DEVICE_DIR/properties.json: strings stay strings, whole
    /// numbers come back as int (long when larger), booleans as bool.
    /// </summary>
    sealed class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Handset.Require().Dir, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            var path = FilePath;
            if (File.Exists(path))
            {
                using (var json = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (var property in json.RootElement.EnumerateObject())
                        properties[property.Name] = ValueOf(property.Value);
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var path = FilePath;
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (var property in properties)
                    {
                        writer.WritePropertyName(property.Key);
                        Write(writer, property.Value);
                    }
                    writer.WriteEndObject();
                }
                File.WriteAllBytes(path + ".new", stream.ToArray());
            }
            File.Move(path + ".new", path, true);
            return Task.CompletedTask;
        }

        static object ValueOf(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String: return value.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    // Forms on Android keeps the properties in isolated storage with the
                    // data-contract serializer, which brings each value back with its type. Here
                    // only the JSON kind survives: a float or double 2 is written as 2 and read
                    // back as int 2, and a DateTime is read back as the string Write made of it.
                    if (value.TryGetInt32(out var i)) return i;
                    if (value.TryGetInt64(out var l)) return l;
                    return value.GetDouble();
                default: return null;
            }
        }

        static void Write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); break;
                case string s: writer.WriteStringValue(s); break;
                case bool b: writer.WriteBooleanValue(b); break;
                case int i: writer.WriteNumberValue(i); break;
                case long l: writer.WriteNumberValue(l); break;
                case double d: writer.WriteNumberValue(d); break;
                case float f: writer.WriteNumberValue(f); break;
                case decimal m: writer.WriteNumberValue(m); break;
                default: writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
            }
        }
    }

    /// <summary>Forms' isolated storage: files in a folder of the device.</summary>
    sealed class IsolatedStorage : IIsolatedStorageFile
    {
        readonly string root;

        public IsolatedStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}

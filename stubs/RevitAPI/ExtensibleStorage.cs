// Stand-in for the Revit extensible-storage API (the host program, which is not to be had here):
// schemas are kept for the session, and an element keeps the entity set on it, one per schema.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> _Schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, string schemaName, IEnumerable<string> fieldNames)
        {
            GUID = guid;
            SchemaName = schemaName;
            FieldNames = new HashSet<string>(fieldNames);
            _Schemas[guid] = this;
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        internal HashSet<string> FieldNames { get; }

        public static Schema Lookup(Guid guid) => _Schemas.TryGetValue(guid, out var schema) ? schema : null;
    }

    public class SchemaBuilder
    {
        private readonly Guid _Guid;
        private readonly List<string> _FieldNames = new List<string>();
        private string _SchemaName;

        public SchemaBuilder(Guid guid)
        {
            _Guid = guid;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            _SchemaName = schemaName;
            return this;
        }

        /// <summary>
        /// The field type is dropped here, so values of any type pass Set; Revit records it and
        /// rejects a value of another type.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            _FieldNames.Add(fieldName);
            return new FieldBuilder();
        }

        public Schema Finish() => new Schema(_Guid, _SchemaName, _FieldNames);
    }

    public class FieldBuilder
    {
    }

    public class Entity
    {
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public void Set<T>(string fieldName, T value)
        {
            if (!Schema.FieldNames.Contains(fieldName))
            {
                throw new ArgumentException("No such field in the schema: " + fieldName);
            }

            _Values[fieldName] = value;
        }

        /// <summary>
        /// A field the schema lacks gives default here, where Revit throws.
        /// </summary>
        public T Get<T>(string fieldName) => _Values.TryGetValue(fieldName, out var value) ? (T)value : default;
    }
}

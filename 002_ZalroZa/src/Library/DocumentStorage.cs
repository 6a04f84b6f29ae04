using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ZalroZa.Utils;

namespace ZalroZa.Library
{
    /// <summary>
    /// A JSON text kept in the document: one extensible-storage entity of its own schema on the
    /// project information. The add-in's models keep their data this way.
    /// </summary>
    internal class DocumentStorage
    {
        private const string FieldName = "Json";

        private readonly Guid _SchemaGuid;
        private readonly string _SchemaName;

        public DocumentStorage(Guid schemaGuid, string schemaName)
        {
            _SchemaGuid = schemaGuid;
            _SchemaName = schemaName;
        }

        /// <summary>
        /// The saved text; null when the document has none.
        /// </summary>
        public string Read(Document document)
        {
            var entity = ElementsGetter.GetProjectInfoCloudElement(document).Element.GetEntity(GetSchema());
            return entity.IsValid() ? entity.Get<string>(FieldName) : null;
        }

        /// <summary>
        /// Saves the text in a transaction of its own.
        /// </summary>
        public void Write(Document document, string json, string transactionName)
        {
            var entity = new Entity(GetSchema());
            entity.Set(FieldName, json);

            using (var transaction = new Transaction(document, transactionName))
            {
                transaction.Start();
                ElementsGetter.GetProjectInfoCloudElement(document).Element.SetEntity(entity);
                transaction.Commit();
            }
        }

        private Schema GetSchema()
        {
            var schema = Schema.Lookup(_SchemaGuid);
            if (schema != null)
            {
                return schema;
            }

            var builder = new SchemaBuilder(_SchemaGuid);
            builder.SetSchemaName(_SchemaName);
            builder.AddSimpleField(FieldName, typeof(string));
            return builder.Finish();
        }
    }
}

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using ZalroZa.DB;
using ZalroZa.Library;

namespace ZalroZa.Building
{
    /// <summary>
    /// The elements the user picked in the "Selected elements" panel, keyed by unique id. They may
    /// come from the host or from a loaded link, and are kept in the document as one JSON text in an
    /// extensible-storage entity on the project information.
    /// </summary>
    public class SelectedElementsModel : CloudModel
    {
        /// <summary>
        /// A schema of its own, beside the one of the energy-analysis settings.
        /// </summary>
        private static readonly DocumentStorage Storage = new DocumentStorage(new Guid("8e4a1f63-2c7d-4b95-a0e8-5d3b9c17f24a"), "ZalroZaSelectedElements");

        private readonly CloudDocument _CloudDocument;

        /// <summary>
        /// The picked elements by unique id.
        /// </summary>
        public Dictionary<string, Element> SelectedElements = new Dictionary<string, Element>();

        /// <summary>
        /// Reads the elements saved in the document. A saved id that no longer names an element of
        /// the host or of a loaded link is dropped.
        /// </summary>
        public SelectedElementsModel(Document document)
        {
            _CloudDocument = new CloudDocument(document);
            var saved = Storage.Read(document);
            if (saved == null)
            {
                return;
            }

            foreach (var uniqueId in JObject.Parse(saved)["elements"])
            {
                var element = _CloudDocument.GetElement((string)uniqueId);
                if (element == null)
                {
                    Log.Warning("Saved selected element {UniqueId} is not in the document or its links", (string)uniqueId);
                    continue;
                }

                SelectedElements[(string)uniqueId] = element.Element;
            }
        }

        /// <summary>
        /// Writes the unique ids, as {"elements":[...]}, to the document in a transaction of its own.
        /// </summary>
        public override void SaveInternal()
        {
            var elements = new JObject { { "elements", new JArray(SelectedElements.Keys) } };
            Storage.Write(_CloudDocument.RevitDocument, elements.ToString(Formatting.None), "Save selected elements");
        }
    }
}

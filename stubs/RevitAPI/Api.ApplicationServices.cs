// Stand-in for the Revit API (the host program, which is not to be had here): plain types that
// keep what they are given; what only Revit computes comes back empty.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();

        public string SharedParametersFilename { get; set; }

        public Document OpenDocumentFile(string text) => default;

        /// <summary>
        /// Reads the shared parameter file the application points at; null when there is none.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile() =>
            string.IsNullOrEmpty(SharedParametersFilename) || !System.IO.File.Exists(SharedParametersFilename) ? null : new DefinitionFile(SharedParametersFilename);
    }
}

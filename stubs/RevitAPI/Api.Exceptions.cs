// Stand-in for the Revit API (the host program, which is not to be had here): plain types that
// keep what they are given; what only Revit computes comes back empty.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : System.ApplicationException
    {
    }

    public class InvalidOperationException : System.ApplicationException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }
}

/*
 * Wraps a Revit Element with an optional transform and a per-element cache of parameter wrappers.
 * Identity, category and family-instance accessors read straight through to the wrapped element.
 * GetParameter fills the cache on first request by calling AddParameter, which takes an entry from
 * CloudParametersDictionary.Instance and connects it to the element. AddParameters runs that same
 * step for a list of codes.
 */
using Autodesk.Revit.DB;
using ZalroZa.Parameters;
using System.Collections.Generic;
using System;

namespace ZalroZa.DB
{
	public class CloudElement
	{
		protected Element _Element;
		public string Name => Element.Name;
		public Element Element => _Element;
		public Autodesk.Revit.DB.Document Document => _Element.Document;
		public Autodesk.Revit.DB.Transform ElementTransform => _Transform;
		private Autodesk.Revit.DB.Transform _Transform = Autodesk.Revit.DB.Transform.Identity;
		public ElementId ElementId => _Element.Id;
		public int Id => ElementId.IntegerValue;

		public bool IsFamilyInstance => _Element is FamilyInstance;
		public FamilyInstance FamilyInstance
		{
			get
			{
				// Throws rather than returning null, so callers should check IsFamilyInstance
				// first.
				if (!IsFamilyInstance) throw new Exception($"Element Id = {Id} не является экземпляром семейства.");
				return _Element as FamilyInstance;
			}
		}
		public string TypeName => _Element.GetType().Name;
		public BuiltInCategory BuiltInCategory
		{
			get
			{
				// Elements without a category yield INVALID instead of throwing; otherwise the
				// category's integer id is cast straight to the enum.
				if (_Element.Category == null) return BuiltInCategory.INVALID;

				return (BuiltInCategory)_Element.Category.Id.IntegerValue;
			}
		}

		public string GetDemolishedPhaseGuid()
		{
			var phaseId = Element.DemolishedPhaseId;
			// Returns null when the element has no demolition phase; otherwise returns the
			// UniqueId of the phase element.
			if (phaseId != ElementId.InvalidElementId)
			{
				var doc = Document;
				var phase = doc.GetElement(phaseId);
				return phase.UniqueId;
			}
			return null;
		}

		protected Dictionary<CloudParameters, DictCloudParameter> _Parameters = new Dictionary<CloudParameters, DictCloudParameter>(); //словарь созданных параметров

		public CloudElement(Element element, Transform transform = null)
		{
			// A null element is rejected here, so every accessor can dereference _Element.
			_Element = element ?? throw new Exception($"Передан пустой элемент при инициализации элемента Два Облака.");
			// A null transform keeps the Identity default.
			_Transform = (transform != null) ? transform : _Transform;
		}

		public DictCloudParameter GetParameter(CloudParameters parameterCode)
		{
			// Codes are connected lazily: the first request for a code adds it, and later requests
			// return the cached entry.
			if (!_Parameters.ContainsKey(parameterCode))
			{
				AddParameter(parameterCode);
			}

			return _Parameters[parameterCode];
		}
		public DictCloudParameter AddParameter(CloudParameters parameterCode)
		{
			// Overwrites any existing entry for the code and connects it to the element again.
			_Parameters[parameterCode] = CloudParametersDictionary.Instance[parameterCode];
			_Parameters[parameterCode].ConnectToElement(_Element);

			return _Parameters[parameterCode];
		}
		public Dictionary<CloudParameters, DictCloudParameter> AddParameters(List<CloudParameters> parametersCodes)
		{
			// The result holds only the codes passed in this call; a code listed twice ends up
			// with the entry from its last AddParameter.
			var locAddedParameters = new Dictionary<CloudParameters, DictCloudParameter>();

			foreach (var prmCode in parametersCodes)
			{
				locAddedParameters[prmCode] = AddParameter(prmCode);
			}

			return locAddedParameters;
		}
	}
}

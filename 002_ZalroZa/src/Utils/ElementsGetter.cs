using Autodesk.Revit.DB;
using MoreLinq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;

namespace ZalroZa.Utils
{
	/// <summary>
	/// Класс предназначен для получения элементов из документов.
	/// </summary>
	internal static class ElementsGetter
	{
		/// <returns>обертка элемента из ProjectInfo</returns>
		public static CloudElement GetProjectInfoCloudElement(Document document)
		{
			// Assumes the document holds a ProjectInfo; indexing [0] throws on an empty result.
			var coll = new FilteredElementCollector(document).OfClass(typeof(ProjectInfo)).ToElements();
			var element = coll.ToArray()[0];

			return new CloudElement(element);
		}

		/// <summary>
		/// Возвращает все элементы, интерпретируемые Два облака из перечня документов
		/// </summary>
		/// <param name="cloudDoc">Документ</param>
		/// <param name="hostBox">Габарит хоста документации. Если документация не используется, то box = null</param>
		/// <param name="architecture">Архитектура, в которой лежат элементы</param>
		/// <returns>Список элементов хоста и связанных документов</returns>
		public static List<Element> GetElements(CloudDocument cloudDoc, BoundingBoxXYZ hostBox, CloudArchitecture architecture)
		{
			// Host elements come first, then each loaded link's elements; an element is not
			// checked against earlier ones.
			var elements = new List<Element>();

			//получаем все элементы из хоста
			var boundingBox = (hostBox == null) ? null : TransformBoundingBox(hostBox, Transform.Identity); //так обернуто, чтобы проверить знаения до того, как они трансформируются
			elements.AddRange(GetElementsInBoundingBox(cloudDoc.RevitDocument, boundingBox));

			//получем все элементы линкованных документов
			var colLinks = new FilteredElementCollector(cloudDoc.RevitDocument).OfClass(typeof(RevitLinkInstance));
			foreach (RevitLinkInstance revitLink in colLinks.Cast<RevitLinkInstance>())
			{
				var doc = revitLink.GetLinkDocument();
				// Links whose document is not loaded are skipped.
				if (doc == null) continue;
				var transformDoc = cloudDoc.GetDocumentTransform(doc);

				// The host box is mapped into the link's coordinates with that link's transform
				// before filtering.
				boundingBox = (hostBox == null) ? null : TransformBoundingBox(hostBox, transformDoc); //так обернуто, чтобы проверить знаения до того, как они трансформируются
				elements.AddRange(GetElementsInBoundingBox(doc, boundingBox));
			}
			return elements;
		}

		private static Element[] GetElementsInBoundingBox(Document doc, BoundingBoxXYZ bbox)
		{
			// Without a box the collector returns every non-type element in the document.
			var outline = (bbox == null) ? null : new Outline(bbox.Min, bbox.Max);
			Log.Debug($"Bbox is null = {bbox == null}");
			var bbFilter = (outline == null) ? null : new BoundingBoxIntersectsFilter(outline); //если фильтра не будет, то элементов будет слишком много; они раздуют память

			FilteredElementCollector collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();
			Log.Debug($"bbFilter is null = {bbFilter == null}");
			var allElems = (bbFilter == null) ? (collector.ToArray()) : collector.WherePasses(bbFilter).ToArray(); //получаем все элементы, не являющиеся типами из документа
			Log.Debug($"Elems count {allElems.Count()}");


			//правильно выбираем элементы только активной опции, и основной, если не открыт в опциях.
			var activeOptId = DesignOption.GetActiveDesignOptionId(doc);
			Log.Debug($"Active opt id {activeOptId}");
			var activeSetId = (activeOptId.IntegerValue > 0)
				? (doc.GetElement(activeOptId) as DesignOption)?.get_Parameter(BuiltInParameter.OPTION_SET_ID)?.AsElementId()
				: null;
			var elems = new List<Element>();
			foreach (var elem in allElems)
			{
				var opt = elem.DesignOption;
				if (opt == null)
				{
					elems.Add(elem);
					continue;
				}

				// A non-positive id means no option is active, and then only primary options are
				// kept.
				if (activeOptId.IntegerValue > 0 && opt.Id == activeOptId) //выбрана вариация
				{
					elems.Add(elem);
					continue;
				}

				//главный вариант
				if (opt.IsPrimary && (activeSetId == null || activeSetId.IntegerValue <= 0
					|| opt.get_Parameter(BuiltInParameter.OPTION_SET_ID)?.AsElementId()?.IntegerValue != activeSetId.IntegerValue))
				{
					elems.Add(elem);
				}
			}
			Log.Debug($"Elems count after filtration {elems.Count}");

			return elems.ToArray();
		}

		/// <summary>
		/// Transforms all eight corners and takes the min and max per axis, giving an axis-aligned
		/// box around the rotated one. Rotating a 0..1 cube by 45 degrees about Z gives X from
		/// about -0.71 to 0.71.
		/// </summary>
		internal static BoundingBoxXYZ TransformBoundingBox(BoundingBoxXYZ sourceBox, Transform transform)
		{
			var corners = new XYZ[] {
				new XYZ(sourceBox.Min.X, sourceBox.Min.Y, sourceBox.Min.Z),
				new XYZ(sourceBox.Min.X, sourceBox.Min.Y, sourceBox.Max.Z),
				new XYZ(sourceBox.Min.X, sourceBox.Max.Y, sourceBox.Min.Z),
				new XYZ(sourceBox.Min.X, sourceBox.Max.Y, sourceBox.Max.Z),
				new XYZ(sourceBox.Max.X, sourceBox.Min.Y, sourceBox.Min.Z),
				new XYZ(sourceBox.Max.X, sourceBox.Min.Y, sourceBox.Max.Z),
				new XYZ(sourceBox.Max.X, sourceBox.Max.Y, sourceBox.Min.Z),
				new XYZ(sourceBox.Max.X, sourceBox.Max.Y, sourceBox.Max.Z)
			};

			// Starts at the extreme values so the first corner sets both min and max.
			var minPoint = new XYZ(double.MaxValue, double.MaxValue, double.MaxValue);
			var maxPoint = new XYZ(double.MinValue, double.MinValue, double.MinValue);

			foreach (var corner in corners)
			{
				var transformed = transform.OfPoint(corner);
				minPoint = new XYZ(
					Math.Min(minPoint.X, transformed.X),
					Math.Min(minPoint.Y, transformed.Y),
					Math.Min(minPoint.Z, transformed.Z)
				);
				maxPoint = new XYZ(Math.Max(maxPoint.X, transformed.X),
					Math.Max(maxPoint.Y, transformed.Y),
					Math.Max(maxPoint.Z, transformed.Z)
				);
			}

			var newBox = new BoundingBoxXYZ();
			newBox.Min = minPoint;
			newBox.Max = maxPoint;

			return newBox;
		}
	}
}

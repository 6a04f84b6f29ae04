using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZalroZa.Parameters;

namespace ZalroZa.Utils
{
    public static class ParameterUtils
    {
        /// <summary>
        /// Binds the shared parameter to the categories of the active document, as the instance or
        /// type parameter that it is, with values that may vary between group instances or not. A
        /// parameter that is already bound is left as it is.
        /// </summary>
        public static void BindSharedParameterToCategory(UIApplication uiApp, List<BuiltInCategory> categories, DictCloudParameter parameter, bool allowVaryBetweenGroups)
        {
            var document = uiApp.ActiveUIDocument.Document;
            if (document.ParameterBindings.Contains(parameter.Definition))
            {
                return;
            }

            var categorySet = uiApp.Application.Create.NewCategorySet();
            foreach (var category in categories)
            {
                categorySet.Insert(document.Settings.Categories.get_Item(category));
            }

            Binding binding = parameter.IsInstanceParam ? uiApp.Application.Create.NewInstanceBinding(categorySet) : uiApp.Application.Create.NewTypeBinding(categorySet);

            using (var transaction = new Transaction(document, "Bind " + parameter.Name))
            {
                transaction.Start();
                document.ParameterBindings.Insert(parameter.Definition, binding, parameter.Group);
                // A new binding keeps its values aligned between group instances.
                if (allowVaryBetweenGroups)
                {
                    SharedParameterElement.Lookup(document, parameter.Definition.GUID).GetDefinition().SetAllowVaryBetweenGroups(document, true);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Throws when the element has no such parameter.
        /// </summary>
        public static void SetParameterValue(Element element, BuiltInParameter parameter, double value)
        {
            element.get_Parameter(parameter).Set(value);
        }

        /// <summary>
        /// The text of the element's built-in parameter; null when it has none.
        /// </summary>
        public static string GetElementBuiltInParameterString(this Element element, BuiltInParameter parameter)
        {
            return element.get_Parameter(parameter)?.AsString();
        }
    }
}

/*
 * Attaches a fixed set of cloud parameters to Revit element categories. BindParameters sets the
 * progress-bar text once, then makes 22 sequential calls to
 * ParameterUtils.BindSharedParameterToCategory, each pairing a category list with one entry taken
 * from CloudParametersDictionary.Instance. Nineteen entries go to MEP spaces and rooms together,
 * and one each goes to levels, project information and areas. There is no try/catch here, so an
 * exception from a lookup or a binding stops the method and leaves every later entry unbound while
 * earlier ones stay as they were.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using ZalroZa.Exceptions;
using ZalroZa.Interface.Forms;
using ZalroZa.Resources;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Parameters
{
    /// <summary>
    /// Привязка ОПРР
    /// </summary>
    public class ParametersToCategoriesBinding
    {
        /// <summary>
        /// Привязка ОПРР
        /// </summary>
        public static void BindParameters()
        {
            // The text is set once for the whole batch and is not changed between bindings, so a
            // slow binding shows the same message.
            ProgressBar.Instance.SetText(Messages.AttachingParametersEngineeringSystems);
            // Each call builds its own list, so editing one binding's categories never affects
            // another; this first one and most below pair OST_MEPSpaces with OST_Rooms.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                                new List<Autodesk.Revit.DB.BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                                CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_OUTER_SPACE],
                                true
                                );
            // Only levels get this entry, unlike its neighbours, so it does not appear on spaces
            // or rooms.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                                new List<Autodesk.Revit.DB.BuiltInCategory>() { BuiltInCategory.OST_Levels },
                                CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_SPACES_LEVEL],
                                true
                                );
            // Same spaces-and-rooms pair and true flag as the first binding; only the dictionary
            // key differs.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                                new List<Autodesk.Revit.DB.BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                                CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_GET_SPACE_VOLUME],
                                true
                                );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                               new List<Autodesk.Revit.DB.BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                               CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_SPACE_TOP_FIXED],
                               true
                               );
            // The single category here is project information, so this entry is bound at project
            // level rather than to spatial elements.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                               new List<Autodesk.Revit.DB.BuiltInCategory>() { BuiltInCategory.OST_ProjectInformation },
                               CloudParametersDictionary.Instance[CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS],
                               true
                               );
            // From here through the DO_NOT_CALCULATE entries, every call repeats the
            // spaces-and-rooms list with true, so the calls differ only in the CloudParameters
            // key.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                              new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                              CloudParametersDictionary.Instance[CloudParameters.HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE],
                              true
                              );
            // The winter and summer temperature entries are separate keys, each bound on its own
            // call.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                             new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                             CloudParametersDictionary.Instance[CloudParameters.HCP_SPATIAL_ELEMENT_SUMMER_TEMPERATURE],
                             true
                             );
            // The key names a load distribution among neighbours; only the binding is made here,
            // and no values are written.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_SPATIAL_ELEMENT_DISTRIBUTE_LOAD_AMONG_NEIGHBOURS],
                            true
                            );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_SPATIAL_ELEMENT_SECTION_NAME],
                            true
                            );
            // The dictionary indexer runs before the helper is called, so a key problem throws
            // before any binding attempt for this entry.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_SPACE_GROUPING],
                            true
                            );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_OUTSIDE_AIR_INTAKE],
                            true
                            );
            // The heating and cooling additional-load entries sit on consecutive calls; their
            // relative order has no effect inside this method except for which ones are already
            // bound if a later call throws.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_ADDITIONAL_HEATING_LOAD],
                            true
                            );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_ADDITIONAL_COOLING_LOAD],
                            true
                            );
            // The sensible and latent per-person cooling entries are bound as two separate
            // parameters.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_SENSIBLE_COOLING_LOAD_PER_PERSON],
                            true
                            );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_LATENT_COOLING_LOAD_PER_PERSON],
                            true
                            );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_LIGHTING_LOAD],
                            true
                            );
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_ELECTRIC_EQUIPMENT_LOAD],
                            true
                            );
            // Every binding reads RuntimeSettings.Current.UIApp again, so all of them target
            // whatever application that setting holds when the method runs.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_NUMBER_OF_PEOPLE],
                            true
                            );
            // LOADS_DISTRIBUTION_SPACES is a different key from the neighbour-distribution entry
            // bound earlier and gets its own binding.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_LOADS_DISTRIBUTION_SPACES],
                            true
                            );
            // The two DO_NOT_CALCULATE keys are the last pair bound to spaces and rooms.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_COOLING_LOAD],
                            true
                            );

            // A blank line separates these final entries from the main block, but they are called
            // the same way.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_MEPSpaces, BuiltInCategory.OST_Rooms },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_INFILTRATION],
                            true
                            );

            // Areas are the only category for this key, and it is the only call passing false as
            // the last argument instead of true; changing that flag affects just this binding.
            ParameterUtils.BindSharedParameterToCategory(RuntimeSettings.Current.UIApp,
                            new List<BuiltInCategory>() { BuiltInCategory.OST_Areas },
                            CloudParametersDictionary.Instance[CloudParameters.HCP_UNDERGROUND_ZONE_NUMBER],
                            false
                            );
        }
    }
}

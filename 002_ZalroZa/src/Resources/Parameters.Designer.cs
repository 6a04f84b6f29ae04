namespace ZalroZa.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Parameters {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Parameters() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalroZa.Resources.Parameters", typeof(Parameters).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string HCP_ADDITIONAL_COOLING_LOAD {
            get {
                return ResourceManager.GetString("HCP_ADDITIONAL_COOLING_LOAD", resourceCulture);
            }
        }
        
        internal static string HCP_ADDITIONAL_HEATING_LOAD {
            get {
                return ResourceManager.GetString("HCP_ADDITIONAL_HEATING_LOAD", resourceCulture);
            }
        }
        
        internal static string HCP_ELECTRIC_EQUIPMENT_LOAD {
            get {
                return ResourceManager.GetString("HCP_ELECTRIC_EQUIPMENT_LOAD", resourceCulture);
            }
        }
        
        internal static string HCP_ENERGY_ANALYSIS_GET_SPACE_VOLUME {
            get {
                return ResourceManager.GetString("HCP_ENERGY_ANALYSIS_GET_SPACE_VOLUME", resourceCulture);
            }
        }
        
        internal static string HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS {
            get {
                return ResourceManager.GetString("HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HCP_ENERGY_ANALYSIS_OUTER_SPACE {
            get {
                return ResourceManager.GetString("HCP_ENERGY_ANALYSIS_OUTER_SPACE", resourceCulture);
            }
        }
        
        internal static string HCP_ENERGY_ANALYSIS_SPACE_TOP_FIXED {
            get {
                return ResourceManager.GetString("HCP_ENERGY_ANALYSIS_SPACE_TOP_FIXED", resourceCulture);
            }
        }
        
        internal static string HCP_ENERGY_ANALYSIS_SPACES_LEVEL {
            get {
                return ResourceManager.GetString("HCP_ENERGY_ANALYSIS_SPACES_LEVEL", resourceCulture);
            }
        }
        
        internal static string HCP_LATENT_COOLING_LOAD_PER_PERSON {
            get {
                return ResourceManager.GetString("HCP_LATENT_COOLING_LOAD_PER_PERSON", resourceCulture);
            }
        }
        
        internal static string HCP_LIGHTING_LOAD {
            get {
                return ResourceManager.GetString("HCP_LIGHTING_LOAD", resourceCulture);
            }
        }
        
        internal static string HCP_LOADS_DISTRIBUTION_SPACES {
            get {
                return ResourceManager.GetString("HCP_LOADS_DISTRIBUTION_SPACES", resourceCulture);
            }
        }
        
        internal static string HCP_NUMBER_OF_PEOPLE {
            get {
                return ResourceManager.GetString("HCP_NUMBER_OF_PEOPLE", resourceCulture);
            }
        }
        
        internal static string HCP_OUTSIDE_AIR_INTAKE {
            get {
                return ResourceManager.GetString("HCP_OUTSIDE_AIR_INTAKE", resourceCulture);
            }
        }
        
        internal static string HCP_SENSIBLE_COOLING_LOAD_PER_PERSON {
            get {
                return ResourceManager.GetString("HCP_SENSIBLE_COOLING_LOAD_PER_PERSON", resourceCulture);
            }
        }
        
        internal static string HCP_SPACE_GROUPING {
            get {
                return ResourceManager.GetString("HCP_SPACE_GROUPING", resourceCulture);
            }
        }
        
        internal static string HCP_SPATIAL_ELEMENT_DISTRIBUTE_LOAD_AMONG_NEIGHBOURS {
            get {
                return ResourceManager.GetString("HCP_SPATIAL_ELEMENT_DISTRIBUTE_LOAD_AMONG_NEIGHBOURS", resourceCulture);
            }
        }
        
        internal static string HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_COOLING_LOAD {
            get {
                return ResourceManager.GetString("HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_COOLING_LOAD", resourceCulture);
            }
        }
        
        internal static string HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_INFILTRATION {
            get {
                return ResourceManager.GetString("HCP_SPATIAL_ELEMENT_DO_NOT_CALCULATE_INFILTRATION", resourceCulture);
            }
        }
        
        internal static string HCP_SPATIAL_ELEMENT_SECTION_NAME {
            get {
                return ResourceManager.GetString("HCP_SPATIAL_ELEMENT_SECTION_NAME", resourceCulture);
            }
        }
        
        internal static string HCP_SPATIAL_ELEMENT_SUMMER_TEMPERATURE {
            get {
                return ResourceManager.GetString("HCP_SPATIAL_ELEMENT_SUMMER_TEMPERATURE", resourceCulture);
            }
        }
        
        internal static string HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE {
            get {
                return ResourceManager.GetString("HCP_SPATIAL_ELEMENT_WINTER_TEMPERATURE", resourceCulture);
            }
        }
        
        internal static string HCP_UNDERGROUND_ZONE_NUMBER {
            get {
                return ResourceManager.GetString("HCP_UNDERGROUND_ZONE_NUMBER", resourceCulture);
            }
        }
    }
}

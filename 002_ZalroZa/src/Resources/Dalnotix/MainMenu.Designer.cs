namespace ZalroZa.Resources.Dalnotix {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MainMenu {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MainMenu() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalroZa.Resources.MainMenu", typeof(MainMenu).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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

        /// <summary>
        ///   Ищет локализованную строку, похожую на Информация.
        /// </summary>
        internal static string AboutPanel {
            get {
                return ResourceManager.GetString("AboutPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Об аддоне.
        /// </summary>
        internal static string AboutPanel_About {
            get {
                return ResourceManager.GetString("AboutPanel_About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общая информация об аддоне.
        /// </summary>
        internal static string AboutPanel_AboutToolTip {
            get {
                return ResourceManager.GetString("AboutPanel_AboutToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Холодильные машины.
        /// </summary>
        internal static string ChillerPanel {
            get {
                return ResourceManager.GetString("ChillerPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт.
        /// </summary>
        internal static string ChillerPanel_Calculation {
            get {
                return ResourceManager.GetString("ChillerPanel_Calculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Балансировка.
        /// </summary>
        internal static string ChillerPanel_Calculation_Balancing {
            get {
                return ResourceManager.GetString("ChillerPanel_Calculation_Balancing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Балансировка фанкойлов и клапанов.
        /// </summary>
        internal static string ChillerPanel_Calculation_BalancingToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_Calculation_BalancingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор.
        /// </summary>
        internal static string ChillerPanel_Calculation_Sizes {
            get {
                return ResourceManager.GetString("ChillerPanel_Calculation_Sizes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчёт и определение стандарторазмеров фанкойлов.
        /// </summary>
        internal static string ChillerPanel_Calculation_SizesToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_Calculation_SizesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчеты.
        /// </summary>
        internal static string ChillerPanel_CalculationToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_CalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оборудование.
        /// </summary>
        internal static string ChillerPanel_Equipment {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Холодильные машины.
        /// </summary>
        internal static string ChillerPanel_Equipment_Chiller {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment_Chiller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства чиллеров.
        /// </summary>
        internal static string ChillerPanel_Equipment_ChillerToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment_ChillerToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фанкойлы.
        /// </summary>
        internal static string ChillerPanel_Equipment_Fancoil {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment_Fancoil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства фанкойлов.
        /// </summary>
        internal static string ChillerPanel_Equipment_FancoilToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment_FancoilToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регулирующие клапаны.
        /// </summary>
        internal static string ChillerPanel_Equipment_Valves {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment_Valves", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства регулирующих клапанов.
        /// </summary>
        internal static string ChillerPanel_Equipment_ValvesToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_Equipment_ValvesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оборудование систем холодоснабжения и кондиционирования воздуха.
        /// </summary>
        internal static string ChillerPanel_EquipmentToolTip {
            get {
                return ResourceManager.GetString("ChillerPanel_EquipmentToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Граничные условия.
        /// </summary>
        internal static string EnergyAnalysis_BoundingBoxSetting {
            get {
                return ResourceManager.GetString("EnergyAnalysis_BoundingBoxSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настроить граничные условия для анализа модели.
        /// </summary>
        internal static string EnergyAnalysis_BoundingBoxSettingsToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_BoundingBoxSettingsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбор модели.
        /// </summary>
        internal static string EnergyAnalysis_CollectModel {
            get {
                return ResourceManager.GetString("EnergyAnalysis_CollectModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перенос модели.
        /// </summary>
        internal static string EnergyAnalysis_CollectModelToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_CollectModelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет теплопотерь.
        /// </summary>
        internal static string EnergyAnalysis_HeatingLoadCalculation {
            get {
                return ResourceManager.GetString("EnergyAnalysis_HeatingLoadCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет теплопотерь.
        /// </summary>
        internal static string EnergyAnalysis_HeatingLoadCalculationToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_HeatingLoadCalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мультистены.
        /// </summary>
        internal static string EnergyAnalysis_MultiWallsFinder {
            get {
                return ResourceManager.GetString("EnergyAnalysis_MultiWallsFinder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создает заполнитель для надподвесного потолка.
        /// </summary>
        internal static string EnergyAnalysis_MultiWallsFinderToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_MultiWallsFinderToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистка помещений.
        /// </summary>
        internal static string EnergyAnalysis_RemoveRedundantSpaces {
            get {
                return ResourceManager.GetString("EnergyAnalysis_RemoveRedundantSpaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистка анализа пространств от не учитываемых помещений.
        /// </summary>
        internal static string EnergyAnalysis_RemoveRedundantSpacesToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_RemoveRedundantSpacesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать объекты.
        /// </summary>
        internal static string EnergyAnalysis_ShowModel {
            get {
                return ResourceManager.GetString("EnergyAnalysis_ShowModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отображение модели, окон, потолков и границ помещений в активно текущем виде.
        /// </summary>
        internal static string EnergyAnalysis_ShowModelToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_ShowModelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать пространства.
        /// </summary>
        internal static string EnergyAnalysis_SpaceCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceCreation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По помещениям.
        /// </summary>
        internal static string EnergyAnalysis_SpaceCreationByRooms {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceCreationByRooms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создает пространства на основе помещений.
        /// </summary>
        internal static string EnergyAnalysis_SpaceCreationByRoomsToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceCreationByRoomsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализ помещений.
        /// </summary>
        internal static string EnergyAnalysis_SpaceCreationInEnclosedContours {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceCreationInEnclosedContours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание пространств в замкнутых контурах.
        /// </summary>
        internal static string EnergyAnalysis_SpaceCreationInEnclosedContoursToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceCreationInEnclosedContoursToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Будет создавать пространства для анализа модели.
        /// </summary>
        internal static string EnergyAnalysis_SpaceCreationToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceCreationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Корректировка имён.
        /// </summary>
        internal static string EnergyAnalysis_SpaceNamesCorrection {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SpaceNamesCorrection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализ и расчет.
        /// </summary>
        internal static string EnergyAnalysisPanel {
            get {
                return ResourceManager.GetString("EnergyAnalysisPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет.
        /// </summary>
        internal static string HeatingPanel {
            get {
                return ResourceManager.GetString("HeatingPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет.
        /// </summary>
        internal static string HeatingPanel_Calculation {
            get {
                return ResourceManager.GetString("HeatingPanel_Calculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Балансировка.
        /// </summary>
        internal static string HeatingPanel_Calculation_Balancing {
            get {
                return ResourceManager.GetString("HeatingPanel_Calculation_Balancing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет и балансировка регулирующих клапанов и нагревательных приборов.
        /// </summary>
        internal static string HeatingPanel_Calculation_BalancingToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_Calculation_BalancingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор.
        /// </summary>
        internal static string HeatingPanel_Calculation_Sizes {
            get {
                return ResourceManager.GetString("HeatingPanel_Calculation_Sizes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет и определение стандарторазмеров нагревательных приборов.
        /// </summary>
        internal static string HeatingPanel_Calculation_SizesToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_Calculation_SizesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчеты.
        /// </summary>
        internal static string HeatingPanel_CalculationToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_CalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оборудование.
        /// </summary>
        internal static string HeatingPanel_Equipment {
            get {
                return ResourceManager.GetString("HeatingPanel_Equipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нагревательные приборы.
        /// </summary>
        internal static string HeatingPanel_Equipment_HeatingTerminals {
            get {
                return ResourceManager.GetString("HeatingPanel_Equipment_HeatingTerminals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства нагревательных приборов.
        /// </summary>
        internal static string HeatingPanel_Equipment_HeatingTerminalsToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_Equipment_HeatingTerminalsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регулирующие клапаны.
        /// </summary>
        internal static string HeatingPanel_Equipment_Valves {
            get {
                return ResourceManager.GetString("HeatingPanel_Equipment_Valves", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства регулирующих клапанов.
        /// </summary>
        internal static string HeatingPanel_Equipment_ValvesToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_Equipment_ValvesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аддон обеспечивающий: загрузку необходимых параметров в семейства нагревательных приборов и в семейства регулирующих клапанов, а также горизонтальные и вертикальные разводки из труб.
        /// </summary>
        internal static string HeatingPanel_EquipmentToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_EquipmentToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перерасчет.
        /// </summary>
        internal static string HeatingPanel_RecalculateRadiators {
            get {
                return ResourceManager.GetString("HeatingPanel_RecalculateRadiators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пересчитать нагревательные приборы согласно текущий расчётной температуре с учетом дополнительных коэффициентов оборудования.
        /// </summary>
        internal static string HeatingPanel_RecalculateRadiatorsToolTip {
            get {
                return ResourceManager.GetString("HeatingPanel_RecalculateRadiatorsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с именем вкладки аддона.
        /// </summary>
        internal static string PluginTabName {
            get {
                return ResourceManager.GetString("PluginTabName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Управление проектом.
        /// </summary>
        internal static string ProjectPanel {
            get {
                return ResourceManager.GetString("ProjectPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление параметров.
        /// </summary>
        internal static string ProjectPanel_AddParameters {
            get {
                return ResourceManager.GetString("ProjectPanel_AddParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление общих и проектных параметров в спецификацию элементов.
        /// </summary>
        internal static string ProjectPanel_AddParametersToolTip {
            get {
                return ResourceManager.GetString("ProjectPanel_AddParametersToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Работа с репозиторием.
        /// </summary>
        internal static string RepoPanel {
            get {
                return ResourceManager.GetString("RepoPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства.
        /// </summary>
        internal static string RepoPanel_AddParameters {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вспомогательное оборудование.
        /// </summary>
        internal static string RepoPanel_AddParameters_accessory {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_accessory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства вспомогательного оборудования.
        /// </summary>
        internal static string RepoPanel_AddParameters_accessoryToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_accessoryToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздухораспределители.
        /// </summary>
        internal static string RepoPanel_AddParameters_AirTerminal {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_AirTerminal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства воздухораспределителей.
        /// </summary>
        internal static string RepoPanel_AddParameters_AirTerminalToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_AirTerminalToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Холодильные машины.
        /// </summary>
        internal static string RepoPanel_AddParameters_chiller {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_chiller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства холодильных машин.
        /// </summary>
        internal static string RepoPanel_AddParameters_chillerToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_chillerToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздушные заслонки.
        /// </summary>
        internal static string RepoPanel_AddParameters_Damper {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_Damper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства воздушных заслонок.
        /// </summary>
        internal static string RepoPanel_AddParameters_DamperToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_DamperToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фанкойлы.
        /// </summary>
        internal static string RepoPanel_AddParameters_fancoil {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_fancoil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства фанкойлов.
        /// </summary>
        internal static string RepoPanel_AddParameters_fancoilToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_fancoilToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нагревательные приборы.
        /// </summary>
        internal static string RepoPanel_AddParameters_heatingTerminal {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_heatingTerminal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства нагревательных приборов.
        /// </summary>
        internal static string RepoPanel_AddParameters_heatingTerminalToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_heatingTerminalToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прочее гидравлическое.
        /// </summary>
        internal static string RepoPanel_AddParameters_OtherHydraulic {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_OtherHydraulic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров остальных семейств гидравлического раздела.
        /// </summary>
        internal static string RepoPanel_AddParameters_OtherHydraulicToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_OtherHydraulicToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прочее вентиляционное.
        /// </summary>
        internal static string RepoPanel_AddParameters_OtherVent {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_OtherVent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров остальных семейств вентиляционного раздела.
        /// </summary>
        internal static string RepoPanel_AddParameters_OtherVentToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_OtherVentToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регулирующие клапаны.
        /// </summary>
        internal static string RepoPanel_AddParameters_regulatingValve {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_regulatingValve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства регулирующих клапанов.
        /// </summary>
        internal static string RepoPanel_AddParameters_regulatingValveToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_regulatingValveToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дымовые заслонки.
        /// </summary>
        internal static string RepoPanel_AddParameters_SmokeRemovalDamper {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_SmokeRemovalDamper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства дымовых заслонок.
        /// </summary>
        internal static string RepoPanel_AddParameters_SmokeRemovalDamperToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_SmokeRemovalDamperToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дымовые клапаны.
        /// </summary>
        internal static string RepoPanel_AddParameters_SmokeRemovalWallDamper {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_SmokeRemovalWallDamper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства дымовых клапанов.
        /// </summary>
        internal static string RepoPanel_AddParameters_SmokeRemovalWallDamperToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParameters_SmokeRemovalWallDamperToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аддон обеспечивает:
        /// - загрузку необходимых параметров в семейства;
        /// - обновление пользовательских семейств до стандарта;
        /// - копирование семейств в соответствии с установленными параметрами.
        /// </summary>
        internal static string RepoPanel_AddParametersToolTip {
            get {
                return ResourceManager.GetString("RepoPanel_AddParametersToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Присоединение.
        /// </summary>
        internal static string RepoPanel_Attached {
            get {
                return ResourceManager.GetString("RepoPanel_Attached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ВНИМАНИЕ!.
        /// </summary>
        internal static string RepoPanel_Warning {
            get {
                return ResourceManager.GetString("RepoPanel_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с именем панели отчётов.
        /// </summary>
        internal static string ReportsPanel {
            get {
                return ResourceManager.GetString("ReportsPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Автоотчет.
        /// </summary>
        internal static string ReportsPanel_ReportAll {
            get {
                return ResourceManager.GetString("ReportsPanel_ReportAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формирует файл excel расчёт расхода воздуха по вентиляции и по кондиционеру, подбор диффузоров, регулирующих клапанов и клапанов огнезадержания/дымоудаления.
        /// </summary>
        internal static string ReportsPanel_ReportAllToolTip {
            get {
                return ResourceManager.GetString("ReportsPanel_ReportAllToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчёт по VRF.
        /// </summary>
        internal static string ReportsPanel_ReportVRF {
            get {
                return ResourceManager.GetString("ReportsPanel_ReportVRF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формирует отчёт по продукции VRF системы LG согласно RLK, в целом по проекту и по каждой установленной системе отдельно.
        /// </summary>
        internal static string ReportsPanel_ReportVRFToolTip {
            get {
                return ResourceManager.GetString("ReportsPanel_ReportVRFToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Холодильные машины.
        /// </summary>
        internal static string Settings_Chiller {
            get {
                return ResourceManager.GetString("Settings_Chiller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устанавливает параметры холодильной машины.
        /// </summary>
        internal static string Settings_ChillerToolTip {
            get {
                return ResourceManager.GetString("Settings_ChillerToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Анализ и расчет.
        /// </summary>
        internal static string Settings_EnergyAnalysis {
            get {
                return ResourceManager.GetString("Settings_EnergyAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устанавливает параметры анализа модели и расчет нагрузок по помещениям.
        /// </summary>
        internal static string Settings_EnergyAnalysisToolTip {
            get {
                return ResourceManager.GetString("Settings_EnergyAnalysisToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отопительный прибор.
        /// </summary>
        internal static string Settings_Heating {
            get {
                return ResourceManager.GetString("Settings_Heating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устанавливает параметры расчета отопительных приборов.
        /// </summary>
        internal static string Settings_HeatingToolTip {
            get {
                return ResourceManager.GetString("Settings_HeatingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VRF LG.
        /// </summary>
        internal static string Settings_VRF {
            get {
                return ResourceManager.GetString("Settings_VRF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устанавливает параметры расчета VRF систем.
        /// </summary>
        internal static string Settings_VRFToolTip {
            get {
                return ResourceManager.GetString("Settings_VRFToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки.
        /// </summary>
        internal static string SettingsPanel {
            get {
                return ResourceManager.GetString("SettingsPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установить.
        /// </summary>
        internal static string SettingsPanel_SpecifySettings {
            get {
                return ResourceManager.GetString("SettingsPanel_SpecifySettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры расчетов.
        /// </summary>
        internal static string SettingsPanel_SpecifySettingsToolTip {
            get {
                return ResourceManager.GetString("SettingsPanel_SpecifySettingsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прочее вентиляционное.
        /// </summary>
        internal static string SmokeRemovalPanel_Calculation {
            get {
                return ResourceManager.GetString("SmokeRemovalPanel_Calculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет подпора и дымоудаления.
        /// </summary>
        internal static string SmokeRemovalPanel_CalculationToolTip {
            get {
                return ResourceManager.GetString("SmokeRemovalPanel_CalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подпор и дымоудаление.
        /// </summary>
        internal static string SmoveRemovalPanel {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздухораспределители.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment_AirTerminals {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment_AirTerminals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор размеров воздухораспределителей, расчет их потерь полного давления.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment_AirTerminalsToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment_AirTerminalsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздушные заслонки.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment_Dampers {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment_Dampers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор размеров воздушных заслонок, расчет их потерь полного давления.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment_DampersToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment_DampersToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вентиляторы.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment_Fans {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment_Fans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор размеров вентиляторов, расчет потребляемой мощности.
        /// </summary>
        internal static string SmoveRemovalPanel_Equipment_FansToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_Equipment_FansToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аддон подбора оборудования систем противодымной защиты.
        /// </summary>
        internal static string SmoveRemovalPanel_EquipmentToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_EquipmentToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет подпора и дымоудаления.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из лифтовых холлов всех этажей, где выше уровня пола холла расположены площадки МГН или пожарных подразделений.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallAllFloors {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallAllFloors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания из лифтовых холлов всех этажей, где выше уровня пола холла расположены площадки МГН или пожарных подразделений.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallAllFloorsToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallAllFloorsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из лифтовых холлов только на 1-м этаже.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallFirstFloor {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallFirstFloor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания из лифтовых холлов только на 1-м этаже.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallFirstFloorToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorHallFirstFloorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шахта лифта выходит на поверхность.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundHallFirstFloor {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundHallFirstFloor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания выходящей на поверхность шахты лифта.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundHallFirstFloorToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundHallFirstFloorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шахта лифта выходит на поверхность.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundNoHall {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundNoHall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания выходящей на поверхность шахты лифта.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundNoHallToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorOnGroundNoHallToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из лифтовых холлов всех подземных этажей, где выше уровня пола холла расположены площадки МГН или пожарных подразделений.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorUndergroundHallAllFloors {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorUndergroundHallAllFloors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания из лифтовых холлов всех всех подземных этажей, где выше уровня пола холла расположены площадки МГН или пожарных подразделений.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorUndergroundHallAllFloorsToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_ElevatorUndergroundHallAllFloorsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из коридоров в целом.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_FromHallway {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_FromHallway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания дымоудаления из коридоров в целом.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_FromHallwayToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_FromHallwayToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из помещений.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_FromRoom {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_FromRoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания дымоудаления из всех помещений с низкой пожарной опасностью.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_FromRoomToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_FromRoomToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Двери шлюзов закрыты.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_GatewayClosedDoor {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_GatewayClosedDoor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания закрытых дверей шлюзов.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_GatewayClosedDoorToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_GatewayClosedDoorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Двери шлюзов открыты.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_GatewayOpenDoor {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_GatewayOpenDoor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания открытых дверей шлюзов.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_GatewayOpenDoorToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_GatewayOpenDoorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из лестничных клеток, расположенных в замкнутых помещениях коридоров.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsInsideRoom {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsInsideRoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания дымоудаления из лестничных клеток, расположенных в замкнутых помещениях коридоров.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsInsideRoomToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsInsideRoomToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет помещения лестничной клетки.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsNoRoom {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsNoRoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания наличия помещения но не указано имя помещения лестничной клетки.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsNoRoomToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsNoRoomToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из лестничных клеток с наличием в них помещений.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsRoom {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsRoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания наличия помещения с указанием имени помещения лестничной клетки.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsRoomToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsRoomToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из подземных и подвальных лестничных клеток.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsUnderground {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsUnderground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тригер для указания из подземных и подвальных лестничных клеток.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculation_StairsUndergroundToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculation_StairsUndergroundToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет дымоудаления и подпора.
        /// </summary>
        internal static string SmoveRemovalPanel_SmokeRemovalCalculationToolTip {
            get {
                return ResourceManager.GetString("SmoveRemovalPanel_SmokeRemovalCalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вентиляция и кондиционирование.
        /// </summary>
        internal static string VentilationPanel {
            get {
                return ResourceManager.GetString("VentilationPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет.
        /// </summary>
        internal static string VentilationPanel_Calculation {
            get {
                return ResourceManager.GetString("VentilationPanel_Calculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Балансировка.
        /// </summary>
        internal static string VentilationPanel_Calculation_Balancing {
            get {
                return ResourceManager.GetString("VentilationPanel_Calculation_Balancing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет и балансировка воздухораспределителей и воздушных заслонок.
        /// </summary>
        internal static string VentilationPanel_Calculation_BalancingToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_Calculation_BalancingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подбор.
        /// </summary>
        internal static string VentilationPanel_Calculation_Sizing {
            get {
                return ResourceManager.GetString("VentilationPanel_Calculation_Sizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет и определение стандарторазмеров вентиляторов и воздухораспределителей.
        /// </summary>
        internal static string VentilationPanel_Calculation_SizingToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_Calculation_SizingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчеты.
        /// </summary>
        internal static string VentilationPanel_CalculationToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_CalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оборудование.
        /// </summary>
        internal static string VentilationPanel_Equipment {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка центральная кондиционирования и вентиляции.
        /// </summary>
        internal static string VentilationPanel_Equipment_AHU {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_AHU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства установок центральной кондиционирования и вентиляции.
        /// </summary>
        internal static string VentilationPanel_Equipment_AHUToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_AHUToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздухораспределители.
        /// </summary>
        internal static string VentilationPanel_Equipment_AirTerminals {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_AirTerminals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства воздухораспределителей.
        /// </summary>
        internal static string VentilationPanel_Equipment_AirTerminalsToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_AirTerminalsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воздушные заслонки.
        /// </summary>
        internal static string VentilationPanel_Equipment_Dampers {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_Dampers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства воздушных заслонок.
        /// </summary>
        internal static string VentilationPanel_Equipment_DampersToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_DampersToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вентиляторы.
        /// </summary>
        internal static string VentilationPanel_Equipment_Fans {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_Fans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка параметров в семейства вентиляторов.
        /// </summary>
        internal static string VentilationPanel_Equipment_FansToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_Equipment_FansToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аддон обеспечивает загрузку необходимых параметров в семейства установок центральной кондиционирования и вентиляции, агрегатов приточной вентиляции, вентиляторов и воздухораспределителей. В них вычисляются необходимые данные для выполнения расчетов и подбора.
        /// </summary>
        internal static string VentilationPanel_EquipmentToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_EquipmentToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сопряжение AHU с тепловыми нагрузками.
        /// </summary>
        internal static string VentilationPanel_LoadTerminals {
            get {
                return ResourceManager.GetString("VentilationPanel_LoadTerminals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка данных об обслуживаемых AHU помещениях и их нагрузках по притоку и вытяжке.
        /// </summary>
        internal static string VentilationPanel_LoadTerminalsToolTip {
            get {
                return ResourceManager.GetString("VentilationPanel_LoadTerminalsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Системы воздушного кондиционирования.
        /// </summary>
        internal static string VRFPanel {
            get {
                return ResourceManager.GetString("VRFPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет.
        /// </summary>
        internal static string VRFPanel_Calculation {
            get {
                return ResourceManager.GetString("VRFPanel_Calculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расчет протяженности трубопроводов.
        /// </summary>
        internal static string VRFPanel_CalculationToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_CalculationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оборудование.
        /// </summary>
        internal static string VRFPanel_Equipment {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренние блоки.
        /// </summary>
        internal static string VRFPanel_Equipment_IndoorUnits {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment_IndoorUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расстановка внутренних блоков.
        /// </summary>
        internal static string VRFPanel_Equipment_IndoorUnitsToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment_IndoorUnitsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наружные блоки.
        /// </summary>
        internal static string VRFPanel_Equipment_OutdoorUnits {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment_OutdoorUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расстановка наружных блоков и расчет расстояний между ними.
        /// </summary>
        internal static string VRFPanel_Equipment_OutdoorUnitsToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment_OutdoorUnitsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рефнэты.
        /// </summary>
        internal static string VRFPanel_Equipment_Refnets {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment_Refnets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расстановка рефнэтов и выбор их типоразмеров согласно диаметра присоединяемых труб.
        /// </summary>
        internal static string VRFPanel_Equipment_RefnetsToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_Equipment_RefnetsToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аддон обеспечивает семейства расстановки внутренних и наружных блоков, а также рефнэтов с соответствующими параметрами для прямой загрузки. Аддон прокладывает склейки труб меду блоками согласно выставленной схеме компоновки и формирует файл максимальной длины для каждого блока.
        /// </summary>
        internal static string VRFPanel_EquipmentToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_EquipmentToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формирование.
        /// </summary>
        internal static string VRFPanel_OfferForming {
            get {
                return ResourceManager.GetString("VRFPanel_OfferForming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формирование файлов для каждого VRF блока.
        /// </summary>
        internal static string VRFPanel_OfferFormingToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_OfferFormingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перерасчет.
        /// </summary>
        internal static string VRFPanel_RecalculateIndoorUnits {
            get {
                return ResourceManager.GetString("VRFPanel_RecalculateIndoorUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пересчитать(запись в тип комфорта) в соответствии с системным коэф. запаса и высотой убывания холода.
        /// </summary>
        internal static string VRFPanel_RecalculateIndoorUnitsToolTip {
            get {
                return ResourceManager.GetString("VRFPanel_RecalculateIndoorUnitsToolTip", resourceCulture);
            }
        }
    }
}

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
    internal class Messages {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalroZa.Resources.Messages", typeof(Messages).Assembly);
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
        
        internal static string AboutPluginAdditionalInfo {
            get {
                return ResourceManager.GetString("AboutPluginAdditionalInfo", resourceCulture);
            }
        }
        
        internal static string AboutPluginHeader {
            get {
                return ResourceManager.GetString("AboutPluginHeader", resourceCulture);
            }
        }
        
        internal static string AboutPluginText {
            get {
                return ResourceManager.GetString("AboutPluginText", resourceCulture);
            }
        }
        
        internal static string AboutPluginTitle {
            get {
                return ResourceManager.GetString("AboutPluginTitle", resourceCulture);
            }
        }
        
        internal static string AttachingParametersEnergyAnalysis {
            get {
                return ResourceManager.GetString("AttachingParametersEnergyAnalysis", resourceCulture);
            }
        }
        
        internal static string AttachingParametersEngineeringSystems {
            get {
                return ResourceManager.GetString("AttachingParametersEngineeringSystems", resourceCulture);
            }
        }
        
        internal static string AttachingParametersEquipment {
            get {
                return ResourceManager.GetString("AttachingParametersEquipment", resourceCulture);
            }
        }
        
        internal static string AttachingParametersToProject {
            get {
                return ResourceManager.GetString("AttachingParametersToProject", resourceCulture);
            }
        }
        
        internal static string AttachingParametersVentilationSystems {
            get {
                return ResourceManager.GetString("AttachingParametersVentilationSystems", resourceCulture);
            }
        }
        
        internal static string AttachingParametersVRFSystems {
            get {
                return ResourceManager.GetString("AttachingParametersVRFSystems", resourceCulture);
            }
        }
        
        internal static string CalculationEnded {
            get {
                return ResourceManager.GetString("CalculationEnded", resourceCulture);
            }
        }
        
        internal static string CalculationResultCircularBends {
            get {
                return ResourceManager.GetString("CalculationResultCircularBends", resourceCulture);
            }
        }
        
        internal static string CalculationResultDucts {
            get {
                return ResourceManager.GetString("CalculationResultDucts", resourceCulture);
            }
        }
        
        internal static string CalculationResultFreonPipes {
            get {
                return ResourceManager.GetString("CalculationResultFreonPipes", resourceCulture);
            }
        }
        
        internal static string CalculationResultPipes {
            get {
                return ResourceManager.GetString("CalculationResultPipes", resourceCulture);
            }
        }
        
        internal static string CalculationResultReductions {
            get {
                return ResourceManager.GetString("CalculationResultReductions", resourceCulture);
            }
        }
        
        internal static string CalculationResultRefnets {
            get {
                return ResourceManager.GetString("CalculationResultRefnets", resourceCulture);
            }
        }
        
        internal static string CalculationResultRegulatingRadiators {
            get {
                return ResourceManager.GetString("CalculationResultRegulatingRadiators", resourceCulture);
            }
        }
        
        internal static string CalculationResultRegulatingTerminals {
            get {
                return ResourceManager.GetString("CalculationResultRegulatingTerminals", resourceCulture);
            }
        }
        
        internal static string CalculationResultStartRecording {
            get {
                return ResourceManager.GetString("CalculationResultStartRecording", resourceCulture);
            }
        }
        
        internal static string CalculationResultTaps {
            get {
                return ResourceManager.GetString("CalculationResultTaps", resourceCulture);
            }
        }
        
        internal static string CalculationResultTBranches {
            get {
                return ResourceManager.GetString("CalculationResultTBranches", resourceCulture);
            }
        }
        
        internal static string CalculationResultTerminals {
            get {
                return ResourceManager.GetString("CalculationResultTerminals", resourceCulture);
            }
        }
        
        internal static string CalculationResultValves {
            get {
                return ResourceManager.GetString("CalculationResultValves", resourceCulture);
            }
        }
        
        internal static string CalculationResultVRFSystem {
            get {
                return ResourceManager.GetString("CalculationResultVRFSystem", resourceCulture);
            }
        }
        
        internal static string CalculationResultXBranches {
            get {
                return ResourceManager.GetString("CalculationResultXBranches", resourceCulture);
            }
        }
        
        internal static string ChillerFancoilSystemElementSelection {
            get {
                return ResourceManager.GetString("ChillerFancoilSystemElementSelection", resourceCulture);
            }
        }
        
        internal static string CollectStep1 {
            get {
                return ResourceManager.GetString("CollectStep1", resourceCulture);
            }
        }
        
        internal static string CollectStep10 {
            get {
                return ResourceManager.GetString("CollectStep10", resourceCulture);
            }
        }
        
        internal static string CollectStep11 {
            get {
                return ResourceManager.GetString("CollectStep11", resourceCulture);
            }
        }
        
        internal static string CollectStep12 {
            get {
                return ResourceManager.GetString("CollectStep12", resourceCulture);
            }
        }
        
        internal static string CollectStep13 {
            get {
                return ResourceManager.GetString("CollectStep13", resourceCulture);
            }
        }
        
        internal static string CollectStep2 {
            get {
                return ResourceManager.GetString("CollectStep2", resourceCulture);
            }
        }
        
        internal static string CollectStep3 {
            get {
                return ResourceManager.GetString("CollectStep3", resourceCulture);
            }
        }
        
        internal static string CollectStep4 {
            get {
                return ResourceManager.GetString("CollectStep4", resourceCulture);
            }
        }
        
        internal static string CollectStep5 {
            get {
                return ResourceManager.GetString("CollectStep5", resourceCulture);
            }
        }
        
        internal static string CollectStep6 {
            get {
                return ResourceManager.GetString("CollectStep6", resourceCulture);
            }
        }
        
        internal static string CollectStep7 {
            get {
                return ResourceManager.GetString("CollectStep7", resourceCulture);
            }
        }
        
        internal static string CollectStep8 {
            get {
                return ResourceManager.GetString("CollectStep8", resourceCulture);
            }
        }
        
        internal static string CollectStep9 {
            get {
                return ResourceManager.GetString("CollectStep9", resourceCulture);
            }
        }
        
        internal static string CommonVRFParametersAreSet {
            get {
                return ResourceManager.GetString("CommonVRFParametersAreSet", resourceCulture);
            }
        }
        
        internal static string DataCollection {
            get {
                return ResourceManager.GetString("DataCollection", resourceCulture);
            }
        }
        
        internal static string EADMCreating {
            get {
                return ResourceManager.GetString("EADMCreating", resourceCulture);
            }
        }
        
        internal static string EnergyAnalisysModelCreation {
            get {
                return ResourceManager.GetString("EnergyAnalisysModelCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCollectingDoors {
            get {
                return ResourceManager.GetString("EnergyAnalysisCollectingDoors", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCollectingMainElements {
            get {
                return ResourceManager.GetString("EnergyAnalysisCollectingMainElements", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCollectingWindows {
            get {
                return ResourceManager.GetString("EnergyAnalysisCollectingWindows", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisContourUndefinedCouldNotRetrieveBoundaries {
            get {
                return ResourceManager.GetString("EnergyAnalysisContourUndefinedCouldNotRetrieveBoundaries", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCouldNotDefineRoomContour {
            get {
                return ResourceManager.GetString("EnergyAnalysisCouldNotDefineRoomContour", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCouldNotDefineRoomContourWallCheck {
            get {
                return ResourceManager.GetString("EnergyAnalysisCouldNotDefineRoomContourWallCheck", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisDefinePairedBoundaries {
            get {
                return ResourceManager.GetString("EnergyAnalysisDefinePairedBoundaries", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisFloorsRecognition {
            get {
                return ResourceManager.GetString("EnergyAnalysisFloorsRecognition", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisModelIsCollected {
            get {
                return ResourceManager.GetString("EnergyAnalysisModelIsCollected", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisModelLevelCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysisModelLevelCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisModelSettingsAreSet {
            get {
                return ResourceManager.GetString("EnergyAnalysisModelSettingsAreSet", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisModelSettingsNotSet {
            get {
                return ResourceManager.GetString("EnergyAnalysisModelSettingsNotSet", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisNoFloorSelected {
            get {
                return ResourceManager.GetString("EnergyAnalysisNoFloorSelected", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisNonPairedSurfacesCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysisNonPairedSurfacesCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisNoSectionSelected {
            get {
                return ResourceManager.GetString("EnergyAnalysisNoSectionSelected", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOpeningsCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysisOpeningsCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOutermostContourTaskDialogContent {
            get {
                return ResourceManager.GetString("EnergyAnalysisOutermostContourTaskDialogContent", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOutermostContourTaskDialogDontShowContour {
            get {
                return ResourceManager.GetString("EnergyAnalysisOutermostContourTaskDialogDontShowContour", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOutermostContourTaskDialogInsturction {
            get {
                return ResourceManager.GetString("EnergyAnalysisOutermostContourTaskDialogInsturction", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOutermostContourTaskDialogShowContour {
            get {
                return ResourceManager.GetString("EnergyAnalysisOutermostContourTaskDialogShowContour", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOutermostContourTaskDialogShowContourTip {
            get {
                return ResourceManager.GetString("EnergyAnalysisOutermostContourTaskDialogShowContourTip", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisOutermostContourTaskDialogTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisOutermostContourTaskDialogTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisPairedSurfacesCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysisPairedSurfacesCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisRadiatorsCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysisRadiatorsCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisRoomContourIncorrect {
            get {
                return ResourceManager.GetString("EnergyAnalysisRoomContourIncorrect", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisRunDataCollection {
            get {
                return ResourceManager.GetString("EnergyAnalysisRunDataCollection", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSlabsCreation {
            get {
                return ResourceManager.GetString("EnergyAnalysisSlabsCreation", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSplittingBoundariesByBoundingElements {
            get {
                return ResourceManager.GetString("EnergyAnalysisSplittingBoundariesByBoundingElements", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSurfacesOptimization {
            get {
                return ResourceManager.GetString("EnergyAnalysisSurfacesOptimization", resourceCulture);
            }
        }
        
        internal static string EquipmentImport {
            get {
                return ResourceManager.GetString("EquipmentImport", resourceCulture);
            }
        }
        
        internal static string EquipmentImportIsOverMessage {
            get {
                return ResourceManager.GetString("EquipmentImportIsOverMessage", resourceCulture);
            }
        }
        
        internal static string EquipmentImportIsOverTitle {
            get {
                return ResourceManager.GetString("EquipmentImportIsOverTitle", resourceCulture);
            }
        }
        
        internal static string HeatingLoadCalculationResultExplanation {
            get {
                return ResourceManager.GetString("HeatingLoadCalculationResultExplanation", resourceCulture);
            }
        }
        
        internal static string HeatingLoadCalculationResultHeader {
            get {
                return ResourceManager.GetString("HeatingLoadCalculationResultHeader", resourceCulture);
            }
        }
        
        internal static string HeatingLoadCalculationResultTitle {
            get {
                return ResourceManager.GetString("HeatingLoadCalculationResultTitle", resourceCulture);
            }
        }
        
        internal static string HeatingLoadConstructionTypesCollection {
            get {
                return ResourceManager.GetString("HeatingLoadConstructionTypesCollection", resourceCulture);
            }
        }
        
        internal static string HeatingLoadDataExport {
            get {
                return ResourceManager.GetString("HeatingLoadDataExport", resourceCulture);
            }
        }
        
        internal static string HeatingLoadDataExportResult {
            get {
                return ResourceManager.GetString("HeatingLoadDataExportResult", resourceCulture);
            }
        }
        
        internal static string HeatingLoadLevelsCollection {
            get {
                return ResourceManager.GetString("HeatingLoadLevelsCollection", resourceCulture);
            }
        }
        
        internal static string HeatingLoadRadiatorsCollection {
            get {
                return ResourceManager.GetString("HeatingLoadRadiatorsCollection", resourceCulture);
            }
        }
        
        internal static string HeatingLoadSpacesCollection {
            get {
                return ResourceManager.GetString("HeatingLoadSpacesCollection", resourceCulture);
            }
        }
        
        internal static string HeatingLoadSurfacesCollection {
            get {
                return ResourceManager.GetString("HeatingLoadSurfacesCollection", resourceCulture);
            }
        }
        
        internal static string HydraulicSystemElementSelection {
            get {
                return ResourceManager.GetString("HydraulicSystemElementSelection", resourceCulture);
            }
        }
        
        internal static string ModelAlreadyContainsEADM {
            get {
                return ResourceManager.GetString("ModelAlreadyContainsEADM", resourceCulture);
            }
        }
        
        internal static string ModelAlreadyContainsEADMDescription {
            get {
                return ResourceManager.GetString("ModelAlreadyContainsEADMDescription", resourceCulture);
            }
        }
        
        internal static string ParametersHasBeenBindedMessage {
            get {
                return ResourceManager.GetString("ParametersHasBeenBindedMessage", resourceCulture);
            }
        }
        
        internal static string ParametersHasBeenBindedTitle {
            get {
                return ResourceManager.GetString("ParametersHasBeenBindedTitle", resourceCulture);
            }
        }
        
        internal static string SelectCompensationSystemElement {
            get {
                return ResourceManager.GetString("SelectCompensationSystemElement", resourceCulture);
            }
        }
        
        internal static string SelectOverpressureSystemElement {
            get {
                return ResourceManager.GetString("SelectOverpressureSystemElement", resourceCulture);
            }
        }
        
        internal static string SelectSmokeExhaustSystemElement {
            get {
                return ResourceManager.GetString("SelectSmokeExhaustSystemElement", resourceCulture);
            }
        }
        
        internal static string SelectVentilationSystemForCalculation {
            get {
                return ResourceManager.GetString("SelectVentilationSystemForCalculation", resourceCulture);
            }
        }
        
        internal static string ServerSendingData {
            get {
                return ResourceManager.GetString("ServerSendingData", resourceCulture);
            }
        }
        
        internal static string SmokeExhaustSystemParamtersCalculationEnded {
            get {
                return ResourceManager.GetString("SmokeExhaustSystemParamtersCalculationEnded", resourceCulture);
            }
        }
        
        internal static string SpaceCreationAR {
            get {
                return ResourceManager.GetString("SpaceCreationAR", resourceCulture);
            }
        }
        
        internal static string SpaceCreationARConnection {
            get {
                return ResourceManager.GetString("SpaceCreationARConnection", resourceCulture);
            }
        }
        
        internal static string SpaceCreationARSelection {
            get {
                return ResourceManager.GetString("SpaceCreationARSelection", resourceCulture);
            }
        }
        
        internal static string SpaceCreationBoundingError {
            get {
                return ResourceManager.GetString("SpaceCreationBoundingError", resourceCulture);
            }
        }
        
        internal static string SpaceCreationByRooms {
            get {
                return ResourceManager.GetString("SpaceCreationByRooms", resourceCulture);
            }
        }
        
        internal static string SpaceCreationByTypicalFloorsComplete {
            get {
                return ResourceManager.GetString("SpaceCreationByTypicalFloorsComplete", resourceCulture);
            }
        }
        
        internal static string SpaceCreationCombiningSpacesIntoGroups {
            get {
                return ResourceManager.GetString("SpaceCreationCombiningSpacesIntoGroups", resourceCulture);
            }
        }
        
        internal static string SpaceCreationConnectionError {
            get {
                return ResourceManager.GetString("SpaceCreationConnectionError", resourceCulture);
            }
        }
        
        internal static string SpaceCreationCouldNotCreateSpaceByTheRoom {
            get {
                return ResourceManager.GetString("SpaceCreationCouldNotCreateSpaceByTheRoom", resourceCulture);
            }
        }
        
        internal static string SpaceCreationCouldNotSetSpacesGroup {
            get {
                return ResourceManager.GetString("SpaceCreationCouldNotSetSpacesGroup", resourceCulture);
            }
        }
        
        internal static string SpaceCreationCouldNotSetSpacesGroupTitle {
            get {
                return ResourceManager.GetString("SpaceCreationCouldNotSetSpacesGroupTitle", resourceCulture);
            }
        }
        
        internal static string SpaceCreationCouldNotSetUpperLevel {
            get {
                return ResourceManager.GetString("SpaceCreationCouldNotSetUpperLevel", resourceCulture);
            }
        }
        
        internal static string SpaceCreationDeletingRedundantSpaces {
            get {
                return ResourceManager.GetString("SpaceCreationDeletingRedundantSpaces", resourceCulture);
            }
        }
        
        internal static string SpaceCreationElementIsNotRoom {
            get {
                return ResourceManager.GetString("SpaceCreationElementIsNotRoom", resourceCulture);
            }
        }
        
        internal static string SpaceCreationFamilyError {
            get {
                return ResourceManager.GetString("SpaceCreationFamilyError", resourceCulture);
            }
        }
        
        internal static string SpaceCreationFixingSpacesNames {
            get {
                return ResourceManager.GetString("SpaceCreationFixingSpacesNames", resourceCulture);
            }
        }
        
        internal static string SpaceCreationIncorrectRoomBoundingParameters {
            get {
                return ResourceManager.GetString("SpaceCreationIncorrectRoomBoundingParameters", resourceCulture);
            }
        }
        
        internal static string SpaceCreationInEnclosedContours {
            get {
                return ResourceManager.GetString("SpaceCreationInEnclosedContours", resourceCulture);
            }
        }
        
        internal static string SpaceCreationLinkedError {
            get {
                return ResourceManager.GetString("SpaceCreationLinkedError", resourceCulture);
            }
        }
        
        internal static string SpaceCreationMessage {
            get {
                return ResourceManager.GetString("SpaceCreationMessage", resourceCulture);
            }
        }
        
        internal static string SpaceCreationNoRoomsInDocument {
            get {
                return ResourceManager.GetString("SpaceCreationNoRoomsInDocument", resourceCulture);
            }
        }
        
        internal static string SpaceCreationNoRoomsInPhase {
            get {
                return ResourceManager.GetString("SpaceCreationNoRoomsInPhase", resourceCulture);
            }
        }
        
        internal static string SpaceCreationResult {
            get {
                return ResourceManager.GetString("SpaceCreationResult", resourceCulture);
            }
        }
        
        internal static string SpaceCreationRoomIsNotLocated {
            get {
                return ResourceManager.GetString("SpaceCreationRoomIsNotLocated", resourceCulture);
            }
        }
        
        internal static string SpaceCreationRoomIsRedundant {
            get {
                return ResourceManager.GetString("SpaceCreationRoomIsRedundant", resourceCulture);
            }
        }
        
        internal static string SpaceCreationRoomsError {
            get {
                return ResourceManager.GetString("SpaceCreationRoomsError", resourceCulture);
            }
        }
        
        internal static string SpaceCreationSavingResult {
            get {
                return ResourceManager.GetString("SpaceCreationSavingResult", resourceCulture);
            }
        }
        
        internal static string SpaceCreationSpaceAlreadyExists {
            get {
                return ResourceManager.GetString("SpaceCreationSpaceAlreadyExists", resourceCulture);
            }
        }
        
        internal static string SpaceCreationSpacesCreatedByContours {
            get {
                return ResourceManager.GetString("SpaceCreationSpacesCreatedByContours", resourceCulture);
            }
        }
        
        internal static string SpaceCreationSpacesCreatedByRooms {
            get {
                return ResourceManager.GetString("SpaceCreationSpacesCreatedByRooms", resourceCulture);
            }
        }
        
        internal static string SpaceCreationWentWrong {
            get {
                return ResourceManager.GetString("SpaceCreationWentWrong", resourceCulture);
            }
        }
        
        internal static string SystemSelectionForCalculationTitle {
            get {
                return ResourceManager.GetString("SystemSelectionForCalculationTitle", resourceCulture);
            }
        }
        
        internal static string VRFSystemCalculated {
            get {
                return ResourceManager.GetString("VRFSystemCalculated", resourceCulture);
            }
        }
        
        internal static string VRFSystemSelection {
            get {
                return ResourceManager.GetString("VRFSystemSelection", resourceCulture);
            }
        }
        
        internal static string VRFSystemSelectionTitle {
            get {
                return ResourceManager.GetString("VRFSystemSelectionTitle", resourceCulture);
            }
        }
        
        internal static string WarningWindowSpaceCreationCompletedTitle {
            get {
                return ResourceManager.GetString("WarningWindowSpaceCreationCompletedTitle", resourceCulture);
            }
        }
        
        internal static string WarningWindowUnionSpacesCompleted {
            get {
                return ResourceManager.GetString("WarningWindowUnionSpacesCompleted", resourceCulture);
            }
        }
        
        internal static string WarningWindowUnionSpacesCompletedTitle {
            get {
                return ResourceManager.GetString("WarningWindowUnionSpacesCompletedTitle", resourceCulture);
            }
        }
        
        internal static string WarningWindowWarningsAppearedTitle {
            get {
                return ResourceManager.GetString("WarningWindowWarningsAppearedTitle", resourceCulture);
            }
        }
    }
}

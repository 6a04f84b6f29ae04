namespace ZalroZa.Resources.Dalnotix {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Labels {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Labels() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalroZa.Resources.Labels", typeof(Labels).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BondingBoxHorizontalBoundLabel {
            get {
                return ResourceManager.GetString("BondingBoxHorizontalBoundLabel", resourceCulture);
            }
        }
        
        internal static string BoundingBoxBottomLevel {
            get {
                return ResourceManager.GetString("BoundingBoxBottomLevel", resourceCulture);
            }
        }
        
        internal static string BoundingBoxHoriziontalBoundNotSet {
            get {
                return ResourceManager.GetString("BoundingBoxHoriziontalBoundNotSet", resourceCulture);
            }
        }
        
        internal static string BoundingBoxHorizontalBounds {
            get {
                return ResourceManager.GetString("BoundingBoxHorizontalBounds", resourceCulture);
            }
        }
        
        internal static string BoundingBoxLevelsNotSet {
            get {
                return ResourceManager.GetString("BoundingBoxLevelsNotSet", resourceCulture);
            }
        }
        
        internal static string BoundingBoxNotSet {
            get {
                return ResourceManager.GetString("BoundingBoxNotSet", resourceCulture);
            }
        }
        
        internal static string BoundingBoxSettingsTitle {
            get {
                return ResourceManager.GetString("BoundingBoxSettingsTitle", resourceCulture);
            }
        }
        
        internal static string BoundingBoxSettingsValid {
            get {
                return ResourceManager.GetString("BoundingBoxSettingsValid", resourceCulture);
            }
        }
        
        internal static string BoundingBoxTopLevel {
            get {
                return ResourceManager.GetString("BoundingBoxTopLevel", resourceCulture);
            }
        }
        
        internal static string BoundingBoxVerticalBounds {
            get {
                return ResourceManager.GetString("BoundingBoxVerticalBounds", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_Collect_By_Rooms {
            get {
                return ResourceManager.GetString("EnergyAnalysis_Collect_By_Rooms", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_Collect_By_Spaces {
            get {
                return ResourceManager.GetString("EnergyAnalysis_Collect_By_Spaces", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_EmptyConstructionSlab {
            get {
                return ResourceManager.GetString("EnergyAnalysis_EmptyConstructionSlab", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_EmptyConstructionWall {
            get {
                return ResourceManager.GetString("EnergyAnalysis_EmptyConstructionWall", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_OtherSideType_Outdoors {
            get {
                return ResourceManager.GetString("EnergyAnalysis_OtherSideType_Outdoors", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_OtherSideType_Underground {
            get {
                return ResourceManager.GetString("EnergyAnalysis_OtherSideType_Underground", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysis_SeparationLine {
            get {
                return ResourceManager.GetString("EnergyAnalysis_SeparationLine", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisAllLevelsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisAllLevelsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisBaseLevelsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisBaseLevelsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCreateModelByRoomsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisCreateModelByRoomsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCreateModelBySpacesTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisCreateModelBySpacesTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCreateRadiators {
            get {
                return ResourceManager.GetString("EnergyAnalysisCreateRadiators", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCreateSpacesOnSlabLevels {
            get {
                return ResourceManager.GetString("EnergyAnalysisCreateSpacesOnSlabLevels", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCreationLevelsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisCreationLevelsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisCreationTypeTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisCreationTypeTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisDoNotCollectElementsOtherPhasesTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisDoNotCollectElementsOtherPhasesTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisDoNotSplitVerticalSurfacesByZones {
            get {
                return ResourceManager.GetString("EnergyAnalysisDoNotSplitVerticalSurfacesByZones", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisFamiliesToShowDialog {
            get {
                return ResourceManager.GetString("EnergyAnalysisFamiliesToShowDialog", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisFamiliesToShowToolTip {
            get {
                return ResourceManager.GetString("EnergyAnalysisFamiliesToShowToolTip", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisGroundLevelTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisGroundLevelTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisLevelsButton {
            get {
                return ResourceManager.GetString("EnergyAnalysisLevelsButton", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisLoadsCalculationResultExport {
            get {
                return ResourceManager.GetString("EnergyAnalysisLoadsCalculationResultExport", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisMaxWallWidthTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisMaxWallWidthTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisPassMiddleBaseLevelsBox {
            get {
                return ResourceManager.GetString("EnergyAnalysisPassMiddleBaseLevelsBox", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisPhaseNotSelected {
            get {
                return ResourceManager.GetString("EnergyAnalysisPhaseNotSelected", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisPhaseSelectionWindowTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisPhaseSelectionWindowTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisPhaseTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisPhaseTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisPlinthLevelTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisPlinthLevelTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSectionsButton {
            get {
                return ResourceManager.GetString("EnergyAnalysisSectionsButton", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSectionsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisSectionsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSelectedLevelsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisSelectedLevelsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSelectionLevelsWindowTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisSelectionLevelsWindowTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSelectionTypicalLevelsWindowTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisSelectionTypicalLevelsWindowTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSettingsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisSettingsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisSummerTempTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisSummerTempTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisTCShaft {
            get {
                return ResourceManager.GetString("EnergyAnalysisTCShaft", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisTypicalLevelsButton {
            get {
                return ResourceManager.GetString("EnergyAnalysisTypicalLevelsButton", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisTypicalLevelsTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisTypicalLevelsTitle", resourceCulture);
            }
        }
        
        internal static string EnergyAnalysisWinterTempTitle {
            get {
                return ResourceManager.GetString("EnergyAnalysisWinterTempTitle", resourceCulture);
            }
        }
        
        internal static string HydraulicSettingsMaxDiameter {
            get {
                return ResourceManager.GetString("HydraulicSettingsMaxDiameter", resourceCulture);
            }
        }
        
        internal static string HydraulicSettingsMaxSpecificPressureDrop {
            get {
                return ResourceManager.GetString("HydraulicSettingsMaxSpecificPressureDrop", resourceCulture);
            }
        }
        
        internal static string HydraulicSettingsMaxVelocity {
            get {
                return ResourceManager.GetString("HydraulicSettingsMaxVelocity", resourceCulture);
            }
        }
        
        internal static string HydraulicSystemsCalculationSettings {
            get {
                return ResourceManager.GetString("HydraulicSystemsCalculationSettings", resourceCulture);
            }
        }
        
        internal static string VRFCoolingTitle {
            get {
                return ResourceManager.GetString("VRFCoolingTitle", resourceCulture);
            }
        }
        
        internal static string VRFDryBulbTitle {
            get {
                return ResourceManager.GetString("VRFDryBulbTitle", resourceCulture);
            }
        }
        
        internal static string VRFHeatingTitle {
            get {
                return ResourceManager.GetString("VRFHeatingTitle", resourceCulture);
            }
        }
        
        internal static string VRFHumidityTitle {
            get {
                return ResourceManager.GetString("VRFHumidityTitle", resourceCulture);
            }
        }
        
        internal static string VRFInsideRoomTitle {
            get {
                return ResourceManager.GetString("VRFInsideRoomTitle", resourceCulture);
            }
        }
        
        internal static string VRFOutsideRoomTitle {
            get {
                return ResourceManager.GetString("VRFOutsideRoomTitle", resourceCulture);
            }
        }
        
        internal static string VRFSettingsWindow {
            get {
                return ResourceManager.GetString("VRFSettingsWindow", resourceCulture);
            }
        }
        
        internal static string VRFWetBulbTitle {
            get {
                return ResourceManager.GetString("VRFWetBulbTitle", resourceCulture);
            }
        }
        
        internal static string WindowAddButton {
            get {
                return ResourceManager.GetString("WindowAddButton", resourceCulture);
            }
        }
        
        internal static string WindowAllButton {
            get {
                return ResourceManager.GetString("WindowAllButton", resourceCulture);
            }
        }
        
        internal static string WindowCancelButton {
            get {
                return ResourceManager.GetString("WindowCancelButton", resourceCulture);
            }
        }
        
        internal static string WindowClearButton {
            get {
                return ResourceManager.GetString("WindowClearButton", resourceCulture);
            }
        }
        
        internal static string WindowCloseButton {
            get {
                return ResourceManager.GetString("WindowCloseButton", resourceCulture);
            }
        }
        
        internal static string WindowContinueButton {
            get {
                return ResourceManager.GetString("WindowContinueButton", resourceCulture);
            }
        }
        
        internal static string WindowDeleteButton {
            get {
                return ResourceManager.GetString("WindowDeleteButton", resourceCulture);
            }
        }
        
        internal static string WindowEditButton {
            get {
                return ResourceManager.GetString("WindowEditButton", resourceCulture);
            }
        }
        
        internal static string WindowNoOneButton {
            get {
                return ResourceManager.GetString("WindowNoOneButton", resourceCulture);
            }
        }
        
        internal static string WindowNotSelected {
            get {
                return ResourceManager.GetString("WindowNotSelected", resourceCulture);
            }
        }
        
        internal static string WindowOKButton {
            get {
                return ResourceManager.GetString("WindowOKButton", resourceCulture);
            }
        }
        
        internal static string WindowSelectButton {
            get {
                return ResourceManager.GetString("WindowSelectButton", resourceCulture);
            }
        }
    }
}

// Stand-in for the CAD host's API type SpecTypeId.
namespace Autodesk.Revit.DB
{
    /// <summary>The data types of parameter values.</summary>
    public static class SpecTypeId
    {
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec:spec.float-2.0.0");
        public static ForgeTypeId Length { get; } = Aec("length");
        public static ForgeTypeId Area { get; } = Aec("area");
        public static ForgeTypeId Volume { get; } = Aec("volume");
        public static ForgeTypeId CrackWidth { get; } = Aec("crackWidth");
        public static ForgeTypeId WireDiameter { get; } = Aec("wireDiameter");
        public static ForgeTypeId CableTraySize { get; } = Aec("cableTraySize");
        public static ForgeTypeId ConduitSize { get; } = Aec("conduitSize");
        public static ForgeTypeId DuctSize { get; } = Aec("ductSize");
        public static ForgeTypeId PipingRoughness { get; } = Aec("pipingRoughness");
        public static ForgeTypeId PipeSize { get; } = Aec("pipeSize");
        public static ForgeTypeId PipeDimension { get; } = Aec("pipeDimension");
        public static ForgeTypeId PipeInsulationThickness { get; } = Aec("pipeInsulationThickness");
        public static ForgeTypeId SectionDimension { get; } = Aec("sectionDimension");
        public static ForgeTypeId BarDiameter { get; } = Aec("barDiameter");
        public static ForgeTypeId DecimalSheetLength { get; } = Aec("decimalSheetLength");
        public static ForgeTypeId ReinforcementLength { get; } = Aec("reinforcementLength");
        public static ForgeTypeId HvacRoughness { get; } = Aec("hvacRoughness");
        public static ForgeTypeId DuctInsulationThickness { get; } = Aec("ductInsulationThickness");
        public static ForgeTypeId DuctLiningThickness { get; } = Aec("ductLiningThickness");
        public static ForgeTypeId SectionProperty { get; } = Aec("sectionProperty");
        public static ForgeTypeId ReinforcementArea { get; } = Aec("reinforcementArea");
        public static ForgeTypeId SectionArea { get; } = Aec("sectionArea");
        public static ForgeTypeId PipingVolume { get; } = Aec("pipingVolume");
        public static ForgeTypeId ReinforcementVolume { get; } = Aec("reinforcementVolume");
        public static ForgeTypeId SectionModulus { get; } = Aec("sectionModulus");

        private static ForgeTypeId Aec(string name) => new ForgeTypeId("autodesk.spec.aec:" + name + "-2.0.0");
    }
}

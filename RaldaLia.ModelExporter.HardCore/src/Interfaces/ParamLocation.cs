/*
 * Places a parameter on the element, its type, host, assembly, cloud or a calculation; Invalid is
 * -1 and the other locations run from 0 to 7.
 */
namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    public enum ParamLocation
    {
        Invalid = -1,
        Instance = 0,
        Type = 1,
        Host = 2,
        HostInstance = 3,
        HostType = 4,
        Assembly = 5,
        InfiniCloud = 6,
        Calculated = 7,
        // The names the Revit core (014) gives the same locations.
        ElementType = Type,
        HostCategroyCommon = Host,
        HostCategroyType = HostType,
        AssemblyInstance = Assembly
    }
}

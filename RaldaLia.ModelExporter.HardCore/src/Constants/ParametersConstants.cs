using System.Collections.Generic;

namespace RaldaLia.ModelExporter.HardCore.Constants
{
    public static class ParametersConstants
    {
        /// <summary>
        /// The value of a column the element has no parameter for.
        /// </summary>
        public const string NoParam = "";

        /// <summary>
        /// The raw value of a parameter that holds no value.
        /// </summary>
        public const string EmptyValue = null;

        /// <summary>
        /// The calculated parameters (the names CalculatedParams knows), each with the name it is
        /// exported under.
        /// </summary>
        public static readonly Dictionary<string, string> All = new Dictionary<string, string>
        {
            { "Level", "Level" },
            { "Department", "Department" },
            { "Room Type", "Room Type" },
            { "Room Name", "Room Name" },
            { "Room Number", "Room Number" },
            { "Space Name", "Space Name" },
            { "Space Number", "Space Number" },
            { "Zone Name", "Zone Name" },
            { "Coordinate_X", "Coordinate_X" },
            { "Coordinate_Y", "Coordinate_Y" },
            { "Coordinate_Z", "Coordinate_Z" },
        };

        /// <summary>
        /// Shared wood-framing parameters, each with the name it is exported under; the repo
        /// names none.
        /// </summary>
        public static readonly Dictionary<string, string> WoodFaraming = new Dictionary<string, string>();
    }
}

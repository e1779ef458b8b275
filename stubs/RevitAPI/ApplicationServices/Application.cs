// Stand-in for the CAD host's API type Application.
using System;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionNumber { get; } = "2024";
        public string VersionName { get; } = "2024";
        /// <summary>The user signed in to the host's online services; nobody here.</summary>
        public string LoginUserId { get; } = string.Empty;
        public LanguageType Language { get; } = LanguageType.English_USA;
        public Creation.Application Create { get; } = new Creation.Application();
        public DB.DocumentSet Documents { get; } = new DB.DocumentSet();
        public ProductType Product => ProductType.Unknown;

        /// <summary>The shared-parameter file in use; opening it reads it (null when it does not exist).</summary>
        public string SharedParametersFilename { get; set; }
        public DB.DefinitionFile OpenSharedParameterFile() => System.IO.File.Exists(SharedParametersFilename) ? new DB.DefinitionFile(SharedParametersFilename) : null;

        /// <summary>The add-in whose command runs now; the host's own id here.</summary>
        public DB.AddInId ActiveAddInId { get; } = new DB.AddInId(Guid.Empty);
    }
}

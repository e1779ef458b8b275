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

        /// <summary>Documents are neither closed nor saved by the stand-in host: never raised.</summary>
        public event EventHandler<DB.Events.DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DB.Events.DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DB.Events.DocumentSavedAsEventArgs> DocumentSavedAs;

        /// <summary>Opens the file (which must exist) as an empty document of its path: its content is the host's.</summary>
        public DB.Document OpenDocumentFile(string filename)
        {
            if (!System.IO.File.Exists(filename))
                throw new System.IO.FileNotFoundException("No such file.", filename);
            return new DB.Document(this, filename);
        }
        public ProductType Product => ProductType.Unknown;

        /// <summary>The shared-parameter file in use; opening it reads it (null when it does not exist).</summary>
        public string SharedParametersFilename { get; set; }
        public DB.DefinitionFile OpenSharedParameterFile() => System.IO.File.Exists(SharedParametersFilename) ? new DB.DefinitionFile(SharedParametersFilename) : null;

        /// <summary>The add-in whose command runs now; the host's own id here.</summary>
        public DB.AddInId ActiveAddInId { get; } = new DB.AddInId(Guid.Empty);
    }
}

// The handler tests call the handlers the commands reach (internal, behind the licence gate).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tallenex.SmartBrowser.Handlers.Tests")]

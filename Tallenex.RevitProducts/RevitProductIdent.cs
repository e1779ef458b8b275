namespace Tallenex.RevitProducts
{
    /// <summary>
    /// Names one version of the host. Two idents are equal when their versions are, so lists of
    /// idents read back from a file still match the products found on the machine.
    /// </summary>
    public class RevitProductIdent
    {
        /// <summary>The host's version, as it names its registry key and add-in folder ("2020").</summary>
        public string Version { get; set; }

        /// <summary>XmlSerializer needs this public parameterless constructor.</summary>
        public RevitProductIdent()
        {
        }

        public RevitProductIdent(string version)
        {
            Version = version;
        }

        public override bool Equals(object obj)
        {
            RevitProductIdent other = obj as RevitProductIdent;
            return other != null && other.Version == Version;
        }

        public override int GetHashCode()
        {
            return Version == null ? 0 : Version.GetHashCode();
        }

        public override string ToString()
        {
            return Version;
        }
    }
}

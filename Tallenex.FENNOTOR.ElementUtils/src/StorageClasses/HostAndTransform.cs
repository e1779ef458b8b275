/*
 * Pairs a host object with an optional transform, which stays null when the constructor is given
 * none.
 */
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.ElementUtils.StorageClasses
{
    public class HostAndTransform
    {
        public HostObject Host { get; set; }

        public Transform T { get; set; }

        public HostAndTransform(HostObject host, Transform t = null)
        {
            this.Host = host;
            this.T = t;
        }
    }
}

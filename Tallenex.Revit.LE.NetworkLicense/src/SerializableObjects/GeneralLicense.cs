using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.NetworkLicense.SerializableObjects
{
    /// <summary>
    /// The general licence file on the share: the packages it is for, its seats and its validity.
    /// </summary>
    public class GeneralLicense
    {
        public List<UserLicence> UserLicenses { get; set; }

        public List<Tallenex.Products.Package> Packages { get; set; }

        public DateTime DATECREATED { get; set; }

        public DateTime LASTRUNDATE { get; set; }

        public DateTime DayValidUntil { get; set; }
    }
}

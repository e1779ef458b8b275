/*
 * Keeps per-wall-type join settings, a gap distance and a join flag, in a list keyed by the pair
 * of type name and family name. Entries come from two sources. A filled record overwrites a
 * matching entry in place. A Revit type element reuses a matching entry or appends a default one
 * with joins allowed and a zero gap. Wall lookups read the wall type's name and family-name
 * parameter, and fall back to a caller default gap or to allowing joins when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.BID.WallJoins.Configuration
{
    /// <summary>
    /// One wall type's settings; only TypeName and TypeFamilyName are used to find it, while
    /// ElementId and UniqueId are just stored and copied.
    /// </summary>
    public class WallTypeGapInformation
    {
        private int _elementId;
        public int ElementId
        {
            get { return _elementId; }
            set { _elementId = value; }
        }

        private string _uniqueId;
        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        private string _typeName;
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        private string _typeFamilyName;
        public string TypeFamilyName
        {
            get { return _typeFamilyName; }
            set { _typeFamilyName = value; }
        }

        private double _gapDistance;
        public double GapDistance
        {
            get { return _gapDistance; }
            set { _gapDistance = value; }
        }


        private bool _allowJoins;
        public bool AllowJoins
        {
            get { return _allowJoins; }
            set { _allowJoins = value; }
        }

    }


    public class WallTypesXmlInformation
    {
        /// <summary>
        /// Public and replaceable, even with null, so each method checks it; either AddUpdateType
        /// overload rebuilds a null list with one item.
        /// </summary>
        public List<WallTypeGapInformation> _wallTypes;
        
        /// <summary>
        /// Returned by GetIfUnjoinIsAllowed when no entry matches or the lookup throws.
        /// </summary>
        const bool _defaultIfUnjoinAllowed = true;

        public WallTypesXmlInformation() 
        {
            _wallTypes = new List<WallTypeGapInformation>();
        }

        /// <summary>
        /// Matches on type name alone and takes the first hit, so the same type name under two
        /// families returns the earlier entry. Any exception during the scan, such as from an entry
        /// whose TypeName is null, is caught and gives null.
        /// </summary>
        public WallTypeGapInformation GetTypeInformation(string typeName)
		{
			if (this._wallTypes != null)
			{
				WallTypeGapInformation result = null;
				try
				{
					result = this._wallTypes.Where((WallTypeGapInformation x) => x.TypeName.Equals(typeName)).FirstOrDefault<WallTypeGapInformation>();
				}
				catch{}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Both names must match with case-sensitive Equals; this pair is the key used by IsInList,
		/// AddUpdateType and the wall lookups.
		/// </summary>
		public WallTypeGapInformation GetTypeInformation(string typeName,string familyName)
		{
			if (this._wallTypes != null)
			{
				WallTypeGapInformation result = null;
				try
				{
					result = this._wallTypes.Where((WallTypeGapInformation x) =>
                        (x.TypeName.Equals(typeName) && x.TypeFamilyName.Equals(familyName))).FirstOrDefault<WallTypeGapInformation>();
				}
				catch{}
				return result;
			}
			return null;
		}

        /// <summary>
        /// A match is updated by copying into the existing object, so holders of that entry see the
        /// new values; otherwise the passed object itself is appended.
        /// </summary>
        public void AddUpdateType(WallTypeGapInformation gapInfo)
        {
            if (_wallTypes != null)
            {
                if (IsInList(gapInfo))
                {
                    WallTypeGapInformation oldType = GetTypeInformation(gapInfo.TypeName, gapInfo.TypeFamilyName);
                    Update(gapInfo, oldType);
                }
                else
                {
                    _wallTypes.Add(gapInfo);
                }
            }
            else
            {
                _wallTypes = new List<WallTypeGapInformation> { gapInfo };
            }
        }

        /// <summary>
        /// An existing match is returned untouched, keeping its stored gap and flag; only unknown
        /// types get defaults. Null is returned, with nothing added, when either name parameter is
        /// missing.
        /// </summary>
        public WallTypeGapInformation AddUpdateType(Element e)
        {
            if (_wallTypes != null)
            {
                Parameter wallTypeNameParam = e.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME);
                Parameter wallTypeFamilyParam = e.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);

                if (wallTypeNameParam != null && wallTypeFamilyParam != null)
                {
                    WallTypeGapInformation typeInfo = GetTypeInformation(wallTypeNameParam.AsString(),
                        wallTypeFamilyParam.AsString());

                    if (typeInfo == null)
                    {
                        typeInfo = FromElement(e);
                        _wallTypes.Add(typeInfo);
                    }

                    return typeInfo;
                }
                return null;
            }
            
            // This path skips the parameter check above, so the new entry's names may stay null.
            WallTypeGapInformation gapInfo = FromElement(e);
            _wallTypes = new List<WallTypeGapInformation>{gapInfo};
            return gapInfo;
            
        }

        /// <summary>
        /// Fields are set in order inside one try, so a missing name parameter leaves the id,
        /// UniqueId, zero gap and AllowJoins already set and the names null.
        /// </summary>
        private WallTypeGapInformation FromElement(Element e)
        {
            WallTypeGapInformation gapInfo = new WallTypeGapInformation();
            try
            {
                gapInfo.AllowJoins = true;

                gapInfo.ElementId = e.Id.IntegerValue;
                gapInfo.UniqueId = e.UniqueId;
                gapInfo.GapDistance = 0.0;
                gapInfo.TypeName = e.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME).AsString();
                gapInfo.TypeFamilyName = e.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
            }
            catch { }
            return gapInfo;
        }

        private void Update(WallTypeGapInformation newInfo, WallTypeGapInformation oldInfo)
        {
            oldInfo.AllowJoins = newInfo.AllowJoins;
            oldInfo.ElementId = newInfo.ElementId;
            oldInfo.GapDistance = newInfo.GapDistance;
            oldInfo.TypeFamilyName = newInfo.TypeFamilyName;
            oldInfo.TypeName = newInfo.TypeName;
            oldInfo.UniqueId = newInfo.UniqueId;
        }

        /// <summary>
        /// False for a null argument, a null list or an exception while comparing.
        /// </summary>
        public bool IsInList(WallTypeGapInformation gapInfo)
        {
            bool result;
            if (gapInfo != null && this._wallTypes != null)
            {
                try
                {
                    result = this._wallTypes.Any((WallTypeGapInformation x) =>
                        (x.TypeName.Equals(gapInfo.TypeName) && x.TypeFamilyName.Equals(gapInfo.TypeFamilyName)));
                    return result;
                }
                catch  {  }
            }
            return false;
        }

        /// <summary>
        /// Example: a wall whose type has an entry with GapDistance 0.5 gives 0.5; no entry, a null
        /// wall or a failed parameter read gives defaultGapDistance.
        /// </summary>
        public double GetGapDistanceForType(Wall wall, double defaultGapDistance = 0.0)
        {
            if(wall != null && wall.WallType != null)
            {  
                try
                {
                    string typeFamilyName = wall.WallType.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();

                    WallTypeGapInformation joinInfo = GetTypeInformation(wall.WallType.Name, typeFamilyName);
                    if (joinInfo != null)
                    {
                        return joinInfo.GapDistance;
                    }
                }
                catch{}
            }
            return defaultGapDistance;
        }

        /// <summary>
        /// Gives the entry's AllowJoins flag; a miss or any exception gives true.
        /// </summary>
        internal bool GetIfUnjoinIsAllowed(Wall wall)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    string typeFamilyName = wall.WallType.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
                    WallTypeGapInformation joinInfo = GetTypeInformation(wall.WallType.Name, typeFamilyName);
                    if (joinInfo != null)
                    {
                        return joinInfo.AllowJoins;
                    }
                }
                catch { }
            }
            return _defaultIfUnjoinAllowed;
        }
    }
}

/*
 * Fills an ElementInfoCS instance's host fields (HostID, HostElement, HostCategory, HostFamily,
 * HostType, HostMark, HostTypeMark, HostTypeKeyNote, HostComments) and adds static helpers to
 * delete element lists, build family and type names, and tell whether an element comes from
 * another document. SetHostData reads this.Element and LevelObject and writes only instance
 * fields, including _levelObject, so those inputs must be in place before it runs. The mark,
 * keynote and comment fields are mostly filled only while empty, so the order of the lookups
 * decides which source wins. Most helpers log or swallow exceptions and return a fallback value
 * instead of throwing.
 */
using Autodesk.Revit.DB;
using uom = Autodesk.Revit.DB.DisplayUnitType;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class ElementInfoCS : System.IEquatable<ElementInfoCS>
            , ICloneable
    {
        #region Private methods

        /// <summary>
        /// Fills the host fields of this element from a chain of sources, tried in order. The
        /// HOST_ID_PARAM parameter comes first. The type-specific lookups below run only when
        /// HostFamily and HostType are both still null. The family-and-type text comes after that,
        /// and the HostID_ParameterName parameter comes last. The outer catch swallows every
        /// failure, so a partly filled set of host fields is a normal outcome.
        /// </summary>
        private void SetHostData()
        {
            // this.Element is used before any inner try is entered, so a null Element throws on
            // the first parameter read and this outer catch ends the method with every host field
            // unchanged.
            try
            {
                //Host data
                Parameter p = null;

                // The local p is reused later for ELEM_FAMILY_AND_TYPE_PARAM and for the
                // HostID_ParameterName parameter, and it is reassigned each time, so nothing read
                // here carries over to those steps.
                p = this.Element.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
                // When the element has no HOST_ID_PARAM, this whole block is skipped. HostFamily
                // and HostType then keep whatever values they already had, and the type-specific
                // dispatch below runs if both are null.
                if (p != null)
                {
                    // The id is resolved in the element's own document. A host that lives in
                    // another document is not found by this lookup.
                    Autodesk.Revit.DB.Element myHost = GetElement(this.Element.Document, p.AsElementId());

                    // An id that does not resolve to an element leaves every host field untouched
                    // here. The later fallbacks alone then decide the result.
                    if (myHost != null)
                    {
                        // The id is stored as the decimal text of IntegerValue. For example, a
                        // host whose id is 348512 gives HostID "348512".
                        this.HostID = myHost.Id.IntegerValue.ToString();
                        // HostElement is set before any later read in this block can fail. A
                        // non-null HostElement also stops the HostID_ParameterName fallback at the
                        // end of the method from running.
                        this.HostElement = myHost;
                        // This throws if the host has no category. The outer catch then ends
                        // SetHostData with HostID and HostElement already set.
                        this.HostCategory = myHost.Category.Name;


                        string pString = string.Empty;
                        Space pSpace = null;
                        // Only the family and type names are kept. The combined name and the Space
                        // that GetFamilyAndTypeInfo returns through pString and pSpace are
                        // discarded.
                        GetFamilyAndTypeInfo(myHost, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);
                      
                        // Each field is read in its own try block, so a failure reading one
                        // parameter does not stop the others from being read.
                        try
                        {
                            // Each host field is filled only while it is empty, so the first
                            // source in the chain that gives a value wins.
                            if (string.IsNullOrEmpty(this.HostMark))
                            {
                                // ALL_MODEL_MARK is the Mark of the host instance. A host without
                                // it leaves HostMark as it was, and no other read in this block
                                // tries to fill it.
                                Parameter paramHostMark = myHost.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                if (paramHostMark is not null)
                                {
                                    HostMark = paramHostMark.AsString();
                                }
                            }
                        }
                        catch
                        {
                        }




                        try
                        {
                            // The type mark belongs to the host's type, so the type element is
                            // fetched first. A host with no type element leaves HostTypeMark
                            // unchanged.
                            if (string.IsNullOrEmpty(this.HostTypeMark))
                            {
                                // The type element is looked up again for the keynote below. A
                                // failure in one lookup does not affect the other.
                                Element hostType = GetObjectTypeAsElement(myHost);

                                if (hostType is not null)
                                {
                                    // The mark is read from the type element, so two hosts that
                                    // share one type always give the same HostTypeMark.
                                    Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                    if (paramHostMark is not null)
                                    {
                                        HostTypeMark = paramHostMark.AsString();
                                    }
                                }

                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // Only KEYNOTE_PARAM on the host's type is read. The host instance
                            // itself is never checked for a keynote.
                            if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                            {
                                Element hostType = GetObjectTypeAsElement(myHost);

                                if (hostType is not null)
                                {
                                    // The value goes to HostTypeKeyNote, which is the property
                                    // name that GetPropertyName maps "Host Keynote" to.
                                    Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                    if (paramHostMark is not null)
                                    {
                                        HostTypeKeyNote = paramHostMark.AsString();
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            if (string.IsNullOrEmpty(this.HostComments))
                            {


                                if (myHost is not null)
                                {

                                    // Comments come from the host instance and not from its type.
                                    // The type mark and keynote above are read the other way
                                    // round.
                                    Parameter pairedParam = myHost.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                    if (pairedParam is not null)
                                    {
                                        HostComments = pairedParam.AsString();
                                    }

                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // This branch runs only when the HOST_ID_PARAM lookup left both HostFamily and
                // HostType null. A host found above is therefore never replaced here, but a host
                // whose family and type could not be read will be looked up again.
                if (this.HostFamily == null && this.HostType == null)
                {
                    // This try covers the whole type dispatch. An exception in any branch, such as
                    // a host without a category, ends the dispatch and control moves on to the
                    // family-and-type text step.
                    try
                    {
                        // Only the first matching class test below runs. An element that matches
                        // none of them gets no host from this block and depends on the two
                        // remaining fallbacks.
                        if (this.Element is FamilyInstance)
                        {
                            FamilyInstance thisFIns = this.Element as FamilyInstance;


                            // A nested family instance reports its parent through SuperComponent.
                            // The parent is used as host only when it is itself a FamilyInstance.
                            if (thisFIns.SuperComponent != null)
                            {


                                // SuperComponent is checked before Host. For a nested instance,
                                // the parent family instance therefore comes first, and the direct
                                // Host is consulted only afterwards.
                                Element myHost = thisFIns.SuperComponent;
                                // A parent that is not a FamilyInstance is ignored. In that case
                                // only the direct Host check below can supply host data.
                                if (myHost is FamilyInstance)
                                {
                                    this.HostID = myHost.Id.IntegerValue.ToString();
                                    // HostElement now refers to the parent. This alone is enough
                                    // to stop the HostID_ParameterName fallback at the end of the
                                    // method.
                                    this.HostElement = myHost;
                                    // A parent with no category throws here. The dispatch catch
                                    // then skips the direct Host check, so HostID and HostElement
                                    // point at the parent while HostFamily and HostType stay null.
                                    this.HostCategory = myHost.Category.Name;


                                    string pString = string.Empty;
                                    Space pSpace = null;
                                    // If this call fills both HostFamily and HostType, the direct
                                    // Host check below is skipped. If either one stays null, the
                                    // direct Host is consulted as well.
                                    GetFamilyAndTypeInfo(myHost, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                    // This branch can run after the HOST_ID_PARAM block filled
                                    // HostMark but found no names. Because of the empty checks,
                                    // such an earlier mark is kept.
                                    try
                                    {
                                        if (string.IsNullOrEmpty(this.HostMark))
                                        {
                                            Parameter paramHostMark = myHost.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                            if (paramHostMark is not null)
                                            {
                                                HostMark = paramHostMark.AsString();
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }




                                    try
                                    {
                                        if (string.IsNullOrEmpty(this.HostTypeMark))
                                        {
                                            Element hostType = GetObjectTypeAsElement(myHost);

                                            if (hostType is not null)
                                            {
                                                Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                                if (paramHostMark is not null)
                                                {
                                                    HostTypeMark = paramHostMark.AsString();
                                                }
                                            }

                                        }
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                        {
                                            Element hostType = GetObjectTypeAsElement(myHost);

                                            if (hostType is not null)
                                            {
                                                Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                                if (paramHostMark is not null)
                                                {
                                                    HostTypeKeyNote = paramHostMark.AsString();
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        if (string.IsNullOrEmpty(this.HostComments))
                                        {


                                            if (myHost is not null)
                                            {

                                                Parameter pairedParam = myHost.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                                if (pairedParam is not null)
                                                {
                                                    HostComments = pairedParam.AsString();
                                                }

                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            // The plain Host is tried when either name is still missing, not only
                            // when both are. After a SuperComponent hit, this can overwrite
                            // HostID, HostElement and HostCategory with the direct host while
                            // keeping the marks already read from the super component.
                            if ((this.HostFamily == null || this.HostType == null) && thisFIns.Host != null)
                            {
                                this.HostID = thisFIns.Host.Id.IntegerValue.ToString();
                                this.HostElement = thisFIns.Host;
                                // A direct Host without a category throws here. This ends the
                                // dispatch after HostID and HostElement have already been replaced
                                // by the direct Host.
                                this.HostCategory = thisFIns.Host.Category.Name;


                                string pString = string.Empty;
                                Space pSpace = null;
                                // HostFamily or HostType may already hold a name from the parent,
                                // and that value goes into GetFamilyAndTypeInfo through ref. The
                                // way that method treats a non-null input decides whether the
                                // parent's name survives.
                                GetFamilyAndTypeInfo(thisFIns.Host, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        Parameter paramHostMark = thisFIns.Host.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                        if (paramHostMark is not null)
                                        {
                                            HostMark = paramHostMark.AsString();
                                        }
                                    }
                                }
                                catch
                                {
                                }




                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Element hostType = GetObjectTypeAsElement(thisFIns.Host);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                            if (paramHostMark is not null)
                                            {
                                                HostTypeMark = paramHostMark.AsString();
                                            }
                                        }

                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Element hostType = GetObjectTypeAsElement(thisFIns.Host);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                            if (paramHostMark is not null)
                                            {
                                                HostTypeKeyNote = paramHostMark.AsString();
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostComments))
                                    {


                                        if (thisFIns.Host is not null)
                                        {

                                            Parameter pairedParam = thisFIns.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                            if (pairedParam is not null)
                                            {
                                                HostComments = pairedParam.AsString();
                                            }

                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (this.Element is Opening)
                        {
                            Opening thisOpening = this.Element as Opening;

                            // An Opening without a Host gets no host data here. The element's own
                            // family-and-type text may still fill HostFamily and HostType in the
                            // step after the dispatch.
                            if (thisOpening.Host != null)
                            {
                                // This replaces any HostID set by the HOST_ID_PARAM block. That
                                // happens when that block found a host but left both HostFamily
                                // and HostType null.
                                this.HostID = thisOpening.Host.Id.IntegerValue.ToString();
                                this.HostElement = thisOpening.Host;
                                this.HostCategory = thisOpening.Host.Category.Name;


                                string pString = string.Empty;
                                Space pSpace = null;
                                GetFamilyAndTypeInfo(thisOpening.Host, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        Parameter paramHostMark = thisOpening.Host.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                        if (paramHostMark is not null)
                                        {
                                            HostMark = paramHostMark.AsString();
                                        }
                                    }
                                }
                                catch
                                {
                                }




                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Element hostType = GetObjectTypeAsElement(thisOpening.Host);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                            if (paramHostMark is not null)
                                            {
                                                HostTypeMark = paramHostMark.AsString();
                                            }
                                        }

                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Element hostType = GetObjectTypeAsElement(thisOpening.Host);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                            if (paramHostMark is not null)
                                            {
                                                HostTypeKeyNote = paramHostMark.AsString();
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostComments))
                                    {


                                        if (thisOpening.Host is not null)
                                        {

                                            Parameter pairedParam = thisOpening.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                            if (pairedParam is not null)
                                            {
                                                HostComments = pairedParam.AsString();
                                            }

                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (this.Element is Autodesk.Revit.DB.DividedSurface)
                        {
                            Autodesk.Revit.DB.DividedSurface thisDivideSurface = this.Element as Autodesk.Revit.DB.DividedSurface;

                            // A DividedSurface whose Host is null leaves every host field as it
                            // was.
                            if (thisDivideSurface.Host != null)
                            {
                                this.HostID = thisDivideSurface.Host.Id.IntegerValue.ToString();
                                this.HostElement = thisDivideSurface.Host;
                                this.HostCategory = thisDivideSurface.Host.Category.Name;


                                string pString = string.Empty;
                                Space pSpace = null;
                                // This branch fills the same fields in the same order as the
                                // FamilyInstance branch, using the divided surface's Host as the
                                // source.
                                GetFamilyAndTypeInfo(thisDivideSurface.Host, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        Parameter paramHostMark = thisDivideSurface.Host.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                        if (paramHostMark is not null)
                                        {
                                            HostMark = paramHostMark.AsString();
                                        }
                                    }
                                }
                                catch
                                {
                                }




                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Element hostType = GetObjectTypeAsElement(thisDivideSurface.Host);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                            if (paramHostMark is not null)
                                            {
                                                HostTypeMark = paramHostMark.AsString();
                                            }
                                        }

                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Element hostType = GetObjectTypeAsElement(thisDivideSurface.Host);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                            if (paramHostMark is not null)
                                            {
                                                HostTypeKeyNote = paramHostMark.AsString();
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostComments))
                                    {


                                        if (thisDivideSurface.Host is not null)
                                        {

                                            Parameter pairedParam = thisDivideSurface.Host.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                            if (pairedParam is not null)
                                            {
                                                HostComments = pairedParam.AsString();
                                            }

                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (this.Element is Rebar)
                        {
                            Rebar thisDivideSurface = this.Element as Rebar;

                            // A rebar's host comes from GetHost rather than from a Host property.
                            // A null result leaves the host fields untouched.
                            Element testHost = GetHost(thisDivideSurface);

                            // For an unhosted rebar the whole block is skipped, so no partial host
                            // data is written.
                            if (null != testHost)
                            {
                                // HostID is taken from the element GetHost returned, so it matches
                                // HostElement.
                                this.HostID = testHost.Id.IntegerValue.ToString();
                                this.HostElement = testHost;
                                this.HostCategory = testHost.Category.Name;


                                string pString = string.Empty;
                                Space pSpace = null;
                                GetFamilyAndTypeInfo(testHost, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        Parameter paramHostMark = testHost.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                        if (paramHostMark is not null)
                                        {
                                            HostMark = paramHostMark.AsString();
                                        }
                                    }
                                }
                                catch
                                {
                                }




                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Element hostType = GetObjectTypeAsElement(testHost);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                            if (paramHostMark is not null)
                                            {
                                                HostTypeMark = paramHostMark.AsString();
                                            }
                                        }

                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Element hostType = GetObjectTypeAsElement(testHost);

                                        if (hostType is not null)
                                        {
                                            Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                            if (paramHostMark is not null)
                                            {
                                                HostTypeKeyNote = paramHostMark.AsString();
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                try
                                {
                                    if (string.IsNullOrEmpty(this.HostComments))
                                    {


                                        if (testHost is not null)
                                        {

                                            Parameter pairedParam = testHost.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                            if (pairedParam is not null)
                                            {
                                                HostComments = pairedParam.AsString();
                                            }

                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else if (this.Element is DetailCurve)
                        {
                            try
                            {
                                DetailCurve thisDetailCurve = this.Element as DetailCurve;

                                // The host is set only when the owner view id resolves to a View.
                                // Otherwise the host fields stay as they were.
                                if (GetElement(this.Element.Document, thisDetailCurve.OwnerViewId) is View myHost)
                                {

                                    // The owner view becomes the host, so a detail curve reports
                                    // the view it is drawn in as its host.
                                    this.HostID = myHost.Id.IntegerValue.ToString();
                                    this.HostElement = myHost;
                                    // If the view has no category this throws. The branch catch
                                    // then keeps HostID and HostElement but leaves the names,
                                    // marks and comments unset.
                                    this.HostCategory = myHost.Category.Name;


                                    string pString = string.Empty;
                                    Space pSpace = null;
                                    // Whatever GetFamilyAndTypeInfo returns for a view becomes
                                    // HostFamily and HostType.
                                    GetFamilyAndTypeInfo(myHost, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);


                                    // A view has no mark, so its name fills both HostMark and
                                    // HostTypeMark. These two are overwritten unconditionally.
                                    HostMark = myHost.Name;
                                    HostTypeMark = myHost.Name;
                                    // Comments are read only if no earlier step filled them.
                                    if (string.IsNullOrEmpty(HostComments))
                                    {
                                        try
                                        {
                                            // GetParameterValueString is used here in place of
                                            // get_Parameter and AsString. Its own failure is
                                            // caught, so HostMark and HostTypeMark set just above
                                            // are kept.
                                            HostComments = GetParameterValueString(myHost, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (this.Element is ModelCurve)
                        {
                            try
                            {
                                // The cached LevelObject is preferred. GetLevel is called only
                                // when it is null.
                                var _lev = LevelObject;
                                // The GetLevel result is kept only in _lev. LevelObject itself is
                                // not updated, which differs from the _levelObject assignment in
                                // the SpatialElement branch.
                                if (_lev == null)
                                    _lev = GetLevel(Element);

                                // A model curve with no level found gets no host data from this
                                // branch.
                                if (_lev is not null)
                                {
                                    // The level's id becomes HostID, so a model curve reports its
                                    // level as its host.
                                    this.HostID = _lev.Id.IntegerValue.ToString();
                                    this.HostElement = _lev;
                                    this.HostCategory = _lev.Category.Name;


                                    string pString = string.Empty;
                                    Space pSpace = null;
                                    GetFamilyAndTypeInfo(_lev, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);


                                    // For a level host, both HostMark and HostTypeMark are set to
                                    // the level name without checking for an earlier value. This
                                    // differs from the other branches, which fill only empty
                                    // fields.
                                    HostMark = _lev.Name;
                                    HostTypeMark = _lev.Name;
                                    if (string.IsNullOrEmpty(HostComments))
                                    {
                                        try
                                        {
                                            HostComments = GetParameterValueString(_lev, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (this.Element is InsulationLiningBase)
                        {
                            // This try encloses the insulation or lining lookups. A failure in
                            // GetMepCurveElement or a later read ends only this branch, and the
                            // fields already set are kept.
                            try
                            {
                                InsulationLiningBase thisInsLininBase = this.Element as InsulationLiningBase;




                                if (thisInsLininBase is not null)
                                {



                                    // Insulation or lining with no host id is left without host
                                    // data.
                                    if (thisInsLininBase.HostElementId != ElementId.InvalidElementId)
                                    {
                                        // GetMepCurveElement resolves the host. If it returns
                                        // null, every host field stays unchanged even though
                                        // HostElementId is valid.
                                        var myHost = GetMepCurveElement(thisInsLininBase);

                                        if (myHost is not null)
                                        {
                                            // HostID comes from HostElementId rather than from
                                            // myHost.Id. It is taken only after GetMepCurveElement
                                            // has returned a host.
                                            this.HostID = thisInsLininBase.HostElementId.IntegerValue.ToString();
                                            this.HostElement = myHost;
                                            this.HostCategory = myHost.Category.Name;

                                            string pString = string.Empty;
                                            Space pSpace = null;
                                            GetFamilyAndTypeInfo(myHost, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                            try
                                            {
                                                if (string.IsNullOrEmpty(this.HostMark))
                                                {
                                                    Parameter paramHostMark = myHost.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                                    if (paramHostMark is not null)
                                                    {
                                                        HostMark = paramHostMark.AsString();
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }




                                            try
                                            {
                                                if (string.IsNullOrEmpty(this.HostTypeMark))
                                                {
                                                    Element hostType = GetObjectTypeAsElement(myHost);

                                                    if (hostType is not null)
                                                    {
                                                        Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                                        if (paramHostMark is not null)
                                                        {
                                                            HostTypeMark = paramHostMark.AsString();
                                                        }
                                                    }

                                                }
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                                {
                                                    Element hostType = GetObjectTypeAsElement(myHost);

                                                    if (hostType is not null)
                                                    {
                                                        Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                                        if (paramHostMark is not null)
                                                        {
                                                            HostTypeKeyNote = paramHostMark.AsString();
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                if (string.IsNullOrEmpty(this.HostComments))
                                                {


                                                    if (myHost is not null)
                                                    {

                                                        Parameter pairedParam = myHost.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                                        if (pairedParam is not null)
                                                        {
                                                            HostComments = pairedParam.AsString();
                                                        }

                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (this.Element is SpatialElement)
                        {
                            // The level found here is stored in _levelObject, so later reads of
                            // the level reuse it.
                            if (_levelObject == null)
                                _levelObject = GetLevel(Element);

                            // Only a level that was found is used as the host. A spatial element
                            // without a level gets no host data from this branch.
                            if (_levelObject != null)
                            {
                                try
                                {
                                    // The level is wrapped in a new ElementInfoCS, and its
                                    // _Element is used as the host for all fields below.
                                    var elInfo = new ElementInfoCS(_levelObject, true);
                                    if (elInfo != null)
                                    {
                                        this.HostID = elInfo._Element.Id.IntegerValue.ToString();
                                        this.HostElement = elInfo._Element;
                                        this.HostCategory = elInfo._Element.Category.Name;


                                        string pString = string.Empty;
                                        Space pSpace = null;
                                        GetFamilyAndTypeInfo(elInfo._Element, ref this.HostFamily, ref this.HostType, ref pString, ref pSpace);

                                        try
                                        {
                                            if (string.IsNullOrEmpty(this.HostMark))
                                            {
                                                Parameter paramHostMark = elInfo._Element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);

                                                if (paramHostMark is not null)
                                                {
                                                    HostMark = paramHostMark.AsString();
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }




                                        try
                                        {
                                            if (string.IsNullOrEmpty(this.HostTypeMark))
                                            {
                                                Element hostType = GetObjectTypeAsElement(elInfo._Element);

                                                if (hostType is not null)
                                                {
                                                    Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK);

                                                    if (paramHostMark is not null)
                                                    {
                                                        HostTypeMark = paramHostMark.AsString();
                                                    }
                                                }

                                            }
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                            {
                                                Element hostType = GetObjectTypeAsElement(elInfo._Element);

                                                if (hostType is not null)
                                                {
                                                    Parameter paramHostMark = hostType.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);


                                                    if (paramHostMark is not null)
                                                    {
                                                        HostTypeKeyNote = paramHostMark.AsString();
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            if (string.IsNullOrEmpty(this.HostComments))
                                            {


                                                if (elInfo._Element is not null)
                                                {

                                                    Parameter pairedParam = elInfo._Element.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);

                                                    if (pairedParam is not null)
                                                    {
                                                        HostComments = pairedParam.AsString();
                                                    }

                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }

                // This reads ELEM_FAMILY_AND_TYPE_PARAM from this.Element itself, not from a host.
                // It applies only when no earlier step set either name.
                if (this.HostFamily == null && this.HostType == null)
                {
                    try
                    {
                        // Because of this step, HostFamily and HostType can describe the element
                        // itself rather than any host, while HostElement stays null.
                        p = this.Element.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM);

                        // If the element has no ELEM_FAMILY_AND_TYPE_PARAM, both names stay null
                        // and the HostID_ParameterName step below still runs.
                        if (p != null)
                        {
                            // If AsString gives null, Split throws and the catch leaves both names
                            // null.
                            string par = p.AsString();
                            // The text is accepted only when it splits into exactly two parts. For
                            // example, "Basic Wall : Generic 200mm" gives HostFamily "Basic Wall"
                            // and HostType "Generic 200mm". A name that contains another ':' gives
                            // three or more parts and is skipped.
                            var parSplit = par.Split(':');
                            // Text without any ':' also fails this test. For example, "Generic"
                            // splits into one part and is skipped.
                            if (parSplit.Length == 2)
                            {
                                this.HostFamily = parSplit[0].Trim();
                                this.HostType = parSplit[1].Trim();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // This last fallback runs only when no step found a host element. It reads the id
                // from the parameter named by HostID_ParameterName.
                if (this.HostElement == null)
                {
                    // The parameter is looked up by the name held in HostID_ParameterName.
                    // GetPropertyName returns the same name for "Host ID".
                    p = this.Element.get_Parameter(HostID_ParameterName);

                    // Without this parameter, the method ends with HostElement null and HostID as
                    // the earlier steps left it.
                    if (p != null)
                    {
                        // The id is read as a plain integer, so a stored value of 348512 becomes
                        // HostID "348512" when it is positive.
                        int elementId = p.AsInteger();
                        // Zero and negative values are treated as no host, so HostID stays unset
                        // for them.
                        if (elementId > 0)
                        {
                            // HostID is set even if the id no longer resolves to an element, so
                            // HostID can be filled while HostElement stays null.
                            this.HostID = elementId.ToString();

                            // The int overload of GetElement is used here, while the HOST_ID_PARAM
                            // step passes an ElementId.
                            var myHost = GetElement(this.Element.Document, elementId);

                            if (myHost is not null)
                            {
                                // Only HostID and HostElement are set by this fallback.
                                // HostCategory, the names, the marks and the comments are not
                                // filled from this host.
                                this.HostElement = myHost;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #endregion //Private methods

        //--------------------------------------------------------------------

        #region Public methods

        public static void DeleteElements(List<FamilyInstance> elements, Document doc)
        {
            // Null entries are skipped, so only real element ids are passed to DeleteElement.
            List<ElementId> items = new List<ElementId>();

            // The loop sits outside the try, so a null elements list throws to the caller instead
            // of being logged.
            foreach (Autodesk.Revit.DB.FamilyInstance item in elements)
            {
                if (item is not null)
                {
                    // The ids are collected first so that one DeleteElement call handles the whole
                    // list.
                    items.Add(item.Id);
                }
            }

            // A failed delete is logged and not rethrown, so the caller cannot tell whether
            // anything was deleted. Any transaction requirement is left to the caller.
            try
            {
                // The whole id list is passed at once. An input that holds only null entries still
                // leads to a call with an empty list.
                DeleteElement(doc, items);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)  ", ex);
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Element references and the AdditionalProperties
        /// object are shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// The key and value are passed through unchanged to AddOrRefreshItem. Any exception it
        /// raises, including one caused by a null key, is only logged.
        /// </summary>
        public void AddOrRefreshAdditionalProperty(string key, object value)
        {
            try
            {
                // The property store is created on first use, so callers never need to create it.
                if (this.AdditionalProperties == null)
                {
                    this.AdditionalProperties = new AdditionalObjects();
                }

                // An existing key has its value replaced, and a new key is added. Exceptions are
                // logged and not rethrown.
                this.AdditionalProperties.AddOrRefreshItem(key, value);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Returns the combined name built by GetFamilyAndTypeInfo. If that call fails, an empty
        /// string is returned.
        /// </summary>
        public static string GetFamilyAndTypeName(Element element)
        {
            string famName = string.Empty;
            string typName = string.Empty;
            string resulName = string.Empty;
            // pSpace only fills the ref slot, and the Space it receives is discarded.
            Space pSpace = null;
            try
            {
                // resulName is passed by ref, so a value written to it before a failure is
                // returned instead of the initial empty string.
                GetFamilyAndTypeInfo(element, ref famName, ref typName, ref resulName, ref pSpace);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex);
            }

            return resulName;
        }

        /// <summary>
        /// No GetFamilyAndTypeInfo call is made here. The text is built directly from the symbol
        /// and its family, so it can differ from the Element overload for the same type.
        /// </summary>
        public static string GetFamilyAndTypeName(FamilySymbol familySymbol)
        {
            try
            {
                // Family and type are joined with " : ". For example, family "Door" and type
                // "900x2100" give "Door : 900x2100".
                return familySymbol.Family.Name + " : " + familySymbol.Name;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex);
            }

            // "Unknown type" is returned when the family or name cannot be read, for example when
            // familySymbol is null.
            return "Unknown type";
        }


        /// <summary>
        /// The family name is read from the ELEM_FAMILY_PARAM parameter of the type through
        /// GetParameter, not from a Family object.
        /// </summary>
        public static string GetFamilyName(ElementType elementType)
        {
            try
            {
                // A type without ELEM_FAMILY_PARAM throws here, and the method then returns an
                // empty string.
                return GetParameter(elementType, BuiltInParameter.ELEM_FAMILY_PARAM).AsString();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFamilyName(Autodesk.Revit.DB.ElementType elementType)  ", ex);
            }

            return "";
        }




        public static void DeleteElements(List<Element> elements, Document doc)
        {
            // Null entries are skipped, as in the FamilyInstance overload.
            List<ElementId> items = new List<ElementId>();

            // As in the other overload, a null list throws here because the loop is outside the
            // try.
            foreach (Element item in elements)
            {
                if (item is not null)
                {
                    items.Add(item.Id);
                }
            }

            try
            {
                // Failures are logged, not rethrown.
                DeleteElement(doc, items);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)  ", ex);
            }
        }

        /// <summary>
        /// This overload only unwraps the Document and passes it on. A null element is then handled
        /// by the Document overload, which returns false for it.
        /// </summary>
        public static bool IsElementLinked(Element element, UIDocument uiDocument)
        {
            try
            {
                // Any failure, including a null uiDocument, returns false.
                return IsElementLinked(element, uiDocument.Document);
            }
            catch
            {
            }

            return false;
        }




        /// <summary>
        /// An element counts as linked when its document path differs from the project document
        /// path. Two documents with equal PathName values are treated as the same model.
        /// </summary>
        public static bool IsElementLinked(Element element, Document projectDocument)
        {
            try
            {
                // A null element, or an element without a document, is reported as not linked.
                if ((element is not null) && (element.Document is not null))
                {
                    // Only PathName strings are compared, not the Document objects. The comparison
                    // is ordinal and case-sensitive, so two paths that differ only in letter case
                    // are reported as linked.
                    if (!(element.Document.PathName == projectDocument.PathName))
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }


            // Exceptions are swallowed, for example a null projectDocument, and the element is
            // then reported as not linked.
            return false;
        }


        #endregion //Public methods
    }
}

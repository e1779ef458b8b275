/*
 * Finds and records the host of a wrapped Revit element, and adds static helpers for family and
 * type names, batch deletion and checking whether an element comes from a linked file. SetHostData
 * tries its sources in a fixed order: first the fabrication workplane parameter, then a host
 * chosen by the element's runtime type, then the fabrication host-part text, then an integer id
 * parameter. Each later stage runs only while the earlier ones left HostFamily and HostType null,
 * or, for the last stage, HostElement null. Every source that finds a host element fills HostID,
 * HostElement and HostCategory and passes HostFamily and HostType by ref to GetFamilyAndTypeInfo.
 * Mark, type mark, keynote and comments are copied only into fields that are still empty, and most
 * steps sit in their own empty catch so one failed lookup does not stop the rest. The remaining
 * members expose the wrapped element, its document, host and cached level, and support shallow
 * cloning and extra key/value properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

using Tallenex.Revit.LorroZo;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common
{
    public partial class ElementInfoCS : IEquatable<ElementInfoCS>, ICloneable
    {
        #region SetHostData()
        /// <summary>
        /// Fills the Host* members from the first source that yields a host. It works in four
        /// stages, and their guards make each later stage a fallback: both names still null for
        /// stages 2 and 3, and HostElement still null for stage 4. The method returns nothing and
        /// reports no failure. An exception that escapes the inner catches is swallowed by the
        /// outer catch, which also ends the method and skips any stage not yet run.
        /// </summary>
        private void SetHostData()
        {
            try
            {
                // One Parameter variable is reused by every lookup below. Each read of it comes
                // right after its own assignment, so a value left over from an earlier stage is
                // never used by mistake.
                Autodesk.Revit.DB.Parameter param = null;

                // Stage 1 reads the FABRICATION_PART_WORKPLANE parameter, whose value is an
                // element id. Elements without this parameter get null from get_Parameter, and the
                // whole stage is skipped.
                param = Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FABRICATION_PART_WORKPLANE);

                // Nothing in stage 1 sets HostFamily or HostType unless this parameter exists and
                // resolves to an element. Ordinary model elements therefore go straight to the
                // type-based fallbacks.
                if (param != null)
                {
                    // The stored id is resolved in the wrapped element's own document. A null
                    // result skips the rest of this stage and leaves the names null, so stage 2
                    // gets its chance.
                    Autodesk.Revit.DB.Element ownerElement = GetElement(Element.Document, param.AsElementId());
                    if (ownerElement != null)
                    {
                        // HostID holds the decimal text of the integer id: an id of 312456 is
                        // stored as "312456". Category.Name is read without a null check. An owner
                        // with no category throws into the outer catch and ends SetHostData here,
                        // with HostID and HostElement already set.
                        this.HostID = ownerElement.Id.IntegerValue.ToString();
                        this.HostElement = ownerElement;
                        this.HostCategory = ownerElement.Category.Name;

                        #region Host Family, type and name.
                        // GetFamilyAndTypeInfo's ref signature needs the combined family-and-type
                        // text and the space, but both are thrown away. Only HostFamily and
                        // HostType are kept.
                        string hostFamilyAndTypeName = string.Empty;
                        Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                        // HostFamily and HostType are passed by ref so the call can write them
                        // directly. Whether they are still null afterwards decides whether stage 2
                        // runs.
                        GetFamilyAndTypeInfo(ownerElement, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                        #endregion // Host Family, type and name.

                        #region Host Mark.
                        // Mark is copied only when HostMark is null or empty, so a value set
                        // before this call wins. A failure here is swallowed, so the type mark,
                        // keynote and comments steps still run.
                        try
                        {
                            //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                            //  -1001203                                    -1001405
                            if (string.IsNullOrEmpty(this.HostMark))
                            {
                                // ALL_MODEL_MARK is an instance parameter, so it is read from the
                                // owner element itself and not from its type.
                                param = ownerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                if (param != null)
                                {
                                    HostMark = param.AsString();
                                }
                            }
                        }
                        catch { }
                        #endregion // Host Mark.

                        #region Host TypeMark.
                        // Type mark is type data. The owner's type element is fetched first, and a
                        // null type or a missing parameter leaves HostTypeMark unchanged without
                        // raising an error.
                        try
                        {
                            //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                            //  -1001203                                    -1001405
                            if (string.IsNullOrEmpty(this.HostTypeMark))
                            {
                                // GetObjectTypeAsElement is called with null as its second
                                // argument. Every type lookup in this method uses that same form.
                                Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(ownerElement, null);
                                if (typeOwnerElement != null)
                                {
                                    param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                    if (param != null)
                                    {
                                        HostTypeMark = param.AsString();
                                    }
                                }
                            }
                        }
                        catch { }
                        #endregion // Host TypeMark.

                        #region Host TypeKeyNote.
                        // Keynote follows the type-mark pattern: it is read from the owner's type
                        // and written only into an empty HostTypeKeyNote.
                        try
                        {
                            //BuiltInParameter.KEYNOTE_PARAM         
                            // -1140422                               
                            if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                            {
                                // The type element is looked up again instead of reusing the one
                                // from the type-mark step. This keeps each step self-contained
                                // inside its own try, so a failure in one cannot affect the other.
                                Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(ownerElement, null);
                                if (typeOwnerElement != null)
                                {
                                    param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                    if (param != null)
                                    {
                                        HostTypeKeyNote = param.AsString();
                                    }
                                }
                            }
                        }
                        catch { }
                        #endregion // Host TypeKeyNote.

                        #region Host Comments
                        // Comments are instance data and are read from the owner itself, again
                        // only into an empty HostComments.
                        try
                        {
                            //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                            //  -1010106                               
                            if (string.IsNullOrEmpty(this.HostComments) && ownerElement != null)
                            {
                                param = ownerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                if (param != null)
                                {
                                    HostComments = param.AsString();
                                }
                            }
                        }
                        catch { }
                        #endregion // Host Comments
                    }
                }

                // Stage 2 runs only when HostFamily and HostType are both null. An empty string
                // counts as set, so if GetFamilyAndTypeInfo wrote "" in stage 1 these fallbacks
                // are skipped. The branches below are exclusive and tested in order, so an element
                // matching an earlier type never reaches a later branch.
                if (HostFamily == null && HostType == null)
                {
                    // This try wraps all of stage 2. An exception escaping any branch, for
                    // instance from a host with no Category, ends stage 2 but still lets stages 3
                    // and 4 run.
                    try
                    {
                        #region For hosted element like HVAC curve fittings, set Host properties  if not set from Ducts, etc.
                        // Family instances try two sources in turn: first the SuperComponent, the
                        // instance this one is nested in, then the direct Host.
                        if (Element is FamilyInstance)
                        {
                            FamilyInstance inst = Element as FamilyInstance;
                            // SuperComponent is used only when it is itself a FamilyInstance.
                            // Otherwise the direct Host check further down is the only source for
                            // this element.
                            if (inst.SuperComponent != null)
                            {
                                Autodesk.Revit.DB.Element extWall = inst.SuperComponent;
                                if (extWall is FamilyInstance)
                                {
                                    // HostID, HostElement and HostCategory are overwritten
                                    // unconditionally here. Only the mark, type mark, keynote and
                                    // comments steps keep values already present.
                                    this.HostID = extWall.Id.IntegerValue.ToString();
                                    this.HostElement = extWall;
                                    this.HostCategory = extWall.Category.Name;
                                    #region Host Family, type and name.
                                    string hostFamilyAndTypeName = string.Empty;
                                    Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                    // If this call fills HostFamily or HostType, the direct Host
                                    // check below is skipped, so the super component takes
                                    // precedence over inst.Host.
                                    GetFamilyAndTypeInfo(extWall, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                    #endregion // Host Family, type and name.
                                    #region Host Mark.
                                    // As in stage 1, HostMark is filled only when empty, so a mark
                                    // already set survives.
                                    try
                                    {
                                        //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                        //  -1001203                                    -1001405
                                        if (string.IsNullOrEmpty(this.HostMark))
                                        {
                                            param = extWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                            if (param != null)
                                            {
                                                HostMark = param.AsString();
                                            }
                                        }
                                    }
                                    catch { }
                                    #endregion // Host Mark.

                                    #region Host TypeMark.
                                    // Type mark of the super component's type, fetched through
                                    // GetObjectTypeAsElement.
                                    try
                                    {
                                        //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                        //  -1001203                                    -1001405
                                        if (string.IsNullOrEmpty(this.HostTypeMark))
                                        {
                                            Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(extWall, null);
                                            if (typeOwnerElement != null)
                                            {
                                                param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                                if (param != null)
                                                {
                                                    HostTypeMark = param.AsString();
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                    #endregion // Host TypeMark.

                                    #region Host TypeKeyNote.
                                    // Keynote of the super component's type, again only into an
                                    // empty field.
                                    try
                                    {
                                        //BuiltInParameter.KEYNOTE_PARAM         
                                        // -1140422                               
                                        if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                        {
                                            Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(extWall, null);
                                            if (typeOwnerElement != null)
                                            {
                                                param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                                if (param != null)
                                                {
                                                    HostTypeKeyNote = param.AsString();
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                    #endregion // Host TypeKeyNote.

                                    #region Host Comments
                                    // Comments of the super component instance. A failure is
                                    // swallowed so the direct Host check below still runs.
                                    try
                                    {
                                        //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                        //  -1010106  
                                        if (string.IsNullOrEmpty(this.HostComments) && extWall != null)
                                        {
                                            param = extWall.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                            if (param != null)
                                            {
                                                HostComments = param.AsString();
                                            }
                                        }

                                    }
                                    catch { }
                                    #endregion // Host Comments
                                }
                            }

                            // The direct host of the family instance is tried when the super
                            // component was missing, was not a FamilyInstance, or left both names
                            // null. In the last case HostID, HostElement and HostCategory are
                            // overwritten here. Mark-style fields already copied from the super
                            // component stay, because their steps only fill empty values.
                            if (HostFamily == null && HostType == null && inst.Host != null)
                            {
                                #region Host Family, type and name.
                                // inst.Host is read again at each use instead of being held in a
                                // local. Its Id, the element itself and its Category name become
                                // the three basic host fields.
                                this.HostID = inst.Host.Id.IntegerValue.ToString();
                                this.HostElement = inst.Host;
                                this.HostCategory = inst.Host.Category.Name;

                                string hostFamilyAndTypeName = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                // The family and type of the direct host go into HostFamily and
                                // HostType by ref, as in the other branches.
                                GetFamilyAndTypeInfo(inst.Host, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                #endregion // Host Family, type and name.

                                #region Host Mark.
                                // HostMark may already hold the super component's mark. This step
                                // then leaves it alone, so the mark can come from a different
                                // element than HostElement.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        param = inst.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                        if (param != null)
                                        {
                                            HostMark = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Mark.

                                #region Host TypeMark.
                                // Type mark of the direct host's type, written only if still
                                // empty.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(inst.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                            if (param != null)
                                            {
                                                HostTypeMark = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeMark.

                                #region Host TypeKeyNote.
                                // Keynote of the direct host's type. A missing type or parameter
                                // leaves HostTypeKeyNote unchanged.
                                try
                                {
                                    //BuiltInParameter.KEYNOTE_PARAM         
                                    // -1140422                               
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(inst.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                            if (param != null)
                                            {
                                                HostTypeKeyNote = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeKeyNote.

                                #region Host Comments
                                // Comments of the direct host instance, the last step of the
                                // family-instance branch.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                    //  -1010106  
                                    if (string.IsNullOrEmpty(this.HostComments) && inst.Host != null)
                                    {
                                        param = inst.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (param != null)
                                        {
                                            HostComments = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Comments
                            }
                        }

                        else if (Element is Autodesk.Revit.DB.Opening)
                        {
                            // Openings expose their host through Opening.Host. A null host leaves
                            // every Host field untouched, so stages 3 and 4 may still fill them.
                            Autodesk.Revit.DB.Opening opn = Element as Autodesk.Revit.DB.Opening;
                            if (opn.Host != null)
                            {
                                // The same pattern as the family-instance host: id text, element
                                // and category name, then family and type by ref.
                                this.HostID = opn.Host.Id.IntegerValue.ToString();
                                this.HostElement = opn.Host;
                                this.HostCategory = opn.Host.Category.Name;
                                #region Host Family, type and name.
                                string hostFamilyAndTypeName = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                // The opening's host decides HostFamily and HostType. Whether
                                // stage 3 runs depends on this call leaving them null.
                                GetFamilyAndTypeInfo(opn.Host, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                #endregion // Host Family, type and name.

                                #region Host Mark.
                                // Mark of the opening's host, copied only into an empty HostMark.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        param = opn.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                        if (param != null)
                                        {
                                            HostMark = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Mark.

                                #region Host TypeMark.
                                // Type mark of the opening's host type.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(opn.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                            if (param != null)
                                            {
                                                HostTypeMark = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeMark.

                                #region Host TypeKeyNote.
                                // Keynote of the opening's host type.
                                try
                                {
                                    //BuiltInParameter.KEYNOTE_PARAM         
                                    // -1140422                               
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(opn.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                            if (param != null)
                                            {
                                                HostTypeKeyNote = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeKeyNote.

                                #region Host Comments
                                // Comments of the opening's host instance.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                    //  -1010106  
                                    if (string.IsNullOrEmpty(this.HostComments) && opn.Host != null)
                                    {
                                        param = opn.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (param != null)
                                        {
                                            HostComments = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Comments
                            }
                        }
                        else if (Element is Autodesk.Revit.DB.DividedSurface)
                        {
                            // Divided surfaces are handled like openings, through
                            // DividedSurface.Host. A null host sets nothing.
                            Autodesk.Revit.DB.DividedSurface dsrf = Element as Autodesk.Revit.DB.DividedSurface;
                            if (dsrf.Host != null)
                            {
                                // Id text, element and category of the divided surface's host,
                                // with no null check on Category beyond the stage-2 try.
                                this.HostID = dsrf.Host.Id.IntegerValue.ToString();
                                this.HostElement = dsrf.Host;
                                this.HostCategory = dsrf.Host.Category.Name;
                                #region Host Family, type and name.
                                string hostFamilyAndTypeName = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                // Family and type of the divided surface's host, written by ref.
                                GetFamilyAndTypeInfo(dsrf.Host, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                #endregion // Host Family, type and name.

                                #region Host Mark.
                                // Mark of the divided surface's host, only if HostMark is still
                                // empty.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        param = dsrf.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                        if (param != null)
                                        {
                                            HostMark = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Mark.

                                #region Host TypeMark.
                                // Type mark of the divided surface's host type.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(dsrf.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                            if (param != null)
                                            {
                                                HostTypeMark = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeMark.

                                #region Host TypeKeyNote.
                                // Keynote of the divided surface's host type.
                                try
                                {
                                    //BuiltInParameter.KEYNOTE_PARAM         
                                    // -1140422                               
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(dsrf.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                            if (param != null)
                                            {
                                                HostTypeKeyNote = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeKeyNote.

                                #region Host Comments
                                // Comments of the divided surface's host instance.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                    //  -1010106  
                                    if (string.IsNullOrEmpty(this.HostComments) && dsrf.Host != null)
                                    {
                                        param = dsrf.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (param != null)
                                        {
                                            HostComments = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Comments
                            }
                        }
                        else if (Element is Autodesk.Revit.DB.DetailCurve)
                        {
                            #region Host Stuffs for Grids or Reference planes
                            // Detail curves have no host element, so the view that owns them
                            // stands in as host. The branch has its own try, so a failure here
                            // ends only this branch, and stages 3 and 4 still run.
                            try
                            {
                                Autodesk.Revit.DB.DetailCurve dtlCurve = Element as Autodesk.Revit.DB.DetailCurve;
                                // OwnerViewId is resolved and cast with as. If the id resolves to
                                // something that is not a View, the cast yields null and nothing
                                // is set.
                                Autodesk.Revit.DB.View dtlOwnerView = GetElement(Element.Document, dtlCurve.OwnerViewId) as Autodesk.Revit.DB.View;
                                if (dtlOwnerView != null)
                                {
                                    // The owner view supplies HostID, HostElement and HostCategory
                                    // just as a real host element would.
                                    this.HostID = dtlOwnerView.Id.IntegerValue.ToString();
                                    this.HostElement = dtlOwnerView;
                                    this.HostCategory = dtlOwnerView.Category.Name;

                                    #region Host Family, type and name.
                                    string hostFamilyAndTypeName = string.Empty;
                                    Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                    // Family and type are taken from the view through the same
                                    // helper used for model elements.
                                    GetFamilyAndTypeInfo(dtlOwnerView, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                    #endregion // Host Family, type and name.

                                    // Unlike the model-element branches, mark and type mark are
                                    // both set to the view name unconditionally, overwriting any
                                    // earlier values.
                                    this.HostMark = dtlOwnerView.Name;
                                    this.HostTypeMark = dtlOwnerView.Name;
                                    if (string.IsNullOrEmpty(this.HostComments))
                                    {
                                        // GetParameterValueString reads the view's comments
                                        // parameter. Any exception leaves HostComments as it was.
                                        try { this.HostComments = GetParameterValueString(dtlOwnerView, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS); }
                                        catch { }
                                    }
                                }
                            }
                            catch { }
                            #endregion // Host Stuffs for Grids or Reference planes
                        }
                        else if (Element is Autodesk.Revit.DB.ModelCurve)
                        {
                            #region Host Stuffs for Model Curve
                            // Model curves use a level as host: the cached LevelObject if one is
                            // already known, otherwise the level GetLevel finds for the element.
                            try
                            {
                                // crvLevel is a local. Unlike the spatial-element branch, a level
                                // found by GetLevel here is not stored back into _levelObject.
                                Autodesk.Revit.DB.Level crvLevel = this.LevelObject;
                                if (crvLevel == null)
                                    crvLevel = GetLevel(Element);
                                if (crvLevel != null)
                                {
                                    this.HostID = crvLevel.Id.IntegerValue.ToString();
                                    this.HostElement = crvLevel;
                                    // The level's own id, element and category name become the
                                    // host fields.
                                    this.HostCategory = crvLevel.Category.Name;

                                    #region Host Family, type and name.
                                    string hostFamilyAndTypeName = string.Empty;
                                    Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                    GetFamilyAndTypeInfo(crvLevel, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                    #endregion // Host Family, type and name.

                                    // The level name fills both mark fields, overwriting earlier
                                    // values, as in the detail-curve branch.
                                    this.HostMark = crvLevel.Name;
                                    this.HostTypeMark = crvLevel.Name;
                                    if (string.IsNullOrEmpty(this.HostComments))
                                    {
                                        // Comments come from the level's
                                        // ALL_MODEL_INSTANCE_COMMENTS value and are written only
                                        // when HostComments is empty.
                                        try { this.HostComments = GetParameterValueString(crvLevel, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS); }
                                        catch { }
                                    }
                                }
                            }
                            catch { }
                            #endregion // Host Stuffs for Model Curve
                        }
                        else if (Element is Autodesk.Revit.DB.InsulationLiningBase)
                        {
                            #region Host for Insulation and Lining
                            // Insulation and lining use an MEP curve, such as a duct or pipe, as
                            // host. The host is whatever MEPCurve GetMepCurveElement returns for
                            // il. A null result sets nothing.
                            try
                            {
                                Autodesk.Revit.DB.InsulationLiningBase il = Element as Autodesk.Revit.DB.InsulationLiningBase;
                                if (il != null && il.HostElementId != null)
                                {
                                    Autodesk.Revit.DB.MEPCurve hostMepCrv = GetMepCurveElement(il);
                                    if (hostMepCrv != null)
                                    {
                                        // HostID is taken from il.HostElementId, not from
                                        // hostMepCrv.Id, while HostElement and HostCategory come
                                        // from the returned curve.
                                        this.HostID = il.HostElementId.IntegerValue.ToString();
                                        this.HostElement = hostMepCrv;
                                        this.HostCategory = hostMepCrv.Category.Name;

                                        #region Host Family, type and name.
                                        string hostFamilyAndTypeName = string.Empty;
                                        Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                        // Family and type of the MEP curve host, written by ref.
                                        GetFamilyAndTypeInfo(hostMepCrv, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                        #endregion // Host Family, type and name.

                                        #region Host Mark.
                                        // Mark of the MEP curve host, only if HostMark is still
                                        // empty.
                                        try
                                        {
                                            //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                            //  -1001203                                    -1001405
                                            if (string.IsNullOrEmpty(this.HostMark))
                                            {
                                                param = hostMepCrv.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                                if (param != null)
                                                {
                                                    HostMark = param.AsString();
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion // Host Mark.

                                        #region Host TypeMark.
                                        // Type mark of the MEP curve's type element.
                                        try
                                        {
                                            //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                            //  -1001203                                    -1001405
                                            if (string.IsNullOrEmpty(this.HostTypeMark))
                                            {
                                                Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(hostMepCrv, null);
                                                if (typeOwnerElement != null)
                                                {
                                                    param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                                    if (param != null)
                                                    {
                                                        HostTypeMark = param.AsString();
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion // Host TypeMark.

                                        #region Host TypeKeyNote.
                                        // Keynote of the MEP curve's type element.
                                        try
                                        {
                                            //BuiltInParameter.KEYNOTE_PARAM         
                                            // -1140422                               
                                            if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                            {
                                                Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(hostMepCrv, null);
                                                if (typeOwnerElement != null)
                                                {
                                                    param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                                    if (param != null)
                                                    {
                                                        HostTypeKeyNote = param.AsString();
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion // Host TypeKeyNote.

                                        #region Host Comments
                                        // Comments of the MEP curve instance. A failure is
                                        // swallowed like the others.
                                        try
                                        {
                                            //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                            //  -1010106  
                                            if (string.IsNullOrEmpty(this.HostComments) && hostMepCrv != null)
                                            {
                                                param = hostMepCrv.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                if (param != null)
                                                {
                                                    HostComments = param.AsString();
                                                }
                                            }

                                        }
                                        catch { }
                                        #endregion // Host Comments
                                    }
                                }
                            }
                            catch { }
                            #endregion // Host for Insulation and Lining
                        }
                        else if (Element is Autodesk.Revit.DB.SpatialElement)
                        {
                            #region Host for rooms, areas and spaces
                            // Rooms, areas and spaces use their level as host. A level found here
                            // is cached in _levelObject, which LevelObject returns and later calls
                            // reuse instead of calling GetLevel again.
                            if (_levelObject == null)
                            {
                                _levelObject = GetLevel(Element);
                            }

                            if (_levelObject != null)
                            {
                                try
                                {
                                    // A second ElementInfoCS is built around the level. Only its
                                    // _Element is read below, so every host field comes from the
                                    // level element it wraps.
                                    ElementInfoCS levelInfo = new ElementInfoCS(_levelObject, true);
                                    if (levelInfo != null)
                                    {
                                        // Id text, element and category are all read from the
                                        // wrapped level element.
                                        this.HostID = levelInfo._Element.Id.IntegerValue.ToString();
                                        this.HostElement = levelInfo._Element;
                                        this.HostCategory = levelInfo._Element.Category.Name;

                                        #region Host Family, type and name.
                                        string hostFamilyAndTypeName = string.Empty;
                                        Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                        // Family and type of the level element, written into this
                                        // instance's HostFamily and HostType by ref.
                                        GetFamilyAndTypeInfo(levelInfo._Element, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                        #endregion // Host Family, type and name.

                                        #region Host Mark.
                                        // Mark of the level element, only into an empty HostMark.
                                        try
                                        {
                                            //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                            //  -1001203                                    -1001405
                                            if (string.IsNullOrEmpty(this.HostMark))
                                            {
                                                param = levelInfo._Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                                if (param != null)
                                                {
                                                    HostMark = param.AsString();
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion // Host Mark.

                                        #region Host TypeMark.
                                        // Type mark of the level's type element.
                                        try
                                        {
                                            //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                            //  -1001203                                    -1001405
                                            if (string.IsNullOrEmpty(this.HostTypeMark))
                                            {
                                                Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(levelInfo._Element, null);
                                                if (typeOwnerElement != null)
                                                {
                                                    param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                                    if (param != null)
                                                    {
                                                        HostTypeMark = param.AsString();
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion // Host TypeMark.

                                        #region Host TypeKeyNote.
                                        // Keynote of the level's type element.
                                        try
                                        {
                                            //BuiltInParameter.KEYNOTE_PARAM         
                                            // -1140422                               
                                            if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                            {
                                                Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(levelInfo._Element, null);
                                                if (typeOwnerElement != null)
                                                {
                                                    param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                                    if (param != null)
                                                    {
                                                        HostTypeKeyNote = param.AsString();
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion // Host TypeKeyNote.

                                        #region Host Comments
                                        // Comments of the level element. This is the last step of
                                        // the spatial-element branch.
                                        try
                                        {
                                            //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                            //  -1010106  
                                            if (string.IsNullOrEmpty(this.HostComments) && levelInfo._Element != null)
                                            {
                                                param = levelInfo._Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                if (param != null)
                                                {
                                                    HostComments = param.AsString();
                                                }
                                            }

                                        }
                                        catch { }
                                        #endregion // Host Comments
                                    }
                                }
                                catch { }
                            }
                            #endregion // Host for rooms, areas and spaces
                        }
                        else if (Element is Autodesk.Revit.DB.Structure.Rebar)
                        {
                            #region Host for rebar
                            // Rebar takes its host from rb.Host. A null host leaves the Host
                            // fields untouched for the later stages.
                            Autodesk.Revit.DB.Structure.Rebar rb = Element as Autodesk.Revit.DB.Structure.Rebar;
                            if (rb.Host != null)
                            {
                                // Id text, element and category of the rebar host.
                                this.HostID = rb.Host.Id.IntegerValue.ToString();
                                this.HostElement = rb.Host;
                                this.HostCategory = rb.Host.Category.Name;
                                #region Host Family, type and name.
                                string hostFamilyAndTypeName = string.Empty;
                                Autodesk.Revit.DB.Mechanical.Space hostSpace = null;
                                // Family and type of the rebar host, written by ref.
                                GetFamilyAndTypeInfo(rb.Host, ref this.HostFamily, ref this.HostType, ref hostFamilyAndTypeName, ref hostSpace);
                                #endregion // Host Family, type and name.

                                #region Host Mark.
                                // Mark of the rebar host, copied only into an empty HostMark.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostMark))
                                    {
                                        param = rb.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_MARK);
                                        if (param != null)
                                        {
                                            HostMark = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Mark.

                                #region Host TypeMark.
                                // Type mark of the rebar host's type.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_MARK         BuiltInParameter.ALL_TYPE_MARK
                                    //  -1001203                                    -1001405
                                    if (string.IsNullOrEmpty(this.HostTypeMark))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(rb.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_TYPE_MARK);
                                            if (param != null)
                                            {
                                                HostTypeMark = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeMark.

                                #region Host TypeKeyNote.
                                // Keynote of the rebar host's type.
                                try
                                {
                                    //BuiltInParameter.KEYNOTE_PARAM         
                                    // -1140422                               
                                    if (string.IsNullOrEmpty(this.HostTypeKeyNote))
                                    {
                                        Autodesk.Revit.DB.Element typeOwnerElement = GetObjectTypeAsElement(rb.Host, null);
                                        if (typeOwnerElement != null)
                                        {
                                            param = typeOwnerElement.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.KEYNOTE_PARAM);
                                            if (param != null)
                                            {
                                                HostTypeKeyNote = param.AsString();
                                            }
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host TypeKeyNote.

                                #region Host Comments
                                // Comments of the rebar host instance.
                                try
                                {
                                    //BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS    
                                    //  -1010106  
                                    if (string.IsNullOrEmpty(this.HostComments) && rb.Host != null)
                                    {
                                        param = rb.Host.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                        if (param != null)
                                        {
                                            HostComments = param.AsString();
                                        }
                                    }
                                }
                                catch { }
                                #endregion // Host Comments
                            }
                            #endregion // Host for rebar
                        }
                        #endregion // For hosted element like HVAC curve fittings, set Host properties  if not set from Ducts, etc.
                    }
                    catch (Exception) { }
                }


                // Stage 3 runs if no earlier source produced a family or type name. It sets only
                // the names, and leaves HostID, HostElement and HostCategory untouched.
                if (HostFamily == null && HostType == null)
                {
                    #region Host Family, type and name from FABRICATION_PART_HOST_PART.
                    try
                    {
                        // FABRICATION_PART_HOST_PART is read as text. Elements without it get null
                        // here and skip this stage.
                        param = Element.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FABRICATION_PART_HOST_PART);
                        if (param != null)
                        {
                            string fpn = param.AsString();
                            string[] fpns = fpn.Split(':');
                            // The text must split on ':' into exactly two parts. "Rect Duct :
                            // Standard" gives HostFamily "Rect Duct" and HostType "Standard" after
                            // Trim. Text with no colon, or with two colons such as "A:B:C", is
                            // ignored.
                            if (fpns.Length == 2)
                            {
                                this.HostFamily = fpns[0].Trim();
                                this.HostType = fpns[1].Trim();
                            }
                        }
                    }
                    catch (Exception) { }
                    #endregion // Host Family, type and name from FABRICATION_PART_HOST_PART.
                }

                // Stage 4 runs whenever no stage stored a HostElement, whatever the family and
                // type names hold. It reads the parameter selected by HostID_ParameterName as an
                // integer element id.
                if (this.HostElement == null)
                {
                    // This stage has no try of its own, so a failure here lands in the outer
                    // catch.
                    param = Element.get_Parameter(HostID_ParameterName);
                    if (param != null)
                    {
                        int elemId = param.AsInteger();
                        // Only positive ids are used. Zero or a negative value leaves HostID as it
                        // was.
                        if (elemId > 0)
                        {
                            // HostID is written before the lookup, so it keeps the id even when
                            // GetElement finds no element and HostElement stays null.
                            this.HostID = elemId.ToString();

                            #region Set Host Element.
                            // The id is resolved in the wrapped element's document, passed here as
                            // an int instead of an ElementId.
                            Autodesk.Revit.DB.Element hostInstanceElement = GetElement(Element.Document, elemId);
                            if (hostInstanceElement != null)
                            {
                                this.HostElement = hostInstanceElement;
                            }
                            #endregion // Set Host Element.
                        }
                    }
                }
            }
            catch { }
        }
        #endregion // SetHostData()

        #region ICloneable Members
        /// <summary>
        /// Makes a shallow copy with MemberwiseClone. Value fields and strings are copied, but the
        /// clone shares the same Revit Element, HostElement, level and AdditionalProperties
        /// objects. While AdditionalProperties is non-null, adding a property through either
        /// instance is seen by both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

        #region DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)
        /// <summary>
        /// Collects the ids of non-null instances and passes them to DeleteElement in one call. The
        /// list itself must be non-null because the loop runs outside the try. An empty list still
        /// reaches DeleteElement, with no ids. A failure inside DeleteElement is logged via
        /// DebugUtilities.WriteLine and not rethrown, so the caller is not told.
        /// </summary>
        public static void DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)
        {
            List<ElementId> idColl = new List<ElementId>();
            foreach (Autodesk.Revit.DB.FamilyInstance ele in elements)
            {
                // Null entries are skipped, so a list of [a, null, b] yields two ids.
                if (ele != null)
                    idColl.Add(ele.Id);
            }
            try { DeleteElement(doc, idColl); }
            catch (Exception ex) { Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)  ", ex); }
        }
        #endregion // DeleteElements(List<Autodesk.Revit.DB.FamilyInstance> elements, Autodesk.Revit.DB.Document doc)


        #region AddOrRefreshAdditionalProperty(string key, object value
        /// <summary>
        /// Stores a key/value pair in AdditionalProperties, so callers need no set-up. Whether an
        /// existing key is replaced is decided by AddOrRefreshItem. Any exception is logged, and
        /// the call returns normally.
        /// </summary>
        public void AddOrRefreshAdditionalProperty(string key, object value)
        {
            try
            {
                // The collection is created on first use. Clones made before this first call keep
                // a null reference and get their own collection later. Clones made after it share
                // this one.
                if (AdditionalProperties == null)
                {
                    AdditionalProperties = new AdditionalObjects();
                }
                AdditionalProperties.AddOrRefreshItem(key, value);
            }
            catch (Exception ex) { Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" aaaa  ", ex); }
        }
        #endregion // AddOrRefreshAdditionalProperty(string key, object value)

        /// <summary>
        /// Gets element family:type name as string.
        /// </summary>
        /// <param name="element"></param>
        public static string GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)
        {
            // All three outputs start as empty strings. The space output is required by
            // GetFamilyAndTypeInfo but thrown away.
            string familyName = string.Empty;
            string typeName = string.Empty;
            string familyAndTypeName = string.Empty;
            Autodesk.Revit.DB.Mechanical.Space space = null;

            try { GetFamilyAndTypeInfo(element, ref familyName, ref typeName, ref familyAndTypeName, ref space); }
            catch (Exception ex) { Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex); }

            // Only the combined text is returned. If GetFamilyAndTypeInfo throws or never writes
            // it, the caller gets an empty string.
            return familyAndTypeName;
        }

        /// <summary>
        /// Gets represent element family:type name as string.
        /// </summary>
        /// <param name="familySymbol"></param>
        public static string GetFamilyAndTypeName(Autodesk.Revit.DB.FamilySymbol familySymbol)
        {
            try
            {
                // The format is family name, space, colon, space, type name: family "Desk" with
                // type "1500 x 750" gives "Desk : 1500 x 750". A null symbol or a null Family
                // throws and is caught below.
                string familyAndTypeName = familySymbol.Family.Name + " : " + familySymbol.Name;
                return familyAndTypeName;
            }
            catch (Exception ex) { Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex); }
            // Returned after a logged exception, so this overload never returns null.
            return "Unknown type";
        }

        #region GetFamilyName(Autodesk.Revit.DB.ElementType elementType)
        /// <summary>
        /// Gets family name of the element type. this works for FamilySymbol also.
        /// </summary>
        /// <param name="elementType">elementType can be obtained by Document.GetElementType().</param>
        /// <returns></returns>
        /// 
        public static string GetFamilyName(Autodesk.Revit.DB.ElementType elementType)
        {
            // The family name comes from the type's ALL_MODEL_FAMILY_NAME parameter, which is why
            // any ElementType works and not only FamilySymbol.
            try
            {
                // If GetParameter yields null, the AsString call throws and the method logs the
                // error and returns an empty string.
                string familyName = GetParameter(elementType, Autodesk.Revit.DB.BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
                return familyName;
            }
            catch (Exception ex) { Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" GetFamilyName(Autodesk.Revit.DB.ElementType elementType)  ", ex); }
            return "";
        }
        #endregion // GetFamilyName(Autodesk.Revit.DB.ElementType elementType)

        #region DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)
        /// <summary>
        /// Same as the FamilyInstance overload but for any Element. Null entries are dropped and
        /// the rest are deleted in one batched DeleteElement call, with failures logged.
        /// </summary>
        public static void DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)
        {
            List<ElementId> idColl = new List<ElementId>();
            foreach (Autodesk.Revit.DB.Element ele in elements)
            {
                if (ele != null)
                    idColl.Add(ele.Id);
            }
            try { DeleteElement(doc, idColl); }
            catch (Exception ex) { Tallenex.Revit.LorroZo.Utilities.DebugUtilities.WriteLine(" DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)  ", ex); }
        }
        #endregion // DeleteElements(List<Autodesk.Revit.DB.Element> elements, Autodesk.Revit.DB.Document doc)

        #region IsElementLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.UI.UIDocument uiDocument)
        public static bool IsElementLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.UI.UIDocument uiDocument)
        {
            // Uses the UI document's database document. A null uiDocument throws inside the try,
            // and the method returns false.
            try { return IsElementLinked(element, uiDocument.Document); }
            catch { return false; }
        }
        #endregion // IsElementLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.UI.UIDocument uiDocument)

        #region IsElementLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Document projectDocument)
        /// <summary>
        /// An element counts as linked when its document's PathName differs from the project
        /// document's. The != test is an ordinal, case-sensitive string comparison, so paths that
        /// differ only in letter case count as different documents.
        /// </summary>
        public static bool IsElementLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Document projectDocument)
        {
            try
            {
                // A null element or element document short-circuits to false. A null
                // projectDocument throws, and the catch also leads to false.
                if (element != null && element.Document != null && element.Document.PathName != projectDocument.PathName)
                { return true; }
            }
            catch { }
            // Reached when the element is not linked and after any exception, so false can also
            // mean the check could not be made.
            return false;
        }
        #endregion // IsElementLinked(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Document projectDocument)

        #region Element properties.
        /// <summary>
        /// Provides level object for a hosted element from common Revit host properties.
        /// </summary>
        public Autodesk.Revit.DB.Level LevelObject { get { return _levelObject; } }

        /// <summary>
        /// HostElement has a public setter. SetHostData's last stage runs only when HostElement is
        /// null, so setting it beforehand skips the integer id lookup.
        /// </summary>
        public Autodesk.Revit.DB.Element HostElement
        {
            get { return _HostElement; }
            set { _HostElement = value; }
        }
        /// <summary>
        /// Read-only view of _Element. SetHostData reads this without a null check, so a null
        /// Element makes the first parameter read throw into the outer catch, and no Host field is
        /// set.
        /// </summary>
        public Autodesk.Revit.DB.Element Element
        {
            get { return _Element; }
        }
        /// <summary>
        /// Plain get/set over the readOnly field, with no checks or side effects.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }
        /// <summary>
        /// Returns the stored elementDocument field, which is separate from Element.Document.
        /// SetHostData resolves every id through Element.Document, not through this property.
        /// </summary>
        public Autodesk.Revit.DB.Document ElementDocument
        {
            get { return elementDocument; }
        }
        #endregion // Element properties.
    }
}

/*
 * Holds the cut-out records for a Revit document and keeps them in step with a persistence store
 * on that document; an older path instead writes the whole list as XML into a project-information
 * text parameter. Loading goes through the DeserializeSchema methods, which fetch the stored list
 * and attach the store to _openingsPersistance. They then drop entries whose element is gone or is
 * not a Generic Model, and write the result back. After that, add and remove calls change the list
 * and, while _openingsPersistance is set, push each change to the store and save at once. Nearly
 * every method catches its own exceptions, so failures show up as null results or unchanged state.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

using System.Windows;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common.Openings.Serialization
{
    public class PelreLia_CutOuts
    {
        /// <summary>
        /// Name of the project-information text parameter that Serialize and the commandData
        /// Deserialize overload use for the XML form.
        /// </summary>
        public static string PelreLia_Openings_ParameterName = "PelreLia_Openings";

        public List<PelreLia_CutOut> CutOuts;


        /// <summary>
        /// Left out of the XML, so clones and parameter round trips come back with this null. The
        /// DeserializeSchema methods and SerializeShema set it, and while it is null, add and
        /// remove change only the list.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OpeningsProjectInfoPersistence _openingsPersistance; 

        /// <summary>
        /// Used by the XML serializer, which needs a parameterless constructor. CutOuts stays null
        /// here, so AddCutOut does nothing until a list is assigned.
        /// </summary>
        public PelreLia_CutOuts()
        {

        }
        /// <summary>
        /// With initUids false this matches the parameterless constructor and leaves CutOuts null.
        /// </summary>
        public PelreLia_CutOuts(bool initUids)
        {
            if (initUids)
            {
                CutOuts = new List<PelreLia_CutOut>();
            }
        }


        /// <summary>
        /// Takes out only the first entry with a matching UID, first from the store (then saved)
        /// and then from the list. If the store call throws, the list entry is still removed.
        /// </summary>
        public void RemoveCutOut(string uid)
        {
            if (string.IsNullOrEmpty(uid) || CutOuts == null)
            {
                return;
            }

            foreach (var item in CutOuts)
            {
                if (item.UID == uid)
                {
                    try
                    {
                        if (_openingsPersistance != null)
                        {
                            _openingsPersistance.RemoveCutOut(item);
                            _openingsPersistance.Serialize(false);
                        }
                    }
                    catch
                    {
                    }
                    // Removing during enumeration works only because the loop breaks at once;
                    // without the break, the next MoveNext would throw InvalidOperationException.
                    CutOuts.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// The store is written first, keyed by UID, and saved; the list gets the item even if that
        /// throws. No repeated-UID check is made here, so repeats can build up until
        /// RemoveDuplicates runs on a load by Document.
        /// </summary>
        public void AddCutOut(PelreLia_CutOut cutOut)
        {
            if (CutOuts != null)
            {
                try
                {
                    if (_openingsPersistance != null)
                    {
                        _openingsPersistance.SetCutOut(cutOut.UID, cutOut);
                        _openingsPersistance.Serialize(false);
                    }
                }
                catch{}
                CutOuts.Add(cutOut);
            }
        }

        /// <summary>
        /// Does the same as RemoveCutOut: the first UID match is removed from the store, the store
        /// is saved, and then the entry is dropped from the list.
        /// </summary>
        public void DeleteCutOut(string uid)
        {
            if (string.IsNullOrEmpty(uid) || CutOuts == null)
            {
                return;
            }

            foreach (var item in CutOuts)
            {
                if (item.UID == uid)
                {
                    try
                    {
                        if (_openingsPersistance != null)
                        {
                            _openingsPersistance.RemoveCutOut(item);
                            _openingsPersistance.Serialize(false);
                        }
                    }
                    catch
                    {
                    }
                    CutOuts.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the XML form from the given parameter; a null parameter, an empty value or a
        /// failed parse all give null.
        /// </summary>
        public static PelreLia_CutOuts Deserialize(Autodesk.Revit.DB.Parameter parameter)
        {
            if (parameter == null)
            {
                return null;
            }

            string serialized = parameter.AsString();

            if (string.IsNullOrEmpty(serialized))
            {
                return null;
            }

            if (string.IsNullOrEmpty(serialized))
            {
                return null;
            }

            try
            {
                PelreLia_CutOuts cutOuts = Utilities.Serializer.DeserializeXml(serialized, typeof(PelreLia_CutOuts)) as PelreLia_CutOuts;
                return cutOuts;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up the parameter named by PelreLia_Openings_ParameterName on the active document's
        /// project information. Any exception, including a missing active document, gives null, and
        /// the result has no store attached.
        /// </summary>
        public static PelreLia_CutOuts Deserialize(ExternalCommandData commandData)
        {
            try
            {
                var parameter = commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(PelreLia_Openings_ParameterName);
                if (parameter == null)
                {
                    return null;
                }


                var serialized = parameter.AsString();
                if (serialized == null)
                {
                    return null;
                }
                if (serialized == "")
                {
                    return null;
                }
                PelreLia_CutOuts cutOuts = Utilities.Serializer.DeserializeXml(serialized, typeof(PelreLia_CutOuts)) as PelreLia_CutOuts;
                return cutOuts;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loads from the active document's store, attaches that store, prunes invalid entries and
        /// writes the pruned list back, opening a transaction if one is needed. Returns null if
        /// GetCutOuts gives null or anything throws.
        /// </summary>
        public static PelreLia_CutOuts DeserializeSchema(ExternalCommandData commandData)
        {
            try
            {

                OpeningsProjectInfoPersistence persistence = OpeningsProjectInfoPersistence.Init(commandData.Application.ActiveUIDocument.Document, true);
                var cutOuts = persistence.GetCutOuts();
                if (cutOuts != null)
                {
                    cutOuts._openingsPersistance = persistence;
                    RemoveNotExistingCutOuts(cutOuts, commandData);
                    cutOuts.SerializeShema(commandData);
                }

                return cutOuts; 
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Sets changeType to None on each non-null entry; a null CutOuts list throws out of this
        /// method.
        /// </summary>
        private static void RemoveChangeTypes(PelreLia_CutOuts co)
        {
            foreach (var item in co.CutOuts)
            {
                if (item != null)
                {
                    item.changeType = ElementChangeType.None; 
                }
            }
        }

        /// <summary>
        /// Returns the first document from DocumentManager.GetAllDocuments whose store holds at
        /// least one cut-out, pruned against that document but not written back. fromLinked turns
        /// true when that document's PathName differs from the active one. If none qualifies, it
        /// falls back to the active document the same way DeserializeSchema(commandData) does. An
        /// exception during the search returns null and skips that fallback.
        /// </summary>
        public static PelreLia_CutOuts DeserializeSchemaLocalOrLinked(ExternalCommandData commandData, ref bool fromLinked)
        {
            try
            {
                List<Document> allDocuments = DocumentManager.GetAllDocuments(commandData.Application.ActiveUIDocument.Document, true);

                fromLinked = false;

                foreach (var doc in allDocuments)
                {
                    OpeningsProjectInfoPersistence persistence = OpeningsProjectInfoPersistence.InitIfExists(doc);
                    if (persistence != null)
                    {
                        var cutOuts = persistence.GetCutOuts();
                        if (cutOuts != null && cutOuts.CutOuts != null && cutOuts.CutOuts.Count > 0)
                        {
                            cutOuts._openingsPersistance = persistence;
                            RemoveNotExistingCutOuts(cutOuts, doc);

                            if (doc.PathName != commandData.Application.ActiveUIDocument.Document.PathName)
                            {
                                fromLinked = true;
                            }

                            return cutOuts; 
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            // This fallback is outside any try, so errors from Init or GetCutOuts reach the
            // caller.
            OpeningsProjectInfoPersistence persistenceLocal = OpeningsProjectInfoPersistence.Init(commandData.Application.ActiveUIDocument.Document, true);
            var cutOutsLocal = persistenceLocal.GetCutOuts();

            if (cutOutsLocal != null)
            {
                cutOutsLocal._openingsPersistance = persistenceLocal;
                RemoveNotExistingCutOuts(cutOutsLocal, commandData);
                cutOutsLocal.SerializeShema(commandData);
            }

            return cutOutsLocal; 
        }

        /// <summary>
        /// Works like the commandData overload but also drops repeated UIDs before writing back. It
        /// calls SerializeShema(Document) directly, which opens no transaction of its own.
        /// </summary>
        public static PelreLia_CutOuts DeserializeSchema(Document doc)
        {
            try
            {

                OpeningsProjectInfoPersistence persistence = OpeningsProjectInfoPersistence.Init(doc, true);
                var cutOuts = persistence.GetCutOuts();
                if (cutOuts != null)
                {
                    cutOuts._openingsPersistance = persistence;
                    RemoveNotExistingCutOuts(cutOuts, doc);
                    RemoveDuplicates(cutOuts);
                    cutOuts.SerializeShema(doc);
                }

                return cutOuts;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the list from the end and keeps the first entry seen for each UID, so the last
        /// occurrence wins and the kept list comes out reversed. For example, UIDs [A1, B, A2] go
        /// i=2 keep A2, i=1 keep B, i=0 skip A1, giving [A2, B].
        /// </summary>
        private static void RemoveDuplicates(PelreLia_CutOuts cutOuts)
        {
            var found = new List<PelreLia_CutOut>();

            try
            {
                if (cutOuts != null && cutOuts.CutOuts != null)
                {
                    for (int i = cutOuts.CutOuts.Count - 1; i >= 0; i--)
                    {
                        if (!found.Any(x => x.UID == cutOuts.CutOuts[i].UID))
                        {
                            found.Add(cutOuts.CutOuts[i]);
                        }
                    }
                }

                cutOuts.CutOuts = found;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deep-copies by writing XML and reading it back, so _openingsPersistance is not carried
        /// over. Null input or a failed round trip gives null.
        /// </summary>
        public static PelreLia_CutOuts Clone(PelreLia_CutOuts cutOutsToClone)
        {
            try
            {
                if (cutOutsToClone != null)
                {
                    var serialized = Utilities.Serializer.SerializeXml(cutOutsToClone);
                    PelreLia_CutOuts output = Utilities.Serializer.DeserializeXml(serialized, typeof(PelreLia_CutOuts)) as PelreLia_CutOuts;
                    return output;
                }
            }
            catch
            {
            }

            return null; 
        }

        /// <summary>
        /// Passes the active document to the Document overload; any error, including a missing
        /// active document, is swallowed.
        /// </summary>
        public static void RemoveNotExistingCutOuts(PelreLia_CutOuts cutOuts, ExternalCommandData commandData)
        {
            try
            {
                RemoveNotExistingCutOuts(cutOuts, commandData.Application.ActiveUIDocument.Document); 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops an entry when its Id resolves to no element, to an element with no category, or to
        /// one outside the Generic Model category, removing it from the store before the list.
        /// _openingsPersistance must be set: if it is null, the store call throws inside the
        /// per-item try and that entry stays in the list.
        /// </summary>
        public static void RemoveNotExistingCutOuts(PelreLia_CutOuts cutOuts, Document doc)
        {
            try
            {
                if(cutOuts!=null && cutOuts.CutOuts!=null && doc!=null)
                {
                    // Looping backwards keeps RemoveAt from shifting entries that are still to be
                    // checked.
                    for (var i=cutOuts.CutOuts.Count-1; i>=0; i--)
                    {
                        try
                        {
                            var element = ElementInfoCS.GetElement(doc, cutOuts.CutOuts[i].Id);
                            if (element == null)
                            {
                                cutOuts._openingsPersistance.RemoveCutOut(cutOuts.CutOuts[i]);
                                cutOuts.CutOuts.RemoveAt(i);
                            }
                            else if (element.Category == null)
                            {
                                cutOuts._openingsPersistance.RemoveCutOut(cutOuts.CutOuts[i]);
                                cutOuts.CutOuts.RemoveAt(i); 
                            }
                            else if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel)
                            {
                                cutOuts._openingsPersistance.RemoveCutOut(cutOuts.CutOuts[i]);
                                cutOuts.CutOuts.RemoveAt(i); 
                            }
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

        //Remove from schema cut outs models that not exists in memory (if a file has more then one model)
        public static void RemoveNotExistingCutOutsInverse(PelreLia_CutOuts cutOuts, Document doc)
        {
            // Applies the same three checks to every entry now in the store rather than to this
            // list, and removes failures from the store only, leaving CutOuts unchanged. With
            // _openingsPersistance null, the outer catch ends it with nothing removed.
            try
            {
                if (cutOuts != null && cutOuts.CutOuts != null && doc != null)
                {
                    var cutOutsAll = cutOuts._openingsPersistance.GetCutOuts();

                    if (cutOutsAll != null && cutOutsAll.CutOuts != null && doc != null)
                    {
                        for (var i = cutOutsAll.CutOuts.Count - 1; i >= 0; i--)
                        {
                            try
                            {
                                var element = ElementInfoCS.GetElement(doc, cutOutsAll.CutOuts[i].Id);
                                if (element == null)
                                {
                                    cutOuts._openingsPersistance.RemoveCutOut(cutOutsAll.CutOuts[i]);
                                }
                                else if (element.Category == null)
                                {
                                    cutOuts._openingsPersistance.RemoveCutOut(cutOutsAll.CutOuts[i]);
                                }
                                else if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel)
                                {
                                    cutOuts._openingsPersistance.RemoveCutOut(cutOutsAll.CutOuts[i]);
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

        /// <summary>
        /// Opens a transaction named "Cut Opening" only when the active document is not already
        /// modifiable, then writes through SerializeShema(Document). Inside a caller's transaction,
        /// the writes join that transaction instead.
        /// </summary>
        public void SerializeShema(ExternalCommandData commandData)
        {
            Transaction t = null;
            try
            {
                if (commandData.Application.ActiveUIDocument.Document.IsModifiable == false)
                {
                    try
                    {
                        t = new Transaction(commandData.Application.ActiveUIDocument.Document);
                        t.Start("Cut Opening");
                    }
                    catch { }
                }
            }
            catch { }

            try
            {
                SerializeShema(commandData.Application.ActiveUIDocument.Document);
            }
            catch { }

            try
            {
                // t is null when the document was already modifiable or the start failed, so in
                // those cases nothing is committed here.
                if (t != null)
                {
                    if (t.GetStatus() == TransactionStatus.Started)
                    {
                        t.Commit();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebinds _openingsPersistance to a store for doc, writes each non-null entry keyed by
        /// UID, purges store entries that fail the element checks, and saves last. Because writing
        /// comes before purging, entries of this list that fail the checks are purged as well. A
        /// null CutOuts list throws in the loop, and nothing is saved.
        /// </summary>
        public void SerializeShema(Document doc)
        {
            using (PerfTimer ptResult = new PerfTimer("SERIALIZE SCHEMA"))
            {
                try
                {
                    _openingsPersistance = OpeningsProjectInfoPersistence.Init(doc, true);

                    foreach (var item in CutOuts)
                    {
                        if (item != null)
                        {
                            _openingsPersistance.SetCutOut(item.UID, item);
                        }
                    }

                    RemoveNotExistingCutOutsInverse(this, doc);

                    _openingsPersistance.Serialize(false);
                }
                catch { }
            }
        }


        /// <summary>
        /// With serialzeToLinked true this does nothing. Otherwise it writes like
        /// SerializeShema(Document) but skips the purge, so store entries whose elements are gone
        /// or are not Generic Models are kept.
        /// </summary>
        public void SerializeShemaLocalOrLinked(Document doc, bool serialzeToLinked)
        {
            try
            {
                if (!serialzeToLinked)
                {
                    _openingsPersistance = OpeningsProjectInfoPersistence.Init(doc, true);

                    foreach (var item in CutOuts)
                    {
                        if (item != null)
                        {
                            _openingsPersistance.SetCutOut(item.UID, item);
                        }
                    }

                    _openingsPersistance.Serialize(false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the whole list as XML into the project-information parameter. A null or empty
        /// list writes an empty string, which both Deserialize overloads read back as null. A
        /// missing parameter or a failed Set leaves the document unchanged.
        /// </summary>
        public void Serialize(ExternalCommandData commandData)
        {
            try
            {
                Parameter param = null;
                try
                {
                    param = commandData.Application.ActiveUIDocument.Document.ProjectInformation.get_Parameter(PelreLia_Openings_ParameterName);
                }
                catch
                { 
                    param = null;
                }

                if (param != null)
                {
                    if (this.CutOuts == null)
                    {
                        param.Set(string.Empty);
                    }
                    else if (this.CutOuts.Count == 0)
                    {
                        param.Set(string.Empty);
                    }
                    else
                    {
                        string serialized = Utilities.Serializer.SerializeXml(this);
                        param.Set(serialized);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes each entry by UID through RemoveCutOut, so with a store attached each removal is
        /// saved separately. A null argument or null item ends the loop at that point.
        /// </summary>
        public void RemoveCutOuts(List<PelreLia_CutOut> cutOuts)
        {
            try
            {
                foreach (var item in cutOuts)
                {
                    this.RemoveCutOut(item.UID);
                }
            }
            catch
            {
            }
        }
    }
}

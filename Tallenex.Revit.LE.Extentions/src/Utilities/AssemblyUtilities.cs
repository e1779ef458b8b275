/*
 * Filters lists of assembly element ids. One method keeps a single instance per assembly type
 * name; the other keeps instances that allow assembly views. Both return an empty or partial list
 * instead of throwing, skipping any element whose lookup or check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;


using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public static class AssemblyUtilities
    {
        /// <summary>
        /// Keeps the first id for each AssemblyTypeName in input order. It skips null, invalid and
        /// repeated ids, and elements that are not an AssemblyInstance. For ids 5, 7, 5, 9, where 5
        /// and 9 share a type name, the result is 5, 7.
        /// </summary>
        public static List<ElementId> GetUniqeAssemblies(Document doc, List<ElementId> createdAssemblies)
        {
            List<ElementId> uniqeAssemblies = new List<ElementId>();
            List<string> asseblyNames = new List<string>();

            try
            {
                // getting assemblies
                foreach (ElementId elId in createdAssemblies)
                {
                    if (elId != null && elId != ElementId.InvalidElementId && !uniqeAssemblies.Any(x => x.IntegerValue == elId.IntegerValue))
                    {
                        try
                        {
                            AssemblyInstance elAss = ElementInfoCS.GetElement(doc, elId) as AssemblyInstance;

                            if (elAss != null && !asseblyNames.Contains(elAss.AssemblyTypeName))
                            {
                                asseblyNames.Add(elAss.AssemblyTypeName);
                                uniqeAssemblies.Add(elId);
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

            return uniqeAssemblies;
        }

        /// <summary>
        /// A null list yields an empty result, and an instance whose check throws is left out.
        /// </summary>
        public static List<ElementId> GetCreatedAssembliesForViews(List<AssemblyInstance> createdAssemblies)
        {
            List<ElementId> viewAssemblies = new List<ElementId>();

            try
            {
                if (createdAssemblies != null)
                {
                    foreach (AssemblyInstance ai in createdAssemblies)
                    {
                        try
                        {
                            if (ai.AllowsAssemblyViewCreation())
                                viewAssemblies.Add(ai.Id);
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

            return viewAssemblies;
        }
    }
}

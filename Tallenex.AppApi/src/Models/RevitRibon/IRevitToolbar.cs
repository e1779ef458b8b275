/*
 * Contract to create a toolbar on a Revit application, returning a list of strings, and to hide
 * it.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace Tallenex.AppApi.Models.RevitRibon
{
    public interface IRevitToolbar
    {
        List<string> CreateToolbar(UIControlledApplication application);
        void HideToolbar(UIControlledApplication application);
    }
}

/*
 * Implements the Revit updater interface with an Execute that does nothing, plus helpers that
 * register or unregister it with UpdaterRegistry. The static helpers build a throwaway instance
 * from an add-in id and a GUID only to obtain its UpdaterId. The instance RegisterUpdater overload
 * also stores the document, command data and modeless form taken from the active application.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Data;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.ElementsFilter;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.Common
{
  public class MyTriger : IUpdater
  {
    AddInId addinID;
    UpdaterId updaterID;
    public static bool m_updateActive = false;
    public Document _document;
    public ExternalCommandData _commandData;
    public ICollection<ElementId> elementIds;
    public EventHandler callbackRefresh;
    public System.Windows.Forms.Form modifyFormModless;
    /// <summary>
    /// This constructor leaves updaterID null, so GetUpdaterId returns null until the command-data
    /// RegisterUpdater overload sets it.
    /// </summary>
    public MyTriger() { }

    public MyTriger(AddInId id,Guid updaterIDGuid)
    {
      addinID = id;
      updaterID = new UpdaterId(addinID, updaterIDGuid);
    }
    
    /////////////////////
    //Implement IUpdater
    /////////////////////
    //
    public string GetAdditionalInformation()
    {
      return Tallenex.Mui.Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
    }

    public ChangePriority GetChangePriority()
    {
      return ChangePriority.FloorsRoofsStructuralWalls;
    }

    public UpdaterId GetUpdaterId()
    {
      return updaterID;
    }

    public string GetUpdaterName()
    {
      return Tallenex.Mui.Localization.GetString("globalCaptionElemetsStateUpdater");
    }

    public static void RegisterUpdater(AddInId addInId, System.Guid updaterIDGuid)
    {
      IUpdater theUpdater = new Tallenex.Revit.LE.Extentions.Common.MyTriger(addInId, updaterIDGuid);
      // The registration check makes repeated calls harmless instead of registering the same id
      // twice.
      if (!UpdaterRegistry.IsUpdaterRegistered(theUpdater.GetUpdaterId()))
      {
        // The true argument registers the updater as optional.
        UpdaterRegistry.RegisterUpdater(theUpdater, true);
      }
    }
    public void SetModifyForm(ref System.Windows.Forms.Form modifyFormModless)
    {
      this.modifyFormModless = modifyFormModless;
    }


    public void RegisterUpdater(IUpdater updater)
    {
       if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
      {
        UpdaterRegistry.RegisterUpdater(updater, true);
      }
    }
    public static void UnregisterUpdater(AddInId addInId, System.Guid updaterIDGuid)
    {
      try
      {
        IUpdater theUpdater = new Tallenex.Revit.LE.Extentions.Common.MyTriger(addInId, updaterIDGuid);
        // A fresh instance is enough here, because the registry is queried and cleared by
        // UpdaterId alone.
        if (UpdaterRegistry.IsUpdaterRegistered(theUpdater.GetUpdaterId()))
        {
          UpdaterRegistry.UnregisterUpdater(theUpdater.GetUpdaterId());
        }
      }
      catch(Exception ex)
      {
        DebugUtilities.WriteLine(" UnregisterUpdater(AddInId addInId)  ", ex);
      }
    }

    public void Execute(UpdaterData data)
    {
    }

    /// <summary>
    /// Takes the add-in id from the active application. A null commandData does nothing, and any
    /// exception, such as one from a missing active document, is swallowed, leaving whichever
    /// fields were set before it.
    /// </summary>
    public void RegisterUpdater(ExternalCommandData commandData, Guid updaterIDGuid, System.Windows.Forms.Form formModless)
    {
      if (commandData != null)
      {
        try
        {
          addinID = commandData.Application.ActiveAddInId;
          updaterID = new UpdaterId(addinID, updaterIDGuid);
          _document = commandData.Application.ActiveUIDocument.Document;
          _commandData = commandData;
          modifyFormModless = formModless;
          RegisterUpdater(this);
        }
        catch
        {
        }
      }
    }
  }
}

// Stand-in for the CAD host's API type UIControlledApplication.
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    /// <summary>What an add-in gets at start and shutdown: the ribbon and the session's events.</summary>
    public class UIControlledApplication
    {
        /// <summary>The tab that panels made without a tab name go on.</summary>
        private const string AddInsTab = "Add-Ins";

        private readonly UIApplication application;
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>> { { AddInsTab, new List<RibbonPanel>() } };

        /// <summary>Stand-in only: the host's session, whose events this passes on.</summary>
        public UIControlledApplication(UIApplication application) { this.application = application; }

        /// <summary>Stand-in only: the tab names, in the order they were made.</summary>
        public IEnumerable<string> RibbonTabNames => tabs.Keys;

        public event EventHandler<IdlingEventArgs> Idling
        {
            add { application.Idling += value; }
            remove { application.Idling -= value; }
        }

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.ContainsKey(tabName))
                throw new Exceptions.ArgumentException("Tab '" + tabName + "' already exists.");
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel(AddInsTab, panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            RibbonPanel panel = new RibbonPanel(panelName);
            tabs[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels(AddInsTab);
        public List<RibbonPanel> GetRibbonPanels(string tabName) => new List<RibbonPanel>(tabs[tabName]);
    }
}

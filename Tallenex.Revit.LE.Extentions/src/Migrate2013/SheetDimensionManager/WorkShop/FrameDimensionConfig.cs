/*
 * Holds the frame dimension settings for one assembly view type and loads or saves them as XML.
 * GetConfig picks a file name from the view type and deserializes it. On success it stores the
 * name, initializes item units, forces the sheeting visibility flag and recomputes ReadOnly. On a
 * null result or an exception it builds the defaults from InitDefault instead. Persist runs each
 * item's OnSaveProjectUnits before serializing to the stored file name, the counterpart of
 * InitProjectUnits after loading.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using Autodesk.Revit.DB;

using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop.VM;
using Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    public class FrameDimensionConfig : IRuleParameterExtendedProvider, INotifyPropertyChanged
    {
        #region Variables
        //XML config
        public string _configFileName = "FrameDimensionsConfig.xml";
        [XmlIgnore]
        public string image = "Resources\\Images\\WorkShop\\Dimensions.png";
        private bool _readOnly;

        private List<FrameDimensionConfigItem> _frameDimensionsConfigItems;
        private GraphicsConfig _viewGraphicsConfig = new GraphicsConfig();
        private List<ElementIdAndName> _allDimensionTypes = new List<ElementIdAndName>();
        private bool _isVisible = true;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Unlike IMAGE, changing ReadOnly raises no PropertyChanged.
        /// </summary>
        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }
        [XmlIgnore]
        public string IMAGE
        {
            get { return image; }
            set
            {
                image = value;
                OnPropertyChanged("IMAGE");
            }
        }

        public GraphicsConfig ViewGraphicsConfig { get => _viewGraphicsConfig; set => _viewGraphicsConfig = value; }
        public List<FrameDimensionConfigItem> FrameDimensionsConfigItems { get => _frameDimensionsConfigItems; set => _frameDimensionsConfigItems = value; }
        [XmlIgnore]
        public List<ElementIdAndName> AllDimensionTypes { get => _allDimensionTypes; set => _allDimensionTypes = value; }
        #endregion

        public FrameDimensionConfig()
        {
        }

        /// <summary>
        /// Replaces the item list with defaults for the view type; an unlisted view type ends with
        /// an empty list and untouched graphics settings. Each item gets InvalidElementId as its
        /// dimension type and 1.5 as its distance.
        /// </summary>
        public void InitDefault(AssemblyViewType viewType)
        {
            _frameDimensionsConfigItems = new List<FrameDimensionConfigItem>();
            double DEFAULT_DISTANCE_FROM_WALL = 1.5;

            switch (viewType)
            {
                // The top view's defaults are fixed: one horizontal chain at the bottom and one
                // vertical chain at the right.
                case AssemblyViewType.ConstructionTop:
                    {
                        this.ReadOnly = true;
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Horizontal, ElementId.InvalidElementId, FrameDimensionPositionType.Bottom, DEFAULT_DISTANCE_FROM_WALL, true));
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Vertical, ElementId.InvalidElementId, FrameDimensionPositionType.Right, DEFAULT_DISTANCE_FROM_WALL, true));
                    }
                    break;
                case AssemblyViewType.ElevationFront:
                case AssemblyViewType.ElevationBack:
                    {
                        // Framing elevations are the only editable defaults and the only ones with
                        // a Studs item and a horizontal chain on top; they also turn off
                        // frame-and-sheeting dimensioning and its visibility.
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Horizontal, ElementId.InvalidElementId, FrameDimensionPositionType.Top, DEFAULT_DISTANCE_FROM_WALL, false));
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Vertical, ElementId.InvalidElementId, FrameDimensionPositionType.Right, DEFAULT_DISTANCE_FROM_WALL, true));
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Studs, ElementId.InvalidElementId, FrameDimensionPositionType.Bottom, DEFAULT_DISTANCE_FROM_WALL, true));

                        ViewGraphicsConfig.DimensionFrameAndSheeting = false;
                        ViewGraphicsConfig.DimensionFrameAndSheetingVisible = false;
                    }
                    break;
                case AssemblyViewType.ElevationFrontSheeting:
                case AssemblyViewType.ElevationBackSheeting:
                    {
                        this.ReadOnly = true;
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Horizontal, ElementId.InvalidElementId, FrameDimensionPositionType.Bottom, DEFAULT_DISTANCE_FROM_WALL, true));
                        _frameDimensionsConfigItems.Add(new FrameDimensionConfigItem(FrameDimensionType.Vertical, ElementId.InvalidElementId, FrameDimensionPositionType.Right, DEFAULT_DISTANCE_FROM_WALL, true));
                        ViewGraphicsConfig.DimensionFrameAndSheetingVisible = true;
                    }
                    break;
            }
        }

        public void SetReadOnly(AssemblyViewType viewType)
        {
            try
            {
                // Matches the ReadOnly choices made in InitDefault; any other view type keeps the
                // current value.
                switch (viewType)
                {
                    case AssemblyViewType.ConstructionTop:
                        ReadOnly = true;
                        break;
                    case AssemblyViewType.ElevationFront:
                    case AssemblyViewType.ElevationBack:
                        ReadOnly = false;
                        break;
                    case AssemblyViewType.ElevationFrontSheeting:
                    case AssemblyViewType.ElevationBackSheeting:
                        ReadOnly = true;
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// Overrides the loaded DimensionFrameAndSheetingVisible, setting it true for both sheeting
        /// elevations and false for every other view type, whatever the XML held.
        /// </summary>
        private static void RecheckVersions(FrameDimensionConfig fromXml, AssemblyViewType viewType)
        {
            try
            {
                if (fromXml != null)
                {
                    FrameDimensionConfig frameDimensionDefaultConfig = new FrameDimensionConfig();
                    frameDimensionDefaultConfig.InitDefault(viewType);

                    if (viewType == AssemblyViewType.ElevationBackSheeting || viewType == AssemblyViewType.ElevationFrontSheeting) //!Hack due to migration from Imperial
                    {
                        fromXml.ViewGraphicsConfig.DimensionFrameAndSheetingVisible = true;
                    }
                    else
                    {
                        fromXml.ViewGraphicsConfig.DimensionFrameAndSheetingVisible = false;
                    }
                }
            }
            catch { }
        }
        #region Private Methods
        public void InitProjectUnits(Document doc)
        {
            try
            {
                // A null item list makes foreach throw; the catch absorbs it, so no item is
                // initialized.
                foreach (var configItem in FrameDimensionsConfigItems)
                {
                    configItem.InitProjectUnits(doc);
                }
            }
            catch { }
        }

        public void OnSaveProjectUnits(Document doc)
        {
            try
            {
                foreach (var configItem in FrameDimensionsConfigItems)
                {
                    configItem.OnSaveProjectUnits(doc);
                }
            }
            catch { }
        }
        #endregion

        public void Persist(Document doc)
        {
            try
            {
                OnSaveProjectUnits(doc);

                // Writes to _configFileName; an instance not obtained through GetConfig writes to
                // the initializer's file name.
                ApplicationData.SerializeXml(this, _configFileName);
            }
            catch { }
        }

        public static FrameDimensionConfig GetConfig(Document doc, AssemblyViewType viewType)
        {
            string cfgFileName = "";

            // View types outside these five leave cfgFileName empty, and InitDefault then adds no
            // items for them.
            switch (viewType)
            {
                case AssemblyViewType.ConstructionTop:
                    {
                        cfgFileName = MegaDimensioningConfig.SHEETING_TOP_CONFIG;
                    }
                    break;
                case AssemblyViewType.ElevationFront:
                    {
                        cfgFileName = MegaDimensioningConfig.FRAMING_FRONT_CONFIG;
                    }
                    break;
                case AssemblyViewType.ElevationBack:
                    {
                        cfgFileName = MegaDimensioningConfig.FRAMING_BACK_CONFIG;
                    }
                    break;
                case AssemblyViewType.ElevationFrontSheeting:
                    {
                        cfgFileName = MegaDimensioningConfig.SHEETING_FRONT_CONFIG;
                    }
                    break;
                case AssemblyViewType.ElevationBackSheeting:
                    {
                        cfgFileName = MegaDimensioningConfig.SHEETING_BACK_CONFIG;
                    }
                    break;
            }
            FrameDimensionConfig dimCfg;
            try
            {
                dimCfg = ApplicationData.DeserializeXml(typeof(FrameDimensionConfig), cfgFileName)
                    as FrameDimensionConfig;

                if (dimCfg != null)
                {
                    // Stored first so that Persist writes back to the same file the config came
                    // from.
                    dimCfg._configFileName = cfgFileName;

                    dimCfg.InitProjectUnits(doc);

                    // The XML values of ReadOnly and the sheeting visibility flag are overwritten
                    // here, so editing them in the file has no effect.
                    RecheckVersions(dimCfg, viewType);

                    dimCfg.SetReadOnly(viewType);

                    return dimCfg;
                }
            }
            catch
            {
            }

            // Fall back to the default for incase of a null deserialized config
            dimCfg = new FrameDimensionConfig();
            dimCfg._configFileName = cfgFileName;

            dimCfg.InitDefault(viewType);

            dimCfg.InitProjectUnits(doc);

            dimCfg.SetReadOnly(viewType);

            return dimCfg;
        }
        #region IRuleParameterExtendedProvider members
        [XmlIgnore]
        public string GroupName { get { return "Frame Dimensions"; } set { } }
        [XmlIgnore]
        public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }
        #endregion

        public FrameDimensionConfigItem GetDimensionParameters(FrameDimensionType dimensionType)
        {
            try
            {
                // First throws when no item matches or the list is null, and the catch turns that
                // into null; with duplicates the earliest item wins.
                return FrameDimensionsConfigItems.First(x => x.FrameDimensioningType == dimensionType);
            }
            catch
            {
            }
            return null;
        }

        public bool IsDimensionNeeded(FrameDimensionType frameDimensionType)
        {
            try
            {
                // A null list means no dimension is needed.
                if (FrameDimensionsConfigItems != null)
                {
                    return FrameDimensionsConfigItems.Any(x => x.FrameDimensioningType == frameDimensionType);
                }
            }
            catch
            {
            }

            return false;
        }
    }
}

/*
 * Holds graphics settings (discipline, display style and the frame-and-sheeting dimension flags),
 * which are loaded from and saved to an XML file through ApplicationData. GetConfig deserializes
 * the named file, or builds a default instance when that returns nothing or throws. In both cases
 * it records the file name, so Persist writes back to the same file. SetView applies the
 * discipline and display style flags to a view.
 */
using Tallenex.Revit.LE.Extentions.Utilities;
using Autodesk.Revit;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    public class GraphicsConfig
    {
        #region Fields

        /// <summary>
        /// This is the default file name; GetConfig replaces it with the name it loaded from, so
        /// Persist targets that file.
        /// </summary>
        string _configFileName = "GraphicsConfig.xml";

        /// <summary>
        /// These three flags default to true, so a fresh config selects Structural discipline and
        /// shaded display.
        /// </summary>
        bool _structuralDiscipline = true;

        bool _shadedDisplayStyle = true;

        bool _dimensionFrameAndSheeting = true;

        #endregion Fields

        #region Properties

        public bool StructuralDiscipline
        {
            get { return _structuralDiscipline; }
            set { _structuralDiscipline = value; }
        }

        public bool ShadedDisplayStyle
        {
            get { return _shadedDisplayStyle; }
            set { _shadedDisplayStyle = value; }
        }

        public bool DimensionFrameAndSheeting
        {
            get { return _dimensionFrameAndSheeting; }
            set { _dimensionFrameAndSheeting = value; }
        }

        /// <summary>
        /// This flag defaults to false, unlike the other flags.
        /// </summary>
        bool __dimensionFrameAndSheetingVisible = false;
        public bool DimensionFrameAndSheetingVisible
        {
            get { return __dimensionFrameAndSheetingVisible; }
            set { __dimensionFrameAndSheetingVisible = value; }
        }


        #endregion Properties

        #region Methods

        public GraphicsConfig()
        {

        }

        /// <summary>
        /// Failures while saving are swallowed, so callers get no sign that the settings were not
        /// written.
        /// </summary>
        public void Persist()
        {
            try
            {
                ApplicationData.SerializeXml(this, _configFileName);
            }
            catch
            { }
        }

        /// <summary>
        /// A config object is always returned: a failed or null deserialization falls back to a new
        /// instance with the default flag values.
        /// </summary>
        public static GraphicsConfig GetConfig(string xmlName)
        {
            try
            {
                var dc = ApplicationData.DeserializeXml(typeof(GraphicsConfig), xmlName) as GraphicsConfig;

                if (dc != null)
                {
                    dc._configFileName = xmlName;
                    return dc;
                }
            }
            catch { }

            #region Default Creation

            var newDc = new GraphicsConfig();
            newDc._configFileName = xmlName;
            return newDc;

            #endregion
        }

        /// <summary>
        /// Each setting is applied only if the view allows that change, and each sits in its own
        /// try, so a refusal or failure for the discipline still lets the display style be set.
        /// Structural true gives Structural discipline, otherwise Architectural; ShadedDisplayStyle
        /// true gives ShadingWithEdges, otherwise hidden-line HLR.
        /// </summary>
        internal void SetView(View v)
        {
            try
            {
                if (v != null)
                {
                    try
                    {
                        if (v.CanModifyViewDiscipline())
                        {
                            if (StructuralDiscipline)
                            {
                                v.Discipline = ViewDiscipline.Structural;
                            }
                            else
                            {
                                v.Discipline = ViewDiscipline.Architectural;
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        if (v.CanModifyDisplayStyle())
                        {
                            if (ShadedDisplayStyle)
                            {
                                v.DisplayStyle = DisplayStyle.ShadingWithEdges;
                            }
                            else
                            {
                                v.DisplayStyle = DisplayStyle.HLR;
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        #endregion Methods
    }
}

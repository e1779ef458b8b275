/*
 * Holds the editable settings of a virtual diffuser grid (origin and axis vectors, size, spacing,
 * counts, elevations, throw and limits) and runs the dialog through which a user edits them.
 * PromptUserToUpdateParameters places a temporary planning-origin marker, builds a
 * RuleParameterSet from the current values with CreateRuleParameterSet, and shows it in
 * FormExtendedRuleParameters. It then loops on the form's exit code: picking a wall recalculates
 * the grid, adjusting the view flips a row, and any other close cancels. Edited values come back
 * through UpdateFromRuleParameters; after the manager rebuilds its grid, UpdateFromVirtualGrid
 * copies the computed values back. Defaults are loaded per space-based or wall-based mode and
 * written back by SaveVirtualGridDefaults.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using ERUnits = Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Serializations.RuleParameters;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.Common.Forms;
using Tallenex.Revit.LE.Extentions.Common.SelectionFilter;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Values are stored in Revit internal units (feet, feet per second), so 13.12335958004 ft ×
    /// 0.3048 gives 4 m. The [XmlIgnore] attributes keep the Revit-typed members out of XML
    /// serialization. The geometry is instead carried by the public xVec, yVec and origin fields.
    /// </summary>
    public class VirtualGridInfo
    {
        /// <summary>
        /// Set by CreateRuleParameterSet from the grid family's throw-parameter value, but only
        /// when that value is not blank. Otherwise it keeps whatever it held before.
        /// </summary>
        public string ThrowParameterName;
        /// <summary>
        /// Filled the same way as ThrowParameterName, but only while building the dialog for a
        /// Supply grid.
        /// </summary>
        public string CalculatedThrowParameterName;

        /// <summary>
        /// Serializable copies of the grid's axes and origin. The XVec, YVec and Origin properties
        /// convert between these and Revit XYZ values on every get and set.
        /// </summary>
        public Extentions.Serialization.XYZ xVec;
        public Extentions.Serialization.XYZ yVec;
        public Extentions.Serialization.XYZ origin;

        /// <summary>
        /// Replaced by InitalizeDefaults with the stored space or wall defaults.
        /// SaveVirtualGridDefaults writes a subset of the current values back into it.
        /// </summary>
        VirtualGridInfoDefaults _defaults = new VirtualGridInfoDefaults();

        [XmlIgnore]
        public VirtualGridInfoDefaults Defaults
        {
            get { return _defaults; }
            set { _defaults = value; }
        }

        /// <summary>
        /// Starts as Return and is overwritten from the grid family symbol each time
        /// CreateRuleParameterSet runs. It decides whether the throw, calculation elevation and air
        /// speed rows are shown and read back.
        /// </summary>
        VirtualGridType gridType = VirtualGridType.Return;
        public VirtualGridType GridType
        {
            get { return gridType; }
            set { gridType = value; }
        }

        /// <summary>
        /// Only assigned from the VirtualGrid in UpdateFromVirtualGrid and exposed through
        /// Use_Predefined_Number.
        /// </summary>
        bool use_Predefined_Number = true;

        /// <summary>
        /// 0.2 m/s expressed in feet per second: 0.2 × 3.28084 ≈ 0.656168. CreateRuleParameterSet
        /// resets it to this value whenever the grid type is Return.
        /// </summary>
        public double Air_Speed_in_Space = 0.65616797900333331; // 0.2 m/s

        /// <summary>
        /// Assigned only from the VirtualGrid after a wall pick or Apply. It has no row in the
        /// dialog.
        /// </summary>
        double spacing = 13.12335958004; // 4 m

        /// <summary>
        /// Static so the Apply click handler, which receives no document, can reach the document
        /// passed to the last PromptUserToUpdateParameters call. It is shared by every instance of
        /// the class.
        /// </summary>
        [XmlIgnore]
        private static Document _docStatic;

        /// <summary>
        /// Each get builds a new Revit XYZ from the serialized copy. To change one coordinate,
        /// callers assign a whole new XYZ, as the prompt does when it sets Z to Diffuser_Elevation.
        /// </summary>
        [XmlIgnore]
        public Autodesk.Revit.DB.XYZ Origin
        {
            get
            {
                return origin.GetXYZ();
            }
            set { origin = new Extentions.Serialization.XYZ(value); }
        }

        /// <summary>
        /// XVec is the direction the planning-origin marker is turned to face in RotatePlacementFs.
        /// </summary>
        [XmlIgnore]
        public Autodesk.Revit.DB.XYZ XVec
        {
            get
            {
                return xVec.GetXYZ();
            }
            set { xVec = new Extentions.Serialization.XYZ(value); }
        }

        /// <summary>
        /// Converts the serialized Y axis to and from a Revit XYZ, in the same way as XVec.
        /// </summary>
        [XmlIgnore]
        public Autodesk.Revit.DB.XYZ YVec
        {
            get { return yVec.GetXYZ(); }
            set { yVec = new Extentions.Serialization.XYZ(value); }
        }

        /// <summary>
        /// Kept apart from diffuser_Elevation so that editing one grid's placement elevation does
        /// not change the value SaveVirtualGridDefaults stores. In wall-based mode the same row is
        /// captioned as a face offset.
        /// </summary>
        double defaultDiffuser_Elevation = 5.905511811018; // 1.8 m     
        public double DefaultDiffuser_Elevation
        {
            get { return defaultDiffuser_Elevation; }
            set { defaultDiffuser_Elevation = value; }
        }

        /// <summary>
        /// In space mode this becomes the Z of Origin after OK or Apply. In wall-based mode it is
        /// captioned as the element placement face offset.
        /// </summary>
        double diffuser_Elevation = 5.905511811018; // 1.8 m
        /// <summary>
        /// For Return grids both update paths overwrite this with Diffuser_Elevation, so only
        /// Supply grids keep a separate value.
        /// </summary>
        double calculation_Elevation = 5.905511811018; // 1.8 m
        /// <summary>
        /// 50 mm in feet: 0.05 / 0.3048 ≈ 0.164042.
        /// </summary>
        double distances_Round_To = 0.1640419947505; // 50 mm
        /// <summary>
        /// 12 m in feet (12 / 0.3048 ≈ 39.370). The dialog labels Length as the X direction and
        /// Width as the Y direction.
        /// </summary>
        double width = 39.37007874012; // 12 m
        double length = 39.37007874012; // 12 m
        /// <summary>
        /// Requested diffuser counts per direction. The counts actually produced come back from the
        /// VirtualGrid as X_Number_True and Y_Number_True.
        /// </summary>
        int number_X = 2;
        int number_Y = 2;

        /// <summary>
        /// When true, CreateRuleParameterSet marks the Distance_X and Distance_Y rows read-only.
        /// </summary>
        bool calculate_Array_Distance = false;
        double _throw;
        bool orCU;
        /// <summary>
        /// Stays 0 until InitalizeDefaults copies the stored default into it.
        /// </summary>
        double min_Distance_From_Wall;
        double default_X = 0;
        double default_Y = 0;
        /// <summary>
        /// Shown as a read-only "real distance X" row in the dialog.
        /// </summary>
        public double Dx_True { get; set; }
        int x_Number_True;
        int y_Number_True;
        /// <summary>
        /// Start and end distances in each direction, shown as read-only rows and copied from no
        /// other source in this class.
        /// </summary>
        double x_Start, x_End, y_Start, y_End;
        private double _offset;
        private bool reverse_X;
        private bool reverse_Y;
        /// <summary>
        /// Chooses the wall or space default set and the elevation captions. In wall-based mode the
        /// wall-picker row is read-only and Origin's Z is left unchanged on OK and Apply.
        /// </summary>
        public bool WallBased { get; set; }
        /// <summary>
        /// Parameterless constructor, as XmlSerializer requires. It leaves every value at its field
        /// initializer, including WallId at -1 and WallBased false.
        /// </summary>
        public VirtualGridInfo()
        {
        }

        /// <summary>
        /// With a null wall nothing is set, so the instance behaves like one built by the
        /// parameterless constructor. WallBased is assigned before InitalizeDefaults because that
        /// method reads it to pick the default set.
        /// </summary>
        public VirtualGridInfo(Wall wall,bool WallBased = false)
        {
            if (wall != null)
            {
                this.WallBased = WallBased;
                WallId = wall.Id.IntegerValue;
                InitalizeDefaults(wall.Document);
            }
        }
        /// <summary>
        /// Loads the space or wall default set for the document and copies its values into this
        /// instance. If the loader returns null, _defaults becomes null, the field initializers
        /// stay in force, and SaveVirtualGridDefaults later does nothing.
        /// </summary>
        private void InitalizeDefaults(Document doc)
        {
            if (doc != null)
            {
                if (!WallBased)
                    _defaults = VirtualGridInfoDefaults.GetVirtualGridDefaultsSpace(doc);
                else
                    _defaults = VirtualGridInfoDefaults.GetVirtualGridDefaultsWall(doc);
                if (_defaults != null)
                {
                    Distance_X = _defaults.Distance_X;
                    Distance_Y = _defaults.Distance_Y;
                    distances_Round_To = _defaults.Distances_Round_To;
                    min_Distance_From_Wall = _defaults.Min_Distance_From_Wall;
                    diffuser_Elevation = _defaults.Diffuser_Elevation;
                    // The same stored elevation seeds both the current placement elevation and the
                    // default elevation row.
                    DefaultDiffuser_Elevation = _defaults.Diffuser_Elevation;
                    MaximumCountY = _defaults.MaximumCountY;
                    MaximumCountX = _defaults.MaximumCountX;
                }
            }
        }

        /// <summary>
        /// Turns the marker about a vertical axis through Origin so its hand orientation lines up
        /// with XVec. AngleOnPlaneTo returns the counterclockwise angle about BasisZ in radians, in
        /// the range 0 to 2π. For example, a hand orientation along X and an XVec along Y give π/2.
        /// An exact 0 skips the rotation.
        /// </summary>
        private void RotatePlacementFs(Autodesk.Revit.DB.Document doc, FamilyInstance originFi)
        {
            if (originFi != null)
            {
                double angle = originFi.HandOrientation.AngleOnPlaneTo(XVec, XYZ.BasisZ);
                double angleInDegree = angle;

                if (angleInDegree != 0)
                {
                    // The axis passes through Origin rather than the marker's own point. The
                    // marker is placed at Origin's X and Y, so both lie on the same vertical line.
                    var axis = Common.MyGeometry.NewLine(doc.Application.Create, Origin, XYZ.BasisZ, false);
                    Utilities.ElementTransformUtilities.RotateElement(doc, originFi.Id, axis, angleInDegree, true);
                }
            }
        }

        /// <summary>
        /// Stored by PromptUserToUpdateParameters so buttonApply_Click can push updates through the
        /// same manager.
        /// </summary>
        [XmlIgnore]
        private IVirtualGridManager vgManager;
        /// <summary>
        /// Returns true only when the user presses OK without having used Apply. Apply followed by
        /// OK returns false, as does any cancel. Cancel is set to true only on the default
        /// exit-code branch. The pick-wall and adjust-view actions close the dialog, so the loop
        /// builds a fresh form from the latest parameter set after each one.
        /// </summary>
        public bool PromptUserToUpdateParameters(Autodesk.Revit.DB.Document doc,
            IVirtualGridManager vgManager, out bool cancel, string formCaption = "")
        {
            cancel = false;
            this.vgManager = vgManager;

            // Built before the dialog opens. Building it also sets gridType and ThrowParameterName
            // as side effects.
            RuleParameterSet rezultParameters = CreateRuleParameterSet(doc,
               vgManager.VGrid._spatialElement, vgManager);

            if (string.IsNullOrWhiteSpace(formCaption))
                formCaption = Mui.Localization.GetString("globalCaptionManageVirtualGrid");
            // The caption reads the sub-component's category, family and type names, so
            // VgSubComponent and its symbol must be set before this call.
            string caption = formCaption + " - " + vgManager.VgSubComponent.Category.Name + ", " + vgManager.VgSubComponent.Symbol.Family.Name + ":" + vgManager.VgSubComponent.Symbol.Name;

            // Must be set before the dialog can raise Apply, because the click handler reads the
            // document from this static field.
            _docStatic = doc;

            FamilyInstance originFi = null;

            // The marker symbol is looked up under either of two family names. If neither is
            // found, no marker is placed and the dialog still runs.
            var planingOriginFs = SpecialGrid.GetSpecialGridFamilySymbol(doc
                , new List<string> { "M_Planning_Origin", "I_Planning_Origin" }) as FamilySymbol;
            if (planingOriginFs != null)
            {
                // The level found from the grid origin only decides whether to place a marker. In
                // space mode the marker is placed on the space's own level instead.
                Autodesk.Revit.DB.Level l = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
                if (l != null)
                {
                    // Exceptions inside are swallowed, so the commit always runs and originFi may
                    // remain null.
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        // A wall-based marker goes exactly at Origin. A space marker keeps
                        // Origin's X and Y but sits at the space level's elevation.
                        if (WallBased)
                            originFi = PlacePlanningOrigin(doc, Origin, planingOriginFs, true, l);
                        else
                        {
                            var spaceLevel = ElementInfoCS.GetLevel(vgManager.Space);
                            if (spaceLevel != null)
                                originFi = PlacePlanningOrigin(doc, new XYZ(Origin.X, Origin.Y, spaceLevel.Elevation), planingOriginFs, false, spaceLevel);
                        }
                    }
                    catch { }
                    GlobalTransaction.CommitTransaction();
                    DocumentManager.RegenerateWithRefreshActiveView(doc);
                }
            }

            // The manager's rule check is handed to the form so it can validate values as they are
            // edited.
            Func<string, double, bool> checkRule = vgManager.CheckRule;
            while (true)
            {
                // A new form is created on each pass, and the Apply handler is attached to that
                // new form's button.
                FormExtendedRuleParameters form = new FormExtendedRuleParameters(rezultParameters, caption, false, doc, checkRule, GridType, vgManager);
                form.buttonApply.Click += buttonApply_Click;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // The temporary marker is removed on OK whether or not Apply was used earlier.
                    if (originFi != null)
                    {
                        ElementInfoCS.DeleteElement(originFi);
                    }

                    // If Apply already pushed the values, OK just returns false. Otherwise the
                    // form's values are read back, applied, and this instance becomes the grid's
                    // GridInfo.
                    if (!form.applyPerformed)
                    {
                        form.RefreshParameterSet();
                        RuleParameterSet rpSet = form.ParameterSet;
                        UpdateFromRuleParameters(doc, rpSet);
                        if (!WallBased)
                            Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);
                        vgManager.VGrid.GridInfo = this;
                        return true;
                    }
                    else
                    {
                        return false;
                    }


                }
                else
                {
                    // A non-OK close is told apart by the form's ExitCode. PickElement and
                    // AdjustView loop back to a new form, and any other code ends the dialog as a
                    // cancel.
                    switch (form.ExitCode)
                    {
                        case FormExitCodes.PickElement:
                            form.ExitCode = FormExitCodes.Undefined;
                            form.DialogResult = DialogResult.OK;
                            // Wall within which or near to insert grid
                            UIDocument uiDoc = new UIDocument(doc);
                            // The cast yields null when nothing is picked or the picked element is
                            // not a Wall. In that case a point-based wall pick at the space
                            // location's height is tried next.
                            var wall = SelectionUtils.PromptUserToSelectInModel(uiDoc,
                                ObjectType.Element,
                                new Common.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls },
                                false),
                                Mui.Localization.GetString("messageSelectWall"))
                                as Wall;
                            if (wall == null)
                            {
                                try
                                {
                                    // Any exception from the point pick is swallowed and leaves
                                    // wall null.
                                    wall = VGSelectionUtilities.PickWallByPoint(new UIDocument(doc), Common.MyGeometry.GetLocationPointPoint(vgManager.Space).Z, "");
                                }
                                catch
                                {
                                }
                            }
                            // The form's values are read back even when no wall was picked, so
                            // edits made before the pick are not lost.
                            form.RefreshParameterSet();
                            UpdateFromRuleParameters(doc, form.ParameterSet);
                            // With a wall: delete the old marker, bind the grid to the wall,
                            // recompute its bounding rectangle from this info, rebuild the grid
                            // proxy, copy the computed values back, and place a new marker at the
                            // updated Origin.
                            if (wall != null)
                            {
                                GlobalTransaction.StartTransaction();
                                try
                                {
                                    if (originFi != null)
                                    {
                                        try
                                        {
                                            ElementInfoCS.DeleteElement(originFi);
                                        }
                                        catch { }
                                    }
                                    vgManager.VGrid.Wall = wall;
                                    WallId = wall.Id.IntegerValue;
                                    // Takes this instance as input, so the values read from the
                                    // form just above feed the new rectangle.
                                    vgManager.VGrid.CalculateBoundingRectangle(doc, this);
                                    if (!WallBased)
                                        Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);
                                    vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                                    vgManager.CheckBinding(vgManager.Binding);
                                    UpdateFromVirtualGrid(vgManager.VGrid);
                                    if (planingOriginFs != null)
                                    {
                                        Autodesk.Revit.DB.Level l = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
                                        if (l != null)
                                        {
                                            GlobalTransaction.StartTransaction();
                                            try
                                            {
                                                // The replacement marker is always placed with its
                                                // "Wall" parameter set to 0 and at Origin as it
                                                // stands, including in wall-based mode.
                                                originFi = PlacePlanningOrigin(doc, Origin, planingOriginFs, false, l);
                                            }
                                            catch { }
                                            GlobalTransaction.CommitTransaction();
                                        }
                                    }

                                }
                                catch
                                {
                                }
                                GlobalTransaction.CommitTransaction();
                                // Refreshes through the static document, which was set to doc at
                                // the start of this call.
                                UIDocument acUi = new UIDocument(_docStatic);
                                acUi.RefreshActiveView();
                            }
                            // Rebuilt from the updated values so the next form shows the
                            // recomputed grid.
                            rezultParameters = CreateRuleParameterSet(doc, vgManager.VGrid._spatialElement, vgManager);
                            break;
                        // Lets the user pick one element in the model, keeps the form's edited
                        // values, and inverts the Calculate_Array_Distance row's text. For
                        // example, "True" becomes "False". Text that does not parse as a boolean
                        // is left as it is.
                        case FormExitCodes.AdjustView:
                            form.ExitCode = FormExitCodes.Undefined;
                            form.DialogResult = DialogResult.OK;
                            SelectionUtils.PickOne(new UIDocument(doc));

                            form.RefreshParameterSet();
                            rezultParameters = form.ParameterSet;

                            try
                            {
                                var param = rezultParameters.GetRuleParameter("Calculate_Array_Distance");
                                if (param != null)
                                {
                                    bool bol = false;
                                    if (bool.TryParse(param.ValueString, out bol))
                                    {
                                        bol = !bol;
                                        param.ValueString = bol.ToString();
                                    }
                                }
                            }
                            catch
                            {
                            }
                            break;
                        // Any other exit code counts as cancel: the marker is deleted and any
                        // failure while deleting it is ignored.
                        default:
                            cancel = true;
                            if (originFi != null)
                            {
                                try
                                {
                                    ElementInfoCS.DeleteElement(originFi);
                                }
                                catch
                                {
                                }
                            }
                            return false;

                    }
                }
            }
        }

        /// <summary>
        /// Creates a non-structural instance of the symbol at the point on the given level. If the
        /// instance has a "Wall" parameter, it is set to 1 for wall-based or 0 otherwise, and the
        /// instance is then rotated to XVec. Any failure is swallowed. The result is null if
        /// creation failed, or the instance if only a later step failed. The caller must already
        /// have a transaction open.
        /// </summary>
        public FamilyInstance PlacePlanningOrigin(Document doc, XYZ point, FamilySymbol fs, bool wallBasedPar, Autodesk.Revit.DB.Level l)
        {
            FamilyInstance originFs = null;
            try
            {
                originFs = doc.Create.NewFamilyInstance(point, fs, l, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                try
                {
                    var wallPar = ElementInfoCS.GetParameter(originFs, "Wall");
                    if (wallPar != null)
                    {
                        if (wallBasedPar)
                            wallPar.Set(1);
                        else
                            wallPar.Set(0);
                    }
                }
                catch { }
                RotatePlacementFs(doc, originFs);
            }
            catch { }
            return originFs;
        }

        /// <summary>
        /// Builds the dialog rows in display order, grouped under read-only separator rows with
        /// empty values. Row names are the keys UpdateFromRuleParameters and GetRuleParameter look
        /// up, so renaming one breaks the round trip. Side effects: gridType is re-read from the
        /// family, Return grids get the default air speed, and the throw parameter names may be
        /// set.
        /// </summary>
        public RuleParameterSet CreateRuleParameterSet(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.SpatialElement spatialElement, IVirtualGridManager vgManager)
        {
            gridType = VirtualGridTypeUtilities.GetGridType(vgManager.GridFs);
            if (gridType == VirtualGridType.Return)
            {
                Air_Speed_in_Space = 0.65616797900333331; // 0.2 m/s
            }

            // Indent prefixed to every caption under a separator, so rows appear nested under
            // their section heading.
            string nordOffset = "   ";

            // The number format follows the document's display rounding for lengths. See GetFormat
            // for the resulting pattern.
            string format = GetFormat(Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.GetDispalyUnitRounding(Autodesk.Revit.DB.UnitType.UT_Length, doc));

            RuleParameterSet rezultParameters = new RuleParameterSet();
            rezultParameters.CaptionWidth = 220;
            rezultParameters.ValueWidth = 90;

            rezultParameters.RuleParameters = new List<RuleParameter>();

            #region Diffuser_Distribution_Area

            RuleParameter separatorDiffuserDistributionArea = new RuleParameter();
            separatorDiffuserDistributionArea.Name = "separatorDiffuserDistributionArea";
            separatorDiffuserDistributionArea.Caption = Mui.Localization.GetString("globalCaptionDiffuserDistributionArea");
            separatorDiffuserDistributionArea.ValueString = "";
            separatorDiffuserDistributionArea.SetDataType(typeof(string));
            separatorDiffuserDistributionArea.ReadOnly = true;
            separatorDiffuserDistributionArea.Separtator = true;
            rezultParameters.RuleParameters.Add(separatorDiffuserDistributionArea);

            rezultParameters.AddRuleParameter(doc, "Length", nordOffset + Mui.Localization.GetString("globalCaptionLengthXDirection"), UnitType.UT_Length, Length,
                format, false, false);

            rezultParameters.AddRuleParameter(doc, "Width", nordOffset + Mui.Localization.GetString("globalCaptionWidthYDirection"), UnitType.UT_Length, Width,
                format, false, false);

            // Button-cell row the form uses to start the wall pick. It cannot be used in
            // wall-based mode.
            RuleParameter boundingWallPicker = new RuleParameter();
            boundingWallPicker.Name = "boundingWallPicker";
            boundingWallPicker.Caption = nordOffset + Mui.Localization.GetString("globalCaptionXBaseWall");
            boundingWallPicker.ValueString = Mui.Localization.GetString("messagePickAWall");
            boundingWallPicker.SetDataType(typeof(DataGridViewButtonCell));
            if (WallBased)
                boundingWallPicker.ReadOnly = true;
            rezultParameters.RuleParameters.Add(boundingWallPicker);
            #endregion

            #region AirFlow_in_Space
            RuleParameter separatorAirSpeedInSpace = new RuleParameter();
            separatorAirSpeedInSpace.Name = "separatorAirSpeedInSpace";
            separatorAirSpeedInSpace.Caption = Mui.Localization.GetString("globalCaptionRoomSpace");
            separatorAirSpeedInSpace.ValueString = "";
            separatorAirSpeedInSpace.SetDataType(typeof(string));
            separatorAirSpeedInSpace.ReadOnly = true;
            separatorAirSpeedInSpace.Separtator = true;
            rezultParameters.RuleParameters.Add(separatorAirSpeedInSpace);

            RuleParameter spaceNameRule = new RuleParameter();
            spaceNameRule.Name = "spaceNameRule";
            spaceNameRule.Caption = nordOffset + Mui.Localization.GetString("globalCaptionRoomSpaceName");
            // With no spatial element, the name, number and level rows are added with no value.
            if (spatialElement != null)
                spaceNameRule.ValueString = spatialElement.Name;
            spaceNameRule.SetDataType(typeof(string));
            spaceNameRule.ReadOnly = true;
            rezultParameters.RuleParameters.Add(spaceNameRule);

            RuleParameter spaceNumberRule = new RuleParameter();
            spaceNumberRule.Name = "spaceNumberRule";
            spaceNumberRule.Caption = nordOffset + Mui.Localization.GetString("globalCaptionRoomSpaceNumber");
            if (spatialElement != null)
                spaceNumberRule.ValueString = spatialElement.Number;
            spaceNumberRule.SetDataType(typeof(string));
            spaceNumberRule.ReadOnly = true;
            rezultParameters.RuleParameters.Add(spaceNumberRule);

            RuleParameter spaceLevelRule = new RuleParameter();
            spaceLevelRule.Name = "spaceLevelRule";
            spaceLevelRule.Caption = nordOffset + Mui.Localization.GetString("globalCaptionRoomSpaceLevel");
            if (spatialElement != null)
            {
                var level = ElementInfoCS.GetLevel(spatialElement);
                if (level != null)
                {
                    spaceLevelRule.ValueString = level.Name;
                }
            }
            spaceLevelRule.SetDataType(typeof(string));
            spaceLevelRule.ReadOnly = true;
            rezultParameters.RuleParameters.Add(spaceLevelRule);
            #endregion
            #region
            // The air speed row appears only for Supply grids and uses the velocity display
            // rounding instead of the length format.
            if (gridType == VirtualGridType.Supply)
            {
                rezultParameters.AddRuleParameter(doc, "Air_Speed_in_Space", nordOffset + Mui.Localization.GetString("globalCaptionMaximalAirSpeedInSpace"),
                    UnitType.UT_HVAC_Velocity, Air_Speed_in_Space, GetFormat(Tallenex.MELVOTOR.Revit.UnitUtilities.MyUnit.GetDispalyUnitRounding(Autodesk.Revit.DB.UnitType.UT_HVAC_Velocity, doc)), false, false);
            }
            #endregion

            #region Mechanica_Air_Flow
            RuleParameter separatorMechanicaAirFlow = new RuleParameter();
            separatorMechanicaAirFlow.Name = "separatorMechanicaAirFlow";
            separatorMechanicaAirFlow.Caption = Mui.Localization.GetString("globalCaptionConstraints");
            separatorMechanicaAirFlow.ValueString = "";
            separatorMechanicaAirFlow.SetDataType(typeof(string));
            separatorMechanicaAirFlow.ReadOnly = true;
            separatorMechanicaAirFlow.Separtator = true;
            rezultParameters.RuleParameters.Add(separatorMechanicaAirFlow);

            // Same row key in both modes; only the caption changes between elevation and face
            // offset.
            if (!WallBased)
                rezultParameters.AddRuleParameter(doc, "Default_Diffuser_Elevation", nordOffset + Mui.Localization.GetString("globalCaptionDefaultElevation"),
                    UnitType.UT_Length, defaultDiffuser_Elevation, format, false, false);
            else
                rezultParameters.AddRuleParameter(doc, "Default_Diffuser_Elevation", nordOffset + Mui.Localization.GetString("globalCaptionDefaultFaceOffset"),
                    UnitType.UT_Length, defaultDiffuser_Elevation, format, false, false);

            if (!WallBased)            
                rezultParameters.AddRuleParameter(doc, "Diffuser_Elevation", nordOffset + Mui.Localization.GetString("globalCaptionElementPlacementElevation"),
                    UnitType.UT_Length, Diffuser_Elevation, format, false, false);
            else
                rezultParameters.AddRuleParameter(doc, "Diffuser_Elevation", nordOffset + Mui.Localization.GetString("globalCaptionElementPlacementFaceOffset"),
                    UnitType.UT_Length, Diffuser_Elevation, format, false, false);

            // List.Find returns null when no row matches, so the ReadOnly assignment would throw.
            // The catch absorbs that. The row is added just above, so it is present in practice.
            try
            {
                rezultParameters.RuleParameters.Find(x => x.Name == "Diffuser_Elevation").ReadOnly = !vgManager.CanChangeElementElevation;
            }
            catch
            {
            }

            // The throw caption and parameter name can come from the grid family's own parameters.
            // If get_Parameter returns null, AsString throws and the catch leaves both strings
            // empty. A throw on the first read also skips the second. Blank results keep the
            // localized caption and the earlier ThrowParameterName.
            var caption = Mui.Localization.GetString("globalCaptionThrow");
            var thrownut = "";
            var thrownutname = "";
            try
            {
                thrownutname = ((Element)vgManager.GridFs).get_Parameter(GlobalParametersVG.VirtualGridThrowParameter).AsString();
                thrownut = ((Element)vgManager.GridFs).get_Parameter(GlobalParametersVG.VirtualGridThrowParameterDisplayName).AsString();
            }
            catch
            {
            }
            if (!string.IsNullOrWhiteSpace(thrownut))
                caption = thrownut;

            if (!string.IsNullOrWhiteSpace(thrownutname))
                ThrowParameterName = thrownutname;
            // The Throw row exists only for Supply grids, matching the Supply-only read in
            // UpdateFromRuleParameters.
            if (gridType == VirtualGridType.Supply)
            {
                rezultParameters.AddRuleParameter(doc, "Throw", nordOffset + caption, UnitType.UT_Length, Throw,
                    format, false, false);
            }

            if (gridType == VirtualGridType.Supply)
            {
                rezultParameters.AddRuleParameter(doc, "Calculation_Elevation", nordOffset + Mui.Localization.GetString("globalCaptionCalculationElevation"),
                    UnitType.UT_Length, Calculation_Elevation, format, false, false);

                // The calculated-throw caption and parameter name follow the same family-parameter
                // lookup and fallback as the throw above.
                var calultatedThrownut = "";
                var calultatedThrownutname = "";
                try
                {
                    calultatedThrownutname = ((Element)vgManager.GridFs).get_Parameter(GlobalParametersVG.VirtualGridCalculatedThrowParameter).AsString();
                    calultatedThrownut = ((Element)vgManager.GridFs).get_Parameter(GlobalParametersVG.VirtualGridCalculatedThrowParameterDisplayName).AsString();
                }
                catch
                {
                }
                var calculatedCaption = Mui.Localization.GetString("globalCaptionCalculatedThrow");
                if (!string.IsNullOrWhiteSpace(calultatedThrownut))
                    calculatedCaption = calultatedThrownut;

                rezultParameters.AddRuleParameter(doc, "Calculated_Throw", nordOffset + calculatedCaption, UnitType.UT_Length, Calculated_Throw,
                    format, false, true);
                if (!string.IsNullOrWhiteSpace(calultatedThrownutname))
                    CalculatedThrowParameterName = calultatedThrownutname;
            }

            #endregion

            #region Diffuser_Distribution_Plaining
            RuleParameter seperatorDiffuserDistributionPlaning = new RuleParameter();
            seperatorDiffuserDistributionPlaning.Name = "seperatorDiffuserDistributionPlaning";
            seperatorDiffuserDistributionPlaning.Caption = Mui.Localization.GetString("globalCaptionDiffuserDistributionPlaning");
            seperatorDiffuserDistributionPlaning.ValueString = "";
            seperatorDiffuserDistributionPlaning.SetDataType(typeof(string));
            seperatorDiffuserDistributionPlaning.ReadOnly = true;
            seperatorDiffuserDistributionPlaning.Separtator = true;
            rezultParameters.RuleParameters.Add(seperatorDiffuserDistributionPlaning);

            RuleParameter Real_Nr_Of_DiffusersRule = new RuleParameter();
            Real_Nr_Of_DiffusersRule.Name = "Real_Nr_Of_DiffusersRule";
            Real_Nr_Of_DiffusersRule.Caption = nordOffset + Mui.Localization.GetString("globalCaptionRealNumberOfDiffusers");
            // Read-only count of sub-components the manager reports as actually placed.
            Real_Nr_Of_DiffusersRule.ValueString = System.Convert.ToString(vgManager.RealSubComponentCount);
            Real_Nr_Of_DiffusersRule.SetDataType(typeof(int));
            Real_Nr_Of_DiffusersRule.ReadOnly = true;
            rezultParameters.RuleParameters.Add(Real_Nr_Of_DiffusersRule);

            rezultParameters.AddRuleParameter(doc, "Distance_X", nordOffset + Mui.Localization.GetString("globalCaptionDistance") + " X", UnitType.UT_Length, Distance_X,
                format, false, false);

            rezultParameters.AddRuleParameter(doc, "Distance_Y", nordOffset + Mui.Localization.GetString("globalCaptionDistance") + " Y", UnitType.UT_Length, Distance_Y,
                format, false, false);
            // When distances are derived from the calculated throw, the X and Y distance rows are
            // locked. GetRuleParameter failures are ignored.
            if (Calculate_Array_Distance)
            {
                try
                {
                    rezultParameters.GetRuleParameter("Distance_X").ReadOnly = true;
                    rezultParameters.GetRuleParameter("Distance_Y").ReadOnly = true;
                }
                catch
                {
                }
            }

            // Local variable names such as Number_X match the properties, so "this." is needed to
            // read the property values.
            RuleParameter Number_X = new RuleParameter();
            Number_X.Name = "Number_X";
            Number_X.Caption = nordOffset + Mui.Localization.GetString("globalCaptionNumberInXDirection");
            Number_X.ValueString = System.Convert.ToString(this.Number_X);
            Number_X.SetDataType(typeof(int));
            rezultParameters.RuleParameters.Add(Number_X);

            RuleParameter Number_Y = new RuleParameter();
            Number_Y.Name = "Number_Y";
            Number_Y.Caption = nordOffset + Mui.Localization.GetString("globalCaptionNumberInYDirection");
            Number_Y.ValueString = System.Convert.ToString(this.Number_Y);
            Number_Y.SetDataType(typeof(int));
            rezultParameters.RuleParameters.Add(Number_Y);

            RuleParameter calculate_Array_Distance = new RuleParameter();
            calculate_Array_Distance.Name = "Calculate_Array_Distance";
            calculate_Array_Distance.Caption = nordOffset + Mui.Localization.GetString("globalCaptionDistributeByCalculatedThrow");
            // Convert.ToString on a bool gives "True" or "False". This is the text the AdjustView
            // branch parses and inverts.
            calculate_Array_Distance.ValueString = System.Convert.ToString(this.Calculate_Array_Distance);
            calculate_Array_Distance.SetDataType(typeof(bool));
            rezultParameters.RuleParameters.Add(calculate_Array_Distance);

            RuleParameter calculateBySpacingButton = new RuleParameter();
            calculateBySpacingButton.Name = "calculateBySpacingButton";
            calculateBySpacingButton.Caption = nordOffset + Mui.Localization.GetString("globalCaptionCalculateByThrowButton");
            calculateBySpacingButton.ValueString = Mui.Localization.GetString("buttonCalculateFormula");
            calculateBySpacingButton.SetDataType(typeof(DataGridViewButtonCell));
            rezultParameters.RuleParameters.Add(calculateBySpacingButton);
            #endregion
            #region Placement_Parameters
            RuleParameter seperatorPlacementParameters = new RuleParameter();
            seperatorPlacementParameters.Name = "seperatorPlacementParameters";
            seperatorPlacementParameters.Caption = Mui.Localization.GetString("globalCaptionPlacementParameters");
            seperatorPlacementParameters.ValueString = "";
            seperatorPlacementParameters.SetDataType(typeof(string));
            seperatorPlacementParameters.ReadOnly = true;
            seperatorPlacementParameters.Separtator = true;
            rezultParameters.RuleParameters.Add(seperatorPlacementParameters);

            rezultParameters.AddRuleParameter(doc, "Default_X", nordOffset + Mui.Localization.GetString("globalCaptionOffsetFromOriginInXDirection"),
                UnitType.UT_Length, Default_X, format, false, false);

            rezultParameters.AddRuleParameter(doc, "Default_Y", nordOffset + Mui.Localization.GetString("globalCaptionOffsetFromOriginInYDirection"),
                UnitType.UT_Length, Default_Y, format, false, false);

            rezultParameters.AddRuleParameter(doc, "Distances_Round_To", nordOffset + Mui.Localization.GetString("globalCaptionDistancesRoundTo"),
                UnitType.UT_Length, Distances_Round_To, format, false, false);

            rezultParameters.AddRuleParameter(doc, "Min_Distance_From_Wall", nordOffset + Mui.Localization.GetString("globalCaptionMinimumDistanceFromWall"),
                UnitType.UT_Length, Min_Distance_From_Wall, format, false, false);

            // The mirror rows carry fixed English captions, unlike the localized rows around them.
            RuleParameter Reverse_X = new RuleParameter();
            Reverse_X.Name = "Reverse_X";
            Reverse_X.Caption = nordOffset + "Mirror X";
            Reverse_X.ValueString = System.Convert.ToString(this.Reverse_X);
            Reverse_X.SetDataType(typeof(bool));
            rezultParameters.RuleParameters.Add(Reverse_X);

            RuleParameter Reverse_Y = new RuleParameter();
            Reverse_Y.Name = "Reverse_Y";
            Reverse_Y.Caption = nordOffset + "Mirror Y";
            Reverse_Y.ValueString = System.Convert.ToString(this.Reverse_Y);
            Reverse_Y.SetDataType(typeof(bool));
            rezultParameters.RuleParameters.Add(Reverse_Y);
            #endregion
            #region Configuration_Data
            RuleParameter separatorConfigurationData = new RuleParameter();
            separatorConfigurationData.Name = "separatorConfigurationData";
            separatorConfigurationData.Caption = Mui.Localization.GetString("globalCaptionConfigurationData");
            separatorConfigurationData.SetDataType(typeof(string));
            separatorConfigurationData.ValueString = "";
            separatorConfigurationData.ReadOnly = true;
            separatorConfigurationData.Separtator = true;
            rezultParameters.RuleParameters.Add(separatorConfigurationData);

            // Maximum counts per direction come from the defaults or the global cap. They are read
            // back under these row names.
            RuleParameter X_MaxNumber_Rule = new RuleParameter();
            X_MaxNumber_Rule.Name = "X_MaxNumber_Rule";
            X_MaxNumber_Rule.Caption = nordOffset + Mui.Localization.GetString("globalCaptionMaxNumberInXDirection");
            X_MaxNumber_Rule.ValueString = System.Convert.ToString(this.MaximumCountX);
            X_MaxNumber_Rule.SetDataType(typeof(int));
            rezultParameters.RuleParameters.Add(X_MaxNumber_Rule);

            RuleParameter Y_MaxNumber_Rule = new RuleParameter();
            Y_MaxNumber_Rule.Name = "Y_MaxNumber_Rule";
            Y_MaxNumber_Rule.Caption = nordOffset + Mui.Localization.GetString("globalCaptionMaxNumberInYDirection");
            Y_MaxNumber_Rule.ValueString = System.Convert.ToString(this.MaximumCountY);
            Y_MaxNumber_Rule.SetDataType(typeof(int));
            rezultParameters.RuleParameters.Add(Y_MaxNumber_Rule);
            #endregion
            #region Diffuser_Distances
            RuleParameter separatorDiffuserDistances = new RuleParameter();
            separatorDiffuserDistances.Name = "separatorDiffuserDistances";
            separatorDiffuserDistances.Caption = Mui.Localization.GetString("globalCaptionDiffuserDistancesStartEnd");
            separatorDiffuserDistances.SetDataType(typeof(string));
            separatorDiffuserDistances.ValueString = "";
            separatorDiffuserDistances.ReadOnly = true;
            separatorDiffuserDistances.Separtator = true;
            rezultParameters.RuleParameters.Add(separatorDiffuserDistances);

            // Computed start and end distances, shown as length rows from the current field
            // values.
            rezultParameters.AddRuleParameter(doc, "X_Start", nordOffset + Mui.Localization.GetString("globalCaptionXDirectionStart"), UnitType.UT_Length, X_Start, format,
                false, true);

            rezultParameters.AddRuleParameter(doc, "Y_Start", nordOffset + Mui.Localization.GetString("globalCaptionYDirectionStart"), UnitType.UT_Length, Y_Start, format,
                false, true);

            rezultParameters.AddRuleParameter(doc, "X_End", nordOffset + Mui.Localization.GetString("globalCaptionXDirectionEnd"), UnitType.UT_Length, X_End, format,
                false, true);

            rezultParameters.AddRuleParameter(doc, "Y_End", nordOffset + Mui.Localization.GetString("globalCaptionYDirectionEnd"), UnitType.UT_Length, Y_End, format,
                false, true);

            // Actual counts produced by the grid, copied in by UpdateFromVirtualGrid and shown
            // read-only.
            RuleParameter X_Number_True = new RuleParameter();
            X_Number_True.Name = "X_Number_True";
            X_Number_True.Caption = nordOffset + Mui.Localization.GetString("globalCaptionX_Number_True");
            X_Number_True.ValueString = System.Convert.ToString(this.X_Number_True);
            X_Number_True.SetDataType(typeof(int));
            X_Number_True.ReadOnly = true;
            rezultParameters.RuleParameters.Add(X_Number_True);

            RuleParameter Y_Number_True = new RuleParameter();
            Y_Number_True.Name = "Y_Number_True";
            Y_Number_True.Caption = nordOffset + Mui.Localization.GetString("globalCaptionY_Number_True");
            Y_Number_True.ValueString = System.Convert.ToString(this.Y_Number_True);
            Y_Number_True.SetDataType(typeof(int));
            Y_Number_True.ReadOnly = true;
            rezultParameters.RuleParameters.Add(Y_Number_True);

            // Real X and Y spacing rows, shown from Dx_True and Sy_True.
            rezultParameters.AddRuleParameter(doc, "Dx_True", nordOffset + Mui.Localization.GetString("globalCaptionRealDistance") + " X", UnitType.UT_Length,
                Dx_True, format, false, true);

            rezultParameters.AddRuleParameter(doc, "Sy_True", nordOffset + Mui.Localization.GetString("globalCaptionRealDistance") + " Y", UnitType.UT_Length,
                Sy_True, format, false, true);

            #endregion

            return rezultParameters;

        }

        /// <summary>
        /// Paired with Dx_True and shown as the "real distance Y" row.
        /// </summary>
        public double Sy_True { get; set; }

        /// <summary>
        /// Builds a composite format string with p optional decimals. For example, p = 3 gives
        /// "{0:0.###}", so 1.5 displays as "1.5" and 1.23456 as "1.235". With p = 0 the result is
        /// "{0:0.}".
        /// </summary>
        private string GetFormat(int p)
        {
            string format = "{0:0.";
            for (int i = 0; i < p; i++)
            {
                format = format + "#";
            }
            format = format + "}";
            return format;
        }

        /// <summary>
        /// Reads each row back by name, with the current value as fallback for doubles and
        /// integers. Diffuser_Elevation is read before Calculation_Elevation because Return grids
        /// copy it. Throw and air speed are read only for Supply. The boolean reads pass no
        /// fallback.
        /// </summary>
        public void UpdateFromRuleParameters(Document doc, RuleParameterSet rezultParameters)
        {
            if (gridType == VirtualGridType.Supply)
            {
                Throw = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Throw",
                    Throw);
            }

            Diffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length,
                "Diffuser_Elevation", Diffuser_Elevation);

            if (gridType == VirtualGridType.Supply)
            {
                Calculation_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length,
                    "Calculation_Elevation", Calculation_Elevation);
            }
            else if (gridType == VirtualGridType.Return)
            {
                Calculation_Elevation = Diffuser_Elevation;
            }

            Distances_Round_To = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distances_Round_To",
                Distances_Round_To);

            Width = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Width",
                Width);
            Length = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Length",
                Length);
            Min_Distance_From_Wall = rezultParameters.GetValueDouble(doc, UnitType.UT_Length,
                "Min_Distance_From_Wall", Min_Distance_From_Wall);


            Default_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_X",
                Default_X);
            Default_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_Y",
                Default_Y);

            Number_X = rezultParameters.GetValueInteger("Number_X", Number_X);
            Number_Y = rezultParameters.GetValueInteger("Number_Y", Number_Y);
            // The value read is inverted before storing. For example, a row holding "True" leaves
            // Calculate_Array_Distance false.
            Calculate_Array_Distance = rezultParameters.GetValueBoolean("Calculate_Array_Distance");
            Calculate_Array_Distance = !Calculate_Array_Distance;
            if (gridType == VirtualGridType.Supply)
            {
                Air_Speed_in_Space = rezultParameters.GetValueDouble(doc, UnitType.UT_HVAC_Velocity, "Air_Speed_in_Space",
                        Air_Speed_in_Space);
            }
            Distance_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_X",
                Distance_X);
            Distance_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_Y",
                Distance_Y);

            Reverse_X = rezultParameters.GetValueBoolean("Reverse_X");
            Reverse_Y = rezultParameters.GetValueBoolean("Reverse_Y");

            DefaultDiffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length,
                    "Default_Diffuser_Elevation", DefaultDiffuser_Elevation);

            // The maximum-count reads are wrapped so a failure keeps the earlier maxima and leaves
            // every value above already applied.
            try
            {
                MaximumCountX = rezultParameters.GetValueInteger("X_MaxNumber_Rule", MaximumCountX);
                MaximumCountY = rezultParameters.GetValueInteger("Y_MaxNumber_Rule", MaximumCountY);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies values the manager recalculated on its VirtualGrid back into this instance after
        /// a proxy update. Throw and air speed are copied only for Supply grids. Other grid types
        /// take Calculation_Elevation from Diffuser_Elevation instead of from the grid.
        /// </summary>
        private void UpdateFromVirtualGrid(VirtualGrid vGrid)
        {
            if (gridType == VirtualGridType.Supply)
            {
                Throw = vGrid.Throw;
            }
            Spacing = vGrid.Spacing;
            Diffuser_Elevation = vGrid.Diffuser_Elevation;
            if (gridType == VirtualGridType.Supply)
            {
                Calculation_Elevation = vGrid.Calculation_Elevation;
            }
            else
            {
                Calculation_Elevation = Diffuser_Elevation;
            }
            Distances_Round_To = vGrid.Distances_Round_To;
            Width = vGrid.Width;
            Length = vGrid.Length;
            Min_Distance_From_Wall = vGrid.Min_Distance_From_Wall;
            Default_X = vGrid.Default_X;
            Default_Y = vGrid.Default_Y;
            Reverse_X = vGrid.Reverse_X;
            Reverse_Y = vGrid.Reverse_Y;
            Number_X = vGrid.Number_X;
            Number_Y = vGrid.Number_Y;
            Use_Predefined_Number = vGrid.Use_Predefined_Number;
            Calculate_Array_Distance = vGrid.Calculate_Array_Distance;
            if (gridType == VirtualGridType.Supply)
            {
                Air_Speed_in_Space = vGrid.Air_Speed_in_Space;
            }
            X_Number_True = vGrid.X_Number_True;
            Y_Number_True = vGrid.Y_Number_True;
            Distance_X = vGrid.Distance_X;
            Distance_Y = vGrid.Distance_Y;
            MaximumCountX = vGrid.MaximumCountX;
            MaximumCountY = vGrid.MaximumCountY;
        }

        /// <summary>
        /// Handles Apply. It finds the dialog from the clicked control, reads its values, rebuilds
        /// the grid proxy inside a transaction, copies the results back, and rebinds the form with
        /// a fresh parameter set. It depends on _docStatic and vgManager having been set by
        /// PromptUserToUpdateParameters. The rebuild uses vgManager.Space for the space rows.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            FormExtendedRuleParameters form = (sender as Control).FindForm() as FormExtendedRuleParameters;
            if (form != null)
            {
                form.RefreshParameterSet();
                UpdateFromRuleParameters(_docStatic, form.ParameterSet);

                GlobalTransaction.StartTransaction();
                try
                {
                    double width_t = Length;
                    double length_t = Width;
                    // As on OK, space grids move Origin's Z to the placement elevation before the
                    // proxy is rebuilt.
                    if (!WallBased)
                        Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);
                    Width = length_t;
                    Length = width_t;
                    vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                    vgManager.CheckBinding(vgManager.Binding);
                    UpdateFromVirtualGrid(vgManager.VGrid);

                    // Rebinding with a newly built set shows the recomputed values, then restores
                    // the form's grid look.
                    form.BindData(CreateRuleParameterSet(_docStatic, vgManager.Space, vgManager));
                    form.InitalizeGridLook();
                }
                catch
                {
                }
                GlobalTransaction.CommitTransaction();
                UIDocument acUi = new UIDocument(_docStatic);
                acUi.RefreshActiveView();
                // Set even when the update threw, since the catch swallows errors. This makes the
                // later OK in PromptUserToUpdateParameters return false.
                form.applyPerformed = true;
            }
        }

        /// <summary>
        /// Both spacings start at 4 m in feet until defaults or the dialog replace them.
        /// </summary>
        double distance_X = 13.12335958004, distance_Y = 13.12335958004; // 4 m
        /// <summary>
        /// -1 means no wall is bound. It is set by the wall constructor and by the wall pick in the
        /// dialog.
        /// </summary>
        private int _wallId = -1;

        /// <summary>
        /// Writes distances, rounding, minimum wall distance, default elevation and maximum counts
        /// back into the defaults and stores them for the current mode. The default elevation is
        /// stored rather than the current placement elevation. Does nothing if _defaults is null.
        /// </summary>
        public void SaveVirtualGridDefaults()
        {
            if (_defaults != null)
            {
                _defaults.Distance_X = Distance_X;
                _defaults.Distance_Y = Distance_Y;
                _defaults.Distances_Round_To = distances_Round_To;
                _defaults.Min_Distance_From_Wall = min_Distance_From_Wall;
                _defaults.Diffuser_Elevation = DefaultDiffuser_Elevation;
                _defaults.MaximumCountY = MaximumCountY;
                _defaults.MaximumCountX = MaximumCountX;
                if (!WallBased)
                    VirtualGridInfoDefaults.SetVirtualGridDefaultsSpace(_defaults);
                else
                    VirtualGridInfoDefaults.SetVirtualGridDefaultsWall(_defaults);
            }
        }

        /// <summary>
        /// Both maxima start at the global cap until InitalizeDefaults or the dialog change them.
        /// </summary>
        private int _maximumCountX = GlobalParametersVG.VirtualGridMaxXYCount;
        private int _maximumCountY = GlobalParametersVG.VirtualGridMaxXYCount;
        /// <summary>
        /// Starts as Invalid; assigned only through WallEnd.
        /// </summary>
        private WallEndType wallEnd = WallEndType.Invalid;
        /// <summary>
        /// -1 until assigned through ReferencePlaneId.
        /// </summary>
        private int referencePlaneId = -1;
        public int WallId
        {
            get { return _wallId; }
            set { _wallId = value; }
        }
        public int MaximumCountX
        {
            get { return _maximumCountX; }
            set { _maximumCountX = value; }
        }
        public int MaximumCountY
        {
            get { return _maximumCountY; }
            set { _maximumCountY = value; }
        }

        public WallEndType WallEnd {
            get => wallEnd;
            set => wallEnd = value;
        }

        public int ReferencePlaneId {
            get => referencePlaneId;
            set => referencePlaneId = value;
        }
        public bool FaceBasedReplaceWithFloor { get; set; } = false;

        /// <summary>
        /// Public read/write wrappers over the private fields, used throughout the dialog round
        /// trip and the copy from VirtualGrid.
        /// </summary>
        public double Default_X { get => default_X; set => default_X = value; }
        public double Default_Y { get => default_Y; set => default_Y = value; }
        public bool Reverse_X { get => reverse_X; set => reverse_X = value; }
        public bool Reverse_Y { get => reverse_Y; set => reverse_Y = value; }
        public double Distance_Y { get => distance_Y; set => distance_Y = value; }
        public double Distance_X { get => distance_X; set => distance_X = value; }
        public double Throw { get => _throw; set => _throw = value; }
        public double Distances_Round_To { get => distances_Round_To; set => distances_Round_To = value; }
        public double Width { get => width; set => width = value; }
        public double Length { get => length; set => length = value; }
        public double Min_Distance_From_Wall { get => min_Distance_From_Wall; set => min_Distance_From_Wall = value; }
        public double Diffuser_Elevation { get => diffuser_Elevation; set => diffuser_Elevation = value; }
        public double Calculation_Elevation { get => calculation_Elevation; set => calculation_Elevation = value; }
        public int Number_X { get => number_X; set => number_X = value; }
        public int Number_Y { get => number_Y; set => number_Y = value; }
        public double Spacing { get => spacing; set => spacing = value; }
        public double Offset { get => _offset; set => _offset = value; }
        public double Calculated_Throw { get => _calculated_Throw; set => _calculated_Throw = value; }
        public int X_Number_True { get => x_Number_True; set => x_Number_True = value; }
        public int Y_Number_True { get => y_Number_True; set => y_Number_True = value; }
        public double X_Start { get => x_Start; set => x_Start = value; }
        public double X_End { get => x_End; set => x_End = value; }
        public double Y_Start { get => y_Start; set => y_Start = value; }
        public double Y_End { get => y_End; set => y_End = value; }
        public bool Use_Predefined_Number { get => use_Predefined_Number; set => use_Predefined_Number = value; }
        public bool Calculate_Array_Distance { get => calculate_Array_Distance; set => calculate_Array_Distance = value; }
        public bool OrCU { get => orCU; set => orCU = value; }
        /// <summary>
        /// Both default to false and are exposed only through these properties.
        /// </summary>
        public bool Middle_X { get => middle_X; set => middle_X = value; }
        public bool Middle_Y { get => middle_Y; set => middle_Y = value; }
        #region vgs
        private double _calculated_Throw;


        #endregion

        #region pgs
        private bool middle_X = false;
        private bool middle_Y = false;
        #endregion


    }
}

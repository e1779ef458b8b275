/*
 * Defines the assembly view kinds used by the view configuration. AssemblyViewCreator.CreateView
 * switches on this value, and only some of the kinds lead to a created view.
 */
using System.ComponentModel;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    /// <summary>
    /// The kinds of assembly views and sheet items the tools make; the description is the name a
    /// new view gets.
    /// </summary>
    public enum AssemblyViewType
    {
        /// <summary>
        /// Invalid is the default value 0 and has no description. Members are numbered by position,
        /// so inserting one renumbers all those after it.
        /// </summary>
        Invalid,
        /// <summary>
        /// AssemblyViewCreator makes the same 3D orthographic view for this kind and for Isometric.
        /// </summary>
        [Description("3D Ortho")]
        TreeDOrtho,
        [Description("Isometric")]
        Isometric,
        /// <summary>
        /// Perspective, Plan and the other kinds without a case in AssemblyViewCreator.CreateView
        /// produce no view there.
        /// </summary>
        [Description("Perspective")]
        Perspective,
        [Description("Plan")]
        Plan,
        /// <summary>
        /// Made as a horizontal detail section by AssemblyViewCreator.
        /// </summary>
        [Description("Plan Detail")]
        PlanDetail,
        [Description("Plan Sheeting")]
        PlanSheeting,
        [Description("Construction Top")]
        ConstructionTop,
        /// <summary>
        /// ElevationTop through ElevationRight are made as detail sections of the matching
        /// orientation. The Sheeting variants are not.
        /// </summary>
        [Description("Elevation Top")]
        ElevationTop,
        [Description("Elevation Front")]
        ElevationFront,
        [Description("Elevation Back")]
        ElevationBack,
        [Description("Elevation Right")]
        ElevationRight,
        [Description("Elevation Sheeting")]
        ElevationSheeting,
        [Description("Elevation Front Sheeting")]
        ElevationFrontSheeting,
        [Description("Elevation Back Sheeting")]
        ElevationBackSheeting,
        [Description("Elevation Right Sheeting")]
        ElevationRightSheeting,
        /// <summary>
        /// DetailSectionA and DetailSectionB map to the section orientations A and B.
        /// </summary>
        [Description("Detail Section A")]
        DetailSectionA,
        [Description("Detail Section B")]
        DetailSectionB,
        [Description("Detail By Package Area")]
        DetailByPackageArea,
        [Description("Wall Detail Front")]
        WallDetailFront,
        [Description("Wall Detail Back")]
        WallDetailBack,
        [Description("Wall Detail Left")]
        WallDetailLeft,
        [Description("Wall Detail Right")]
        WallDetailRight,
        [Description("Wall Detail Internal")]
        WallDetailInternal,
        [Description("Top Unexploded")]
        TopUnexploded,
        [Description("Bottom Unexploded")]
        BottomUnexploded,
        [Description("Front Unexploded")]
        FrontUnexploded,
        [Description("Back Unexploded")]
        BackUnexploded,
        [Description("Left Unexploded")]
        LeftUnexploded,
        [Description("Right Unexploded")]
        RightUnexploded,
        [Description("Front Exploded")]
        FrontExploded,
        [Description("Back Exploded")]
        BackExploded,
        [Description("Left Exploded")]
        LeftExploded,
        [Description("Isolated View")]
        IsolatedView,
        [Description("Key Sign Front")]
        KeySignFront,
        [Description("Key Sign Top")]
        KeySignTop,
        [Description("Estimator Front")]
        EstimatorFront,
        [Description("Estimator Side")]
        EstimatorSide,
        [Description("Estimator Isometric")]
        EstimatorIsometric,
        [Description("RCP From Installation Plan")]
        RCPFromInstallationPlan,
        [Description("Acad View")]
        AcadView,
        [Description("Any Existing View To Assembly")]
        AnyExistingViewToAssembly,
        /// <summary>
        /// Made through AssemblyViewUtils.CreateSheet, with the title block taken from the item
        /// when it is a sheet config item.
        /// </summary>
        [Description("Sheet")]
        Sheet,
        [Description("Schedule Part List")]
        SchedulePartList,
        /// <summary>
        /// The description reads "Material Takeoff" while the member name stays
        /// ScheduleMaterialakeoff. Code that looks a kind up by name must use the name as written.
        /// </summary>
        [Description("Schedule Material Takeoff")]
        ScheduleMaterialakeoff,
    }
}

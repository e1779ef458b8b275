/*
 * Tests wall-join handling at one corner where two walls meet. It covers disallowing joins from a
 * saved configuration, leaving walls of a type saved in the wall-types file as they are, and the
 * click-driven commands that shorten, re-gap, reverse and lengthen a picked wall end. Each test
 * writes its configuration with ApplicationData.SerializeXml before the manager acts. It then
 * reads the result through Corner.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.BID.WallJoins;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.AutoClick;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Configuration;
using Tallenex.Revit.LE.Extentions.BID.WallJoins.Enums;
using Tallenex.Revit.LE.Extentions.Utilities;
using Xunit;

namespace Tallenex.Extentions.BrowsersAndModelling.Tests
{
    /// <summary>
    /// Two walls one foot thick meeting end to end at a corner: A along X to (10,0), B from there
    /// along Y.
    /// </summary>
    public class WallTests : Host
    {
        private readonly Wall _a, _b;
        private readonly WallType _type;

        public WallTests()
        {
            Level level = new Level(Doc, "Level 0", 0);
            _type = NewWallType("Block", (1.0, MaterialFunctionAssignment.Structure));
            _a = NewWall(_type, level, XYZ.Zero, new XYZ(10, 0, 0));
            _b = NewWall(_type, level, new XYZ(10, 0, 0), new XYZ(10, 10, 0));
        }

        /// <summary>
        /// Writes the shortening mode and gap file that the managers read, so it must come before
        /// the call being tested.
        /// </summary>
        private static void Configure(WallShorteningType type, double gap)
            => ApplicationData.SerializeXml(new WallJoinsConfiguration { ShorteringType = type, GapDistanceInFeet = gap }, "WallJoinsConfiguration.xml");

        /// <summary>Where A ends and B starts (rounded to a thousandth), and whether they may join there.</summary>
        private (double, double, bool) Corner()
            => (System.Math.Round(((LocationCurve)_a.Location).Curve.GetEndPoint(1).X, 3), System.Math.Round(((LocationCurve)_b.Location).Curve.GetEndPoint(0).Y, 3),
                WallUtils.IsWallJoinAllowedAtEnd(_a, 1) && WallUtils.IsWallJoinAllowedAtEnd(_b, 0));

        [Fact]
        public void JoinsAreDisallowedFromTheConfigurationAndAllowedBackToTheOriginalEnds()
        {
            Configure(WallShorteningType.AtEndPoint, 0.2);
            WallJoinsManager manager = new WallJoinsManager(CommandData);

            manager.DisallowWallJoinsToSelectedFormConfig(new List<Wall> { _a }, CommandData);
            // 9.3 = 10 minus half of B's 1-foot thickness minus the 0.2 gap. B's start moves to
            // -0.5, half of A's thickness past the corner.
            Assert.Equal((9.3, -0.5, false), Corner());
            // Join information is stored on A after disallowing; it is present before the allow
            // call below.
            Assert.NotNull(Revit.LE.Extentions.Common.Controls.Modify2MenuCommands.WallJoinsPersistance.GetWallJoinInformation(_a));

            manager.AllowWallJoinsToSelectedFormConfig(new List<Wall> { _a }, CommandData);
            // Allowing restores both ends exactly to 10 and 0 and re-enables joins.
            Assert.Equal((10.0, 0.0, true), Corner());
        }

        [Fact]
        public void WallsOfATypeConfiguredToKeepItsJoinsAreLeftAsTheyAre()
        {
            Configure(WallShorteningType.AtEndPoint, 0.2);
            new Parameter(_type, "Family Name", "Basic Wall", null, BuiltInParameter.ALL_MODEL_FAMILY_NAME, System.Guid.Empty, false);
            WallTypesXmlInformation types = new WallTypesXmlInformation();
            // A saved entry matching this type's name and family name leaves the corner unchanged
            // under the same configuration that shortened it above.
            types.AddUpdateType(new WallTypeGapInformation { TypeName = "Block", TypeFamilyName = "Basic Wall", AllowJoins = false });
            ApplicationData.SerializeXml(types, WallJoinsManager.wallTypesXmlFileName);

            new WallJoinsManager(CommandData).DisallowWallJoinsToSelectedFormConfig(new List<Wall> { _a }, CommandData);

            Assert.Equal((10.0, 0.0, true), Corner());
        }

        [Fact]
        public void AClickedWallEndIsShortenedReGappedReversedAndLengthened()
        {
            // The manager exists before any configuration is written, and the gap changes between
            // clicks. The 0.5 result below shows the setting is read for each command.
            AutoJoinUnjoinManager clicks = new AutoJoinUnjoinManager(CommandData, new List<Wall>());
            Configure(WallShorteningType.AtBothEnds, 0.2);
            // The picked point at 9.8 lies near A's end at 10.
            Pick(new Reference(_a, new XYZ(9.8, 0, 0)));
            clicks.StartShorten();
            Assert.Equal((9.3, -0.5, false), Corner());

            Configure(WallShorteningType.AtBothEnds, 0.5);
            Pick(new Reference(_a, new XYZ(9, 0, 0)));
            clicks.StartChangeGap();
            // With a gap of 0.5: 10 minus 0.5 minus 0.5 = 9.0.
            Assert.Equal((9.0, -0.5, false), Corner());

            Pick(new Reference(_a, new XYZ(9, 0, 0)));
            clicks.StartReverse();
            // After reversing, A reaches 10.5 and B starts at 0.5, and joins stay disallowed.
            Assert.Equal((10.5, 0.5, false), Corner());

            Pick(new Reference(_b, new XYZ(10, 1, 0)));
            clicks.StartLengthen();
            // Lengthening B's picked end leaves A ending at 9.5 and B starting at -0.5.
            Assert.Equal((9.5, -0.5, false), Corner());
        }
    }
}

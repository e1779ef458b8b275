/*
 * Exercises the shared extension utilities: element and host data, geometry helpers, rounding,
 * settings files, registry values, shared parameters, the update check against a local version
 * service, and network licensing. Each test builds what it needs in a fresh Document or in files
 * under a per-instance temp folder. XDG_CONFIG_HOME points into that folder so application-data
 * paths resolve inside it, as the settings test asserts. Dialogs raised by the code under test are
 * closed from a WinForms timer while the blocking call runs. Dispose deletes the folder, and the
 * registry test removes its own key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Microsoft.Win32;
using Package = Tallenex.Products.Package;
using Tallenex.Revit.LE.Extentions;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Common.Interfaces;
using Tallenex.Revit.LE.Extentions.Nlm;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Classes.Util;
using Tallenex.Revit.LE.NetworkLicense.SerializableObjects;
using LicenceFiles = Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions.ApplicationData;
using Xunit;
using UpdateCheck = Tallenex.Revit.LE.Extentions.VersionCheck.VersionCheck;

namespace Tallenex.Extentions.Tests
{
    /// <summary>
    /// Each test gets its own temp folder, which also stands for the user's application data.
    /// </summary>
    public class ExtentionsTests : IDisposable
    {
        private readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ext-" + Guid.NewGuid().ToString("N"))).FullName;

        public ExtentionsTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        [Fact]
        public void ElementDataReadsTheElementItsTypeAndItsHostAndSetsWritableParameters()
        {
            Document doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            Level level = new Level(doc, "Level 1", 0);
            WallType wallType = new WallType(doc, "Generic 200");
            new Parameter(wallType, "Type Mark", "W1", null, BuiltInParameter.ALL_MODEL_TYPE_MARK, Guid.Empty, false);
            new Parameter(wallType, "Keynote", "K-01", null, BuiltInParameter.KEYNOTE_PARAM, Guid.Empty, false);
            Wall wall = new Wall(doc, "Wall") { LevelId = level.Id, Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) };
            wall.ChangeTypeId(wallType.Id);
            new Parameter(wall, "Mark", "WALL-7", null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            new Parameter(wall, "Comments", "outer", null, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, Guid.Empty, false);
            FamilySymbol symbol = new FamilySymbol(new Family(doc, "Window", BuiltInCategory.OST_Windows), "900x1200");
            // Frame exists only on the type, so the instance-or-type lookup below has to fall back
            // to the symbol.
            new Parameter(symbol, "Frame", "Oak");
            // The host is set directly to the wall, so ElementInfoCS fills its Host fields from
            // the wall and the wall's type.
            FamilyInstance window = new FamilyInstance(doc, "Window", BuiltInCategory.OST_Windows) { Host = wall, LevelId = level.Id, Location = new LocationPoint(new XYZ(5, 0, 1)) };
            window.ChangeTypeId(symbol.Id);
            new Parameter(window, "Mark", "W-3", null, BuiltInParameter.ALL_MODEL_MARK, Guid.Empty, false);
            new Parameter(window, "Sill Height", 2.5);
            // Created with the last flag true; setting this parameter later is refused.
            new Parameter(window, "Area", 1.08, SpecTypeId.Area, BuiltInParameter.HOST_AREA_COMPUTED, Guid.Empty, true);

            ElementInfoCS info = new ElementInfoCS(window, true);
            Assert.Equal(("Windows", "Window", "900x1200", "W-3", "Level 1"), (info.Category, info.Family, info.Type, info.Mark, info.Level));
            Assert.Same(wall, info.HostElement);
            // HostID is the host's integer id as text. HostTypeMark and HostTypeKeyNote come from
            // the wall type, while HostMark and HostComments come from the wall itself.
            Assert.Equal((wall.Id.IntegerValue.ToString(), "Walls", "Generic 200", "WALL-7", "W1", "K-01", "outer"),
                (info.HostID, info.HostCategory, info.HostType, info.HostMark, info.HostTypeMark, info.HostTypeKeyNote, info.HostComments));
            Assert.Equal("Oak", ElementInfoCS.GetParameterValueInstaceOrType(window, "Frame"));

            // The string is parsed as a double: "3.5" stores 3.5 and returns true, while "high"
            // fails to parse and returns false.
            Assert.True(ElementInfoCS.SetParameterValue(window, "Sill Height", "3.5"));
            Assert.Equal(3.5, ElementInfoCS.GetParameterValue(window, "Sill Height"));
            Assert.False(ElementInfoCS.SetParameterValue(window, "Sill Height", "high"));
            // Refused for the area parameter, which keeps its value of 1.08.
            Assert.False(ElementInfoCS.SetParameterValue(window, BuiltInParameter.HOST_AREA_COMPUTED, 2.0));
            Assert.Equal(1.08, ElementInfoCS.GetParameterValueAsDoubleNotNullable(window, BuiltInParameter.HOST_AREA_COMPUTED));
        }

        [Fact]
        public void GeometryHelpersComputeIntersectionsRotationsAnglesPerimetersAndMoves()
        {
            SetComparisonResult result = SetComparisonResult.Disjoint;
            // The diagonals of the 2×2 square cross at (1,1,0), and the ref result reports Overlap
            // on a hit.
            XYZ crossing = MyGeometry.GetLinesIntersectionPoint(Line.CreateBound(XYZ.Zero, new XYZ(2, 2, 0)), Line.CreateBound(new XYZ(0, 2, 0), new XYZ(2, 0, 0)), ref result);
            Assert.True(crossing.IsAlmostEqualTo(new XYZ(1, 1, 0)));
            Assert.Equal(SetComparisonResult.Overlap, result);
            // The parallel lines y=0 and y=1 give null and set the result to Disjoint.
            Assert.Null(MyGeometry.GetLinesIntersectionPoint(Line.CreateBound(XYZ.Zero, XYZ.BasisX), Line.CreateBound(XYZ.BasisY, new XYZ(1, 1, 0)), ref result));
            Assert.Equal(SetComparisonResult.Disjoint, result);

            // Rotating by 90° about the Z axis through (1,1,0) turns the offset (1,0) into (0,1),
            // giving (1,2,5) with Z untouched.
            Assert.True(MyGeometry.GetPointRotated(new XYZ(2, 1, 5), new XYZ(1, 1, 0), XYZ.BasisZ, Math.PI / 2).IsAlmostEqualTo(new XYZ(1, 2, 5)));
            Assert.Equal(Math.PI / 2, MyGeometry.GetAngle(XYZ.BasisX, XYZ.BasisY, -1), 9);
            // Opposite directions still count as collinear, but a sideways component of 0.1 does
            // not.
            Assert.True(MyGeometry.IsCollinearVectors(XYZ.BasisX, new XYZ(-2, 0, 0)));
            Assert.False(MyGeometry.IsCollinearVectors(XYZ.BasisX, new XYZ(1, 0.1, 0)));
            Assert.True(MyGeometry.GetPointLineMiddle(Line.CreateBound(XYZ.Zero, new XYZ(4, 2, 0))).IsAlmostEqualTo(new XYZ(2, 1, 0)));
            // Lowest by Z: (4,4,0) wins over (0,0,5) even though its X and Y are larger.
            Assert.True(MyGeometry.GetLowestPoint(new List<XYZ> { new XYZ(4, 4, 0), new XYZ(0, 0, 5) }).IsAlmostEqualTo(new XYZ(4, 4, 0)));
            // A unit square has four sides of length 1.
            Assert.Equal(4.0, PolyloopUtilities.GetPerimeter(new Polyloop(new[] { XYZ.Zero, XYZ.BasisX, new XYZ(1, 1, 0), XYZ.BasisY })), 9);
            Assert.True(XYZUtilities.GetPointWithZ(new XYZ(1, 2, 3)).IsAlmostEqualTo(new XYZ(1, 2, 0)));

            BoundingBoxXYZ box = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(2, 2, 2) };
            // Expanding toward −X by 1 moves only Min.X, from 0 to −1.
            BoundingBoxUtilities.Expand(box, XYZ.BasisX.Negate(), 1);
            Assert.True(box.Min.IsAlmostEqualTo(new XYZ(-1, 0, 0)) && box.Max.IsAlmostEqualTo(new XYZ(2, 2, 2)));
            XYZ min = XYZ.Zero, max = new XYZ(2, 2, 2);
            BoundingBoxUtilities.Expand(ref min, ref max, XYZ.BasisX, 1);
            Assert.True(min.IsAlmostEqualTo(XYZ.Zero) && max.IsAlmostEqualTo(new XYZ(1, 2, 2)));

            Document doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            FamilyInstance instance = new FamilyInstance(doc, "Chair", BuiltInCategory.OST_Furniture) { Location = new LocationPoint(new XYZ(1, 0, 0)) };
            // Moving (1,0,0) by (0,3,0) gives (1,3,0); turning that by π about the Z axis through
            // the origin gives (−1,−3,0).
            ElementTransformUtilities.MoveElement(instance, new XYZ(0, 3, 0), true);
            ElementTransformUtilities.RotateElement(instance, Line.CreateBound(XYZ.Zero, XYZ.BasisZ), Math.PI, false);
            Assert.True(((LocationPoint)instance.Location).Point.IsAlmostEqualTo(new XYZ(-1, -3, 0)));
        }

        [Fact]
        public void RoundOffGoesToTheNearestMultipleOfAFractionalStep()
        {
            // 2.6 / 0.5 = 5.2, which rounds to 5 steps, or 2.5; 0.8 / 0.25 = 3.2, which rounds to
            // 3 steps, or 0.75.
            Assert.Equal(2.5, DoubleUtilities.RoundOff(2.6, 0.5), 9);
            Assert.Equal(0.75, DoubleUtilities.RoundOff(0.8, 0.25), 9);
        }

        [Fact]
        public void SettingsGoToTheConfiguredFoldersRegistryAndSharedParameterFile()
        {
            // The second and third arguments become the folders under application data, as the
            // path asserted below shows.
            ConfigAppDomain.InitAppDomain("ENU", "Vendor", "Tool", "http://help.example/", "The Tool");
            ConfigAppDomain.SetComponentName("tool");
            Assert.Equal(("The Tool", "tool"), (ConfigAppDomain.GetComponentDisplayName(), ConfigAppDomain.GetComponentName()));
            string settings = ApplicationData.GetFilePath("Settings.xml");
            Assert.Equal(Path.Combine(Root, "appdata", "Vendor", "Tool", "Settings.xml"), settings);

            Serializer.SerializeXml(new List<string> { "a", "b" }, settings);
            Assert.Equal(new[] { "a", "b" }, (List<string>)Serializer.DeserializeXml(typeof(List<string>), settings));
            // A missing file deserializes to null rather than throwing.
            Assert.Null(Serializer.DeserializeXml(typeof(List<string>), Path.Combine(Root, "missing.xml")));

            // The default configuration is this tool's settings copied into its library folder.
            string library = Directory.CreateDirectory(Path.Combine(Root, "library", "Defaults")).FullName;
            // The library's Defaults folder is created beforehand, and the Default.xml that
            // SetDefault writes there is compared by text with Settings.xml.
            new DefaultConfigurationControler(new Configurable(Path.Combine(Root, "library"), "Settings"), "Defaults").SetDefault();
            Assert.Equal(File.ReadAllText(settings), File.ReadAllText(Path.Combine(library, "Default.xml")));

            string copy = Path.Combine(Root, "copy.xml");
            InputOutputUtilities.CopyFile(settings, copy);
            File.SetAttributes(copy, FileAttributes.ReadOnly);
            // Returns true once the read-only flag set above is cleared, which lets DeleteFile
            // remove the copy.
            Assert.True(InputOutputUtilities.RemoveReadOnlyAtribute(copy));
            InputOutputUtilities.DeleteFile(copy);
            Assert.False(File.Exists(copy));

            // A unique subkey per run keeps runs from reading each other's values, and the finally
            // block removes it even when an assertion fails.
            string software = "ExtentionsTests" + Guid.NewGuid().ToString("N");
            try
            {
                // A value never saved falls back to the given default.
                Assert.Equal("none", RegistryConfig.LoadLastValue(software, "Category", "none"));
                RegistryConfig.SaveLastValue(software, "Category", "Walls");
                Assert.Equal("Walls", RegistryConfig.LoadLastValue(software, "Category", "none"));
                RegistryConfig.SaveConfig(software, new Dictionary<string, object> { { "Count", 3 }, { "Sorted", true } });
                // Count and Sorted come back as stored, while Name keeps its default because it
                // was never saved. Values follows the order of the defaults dictionary.
                Assert.Equal(new object[] { 3, true, "x" }, RegistryConfig.LoadConfig(software, new Dictionary<string, object> { { "Count", 0 }, { "Sorted", false }, { "Name", "x" } }).Values);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\ExampleSoft\" + software);
            }

            string file = Path.Combine(Root, "Shared.txt");
            Guid existing = Guid.NewGuid();
            // A shared parameter file with group 1 named Tools and an existing Zone text parameter
            // in that group.
            File.WriteAllLines(file, new[] { "*GROUP\tID\tNAME", "GROUP\t1\tTools", "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE", "PARAM\t" + existing + "\tZone\tTEXT\t\t1\t1" });
            Document doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            Wall wall = new Wall(doc, "Wall");
            CategorySet walls = new CategorySet();
            walls.Insert(wall.Category);
            // Zone matches the existing definition and is bound with the file's GUID. Load is not
            // in the file, so it gets a new GUID and a new line.
            SharedParameters.CreateSharedParametersNew(doc, file, "Tools", new Dictionary<string, SharedParameters.Definition>
            {
                { "Zone", new SharedParameters.Definition("Zone", ParameterType.Text, walls) },
                { "Load", new SharedParameters.Definition("Load", ParameterType.Number, walls) },
            }, false, false, true);
            // CreatedParameters lists each bound name on its own " - " line, in the dictionary's
            // order.
            Assert.Equal(" - Zone\n - Load\n", SharedParameters.CreatedParameters);
            Assert.Equal(existing, wall.LookupParameter("Zone").GUID);
            Assert.Equal(StorageType.Double, wall.LookupParameter("Load").StorageType);
            // The appended line holds PARAM, the new GUID, the name Load and the datatype NUMBER.
            Assert.Contains(File.ReadAllLines(file), l => l.StartsWith("PARAM\t" + wall.LookupParameter("Load").GUID + "\tLoad\tNUMBER"));
        }

        /// <summary>
        /// A minimal controller with a library folder and a single name used for both serialization
        /// and configuration; renaming is always refused.
        /// </summary>
        private class Configurable : IMulticonfigurationController
        {
            private readonly string _library, _name;

            public Configurable(string library, string name)
            {
                _library = library;
                _name = name;
            }

            public string GetLibraryLocation() => _library;
            public string GetSerializationName() => _name;
            public string GetConfigurationName() => _name;
            public bool ChangeConfigurationName(string newName) => false;
            public IDefaultConfigurationControler DefaultConfiguration { get; set; }
        }

        [Fact]
        public void UpdateIsRequiredOnlyForANewerReleaseOrBuildOfTheService()
        {
            // This installation: major 20, minor 5, build 12345, which the service writes "2005_20112345".
            bool Check(string package) => UpdateCheck.IsUpdateRequiredForCurrentBuild(package, 5, 20, 12345);
            // Before the version service is started nothing answers, and the check reports no
            // update.
            Assert.False(Check("P"));
            // Serves one version string per package name on a local port until disposed.
            using (new Stubs.VersionService("http://127.0.0.1:18650/", new Dictionary<string, string>
            {
                { "Release", "2006_20112345" }, { "Build", "2005_20112346" }, { "Same", "2005_20112345" }, { "Malformed", "2.0.5 build 7" },
            }))
            {
                // Release differs from this installation in its first part and Build only in its
                // last digit; both count as newer.
                Assert.True(Check("Release"));
                Assert.True(Check("Build"));
                Assert.False(Check("Same"));
                // A string that does not follow the written form never requests an update.
                Assert.False(Check("Malformed"));
            }
        }

        [Fact]
        public void NlRefusesASingleLicenceWithoutActivationAndTakesANetworkSeatFromTheShare()
        {
            // Package.dtx sits next to the licensing assembly. The single copy is the same package
            // with its Network value replaced by Single.
            string dtx = Path.Combine(Path.GetDirectoryName(typeof(NetworkLicenseManager).Assembly.Location), "Package.dtx");
            File.WriteAllText(Path.Combine(Root, "Single.dtx"), File.ReadAllText(dtx).Replace("Value=\"Network\"", "Value=\"Single\""));
            Package single = Package.Load(Path.Combine(Root, "Single.dtx"));
            Package network = Package.Load(dtx);
            Assert.True(Nl.IsSingle(single));
            Assert.False(Nl.IsSingle(network));

            string share = Directory.CreateDirectory(Path.Combine(Root, "share")).FullName;
            string licenceFile = Path.Combine(share, "NetworkLicense.lic");
            // The network licence location must point at the share before the licence file is
            // written and read there.
            NetworkLicenseLocationManager.SetNetworkLicenceLocation(UserLicence.CreateDefaultUserLicense(), share);
            // host is read from the share path and prefixed to the share as the third argument of
            // both licence file calls below.
            NewtorkUtilities.GetHostNameFromLanSharePath(licenceFile, out string host);
            // One free user seat and the network package, created and last run a day ago, valid
            // for 30 more days.
            LicenceFiles.SerializeLicenseXmlWithPath(new GeneralLicense
            {
                UserLicenses = new List<UserLicence> { new UserLicence(false, "", "", "", DateTime.MinValue, Guid.NewGuid()) },
                Packages = new List<Package> { network },
                DATECREATED = DateTime.Now.AddDays(-1),
                LASTRUNDATE = DateTime.Now.AddDays(-1),
                DayValidUntil = DateTime.Today.AddDays(30),
            }, licenceFile, host + share);

            List<string> shown = new List<string>();
            using (Timer closer = new Timer { Interval = 100 })
            {
                // Every 100 ms this closes each modal form, recording its type and its private
                // msgbox_text field read by reflection. A form without that field adds null, which
                // concatenates to nothing, hence "WizardForm: ".
                closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => { shown.Add(f.GetType().Name + ": " + f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f)); f.Close(); });
                closer.Start();
                // The single package, which has no activation, shows the wizard and fails. The
                // network package takes a seat and reports it in a message box.
                Assert.False(Nl.CheckLicence(single, null, single.Components[0], "14LE"));
                Assert.True(Nl.CheckLicence(network, null, network.Components[0], "14LE"));
            }
            Assert.Equal(new[] { "WizardForm: ", "MessageBoxForm: Licence retrieved." }, shown);
            // Reading the file back with the same host-and-share argument shows the seat marked
            // Taken.
            Assert.True(((GeneralLicense)LicenceFiles.DeserializeLicenceFromPath(typeof(GeneralLicense), licenceFile, host + share)).UserLicenses[0].Taken);
        }

        [Fact]
        public void CopyFileKeepsTheDestinationWhenTheSourceIsMissing()
        {
            string dest = Path.Combine(Root, "dest.xml");
            File.WriteAllText(dest, "kept");

            // A missing source leaves the existing destination untouched.
            InputOutputUtilities.CopyFile(Path.Combine(Root, "missing.xml"), dest);

            Assert.Equal("kept", File.ReadAllText(dest));
        }

        [Fact]
        public void RoomHeightSubtractsTheBaseOffset()
        {
            Document doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));
            Level level = new Level(doc, "Level 1", 0);
            Autodesk.Revit.DB.Architecture.Room room = new Autodesk.Revit.DB.Architecture.Room(doc, "Office") { LevelId = level.Id, UpperLimit = new Level(doc, "Level 2", 10), LimitOffset = 2, BaseOffset = 1 };

            // The upper limit at 10 plus a limit offset of 2 is 12; minus the base offset of 1
            // this gives 11.
            Assert.Equal(11, RoomUtilities.CalculateRoomHeigth(room), 9);
        }

        [Fact]
        public void TwoCollinearLinesMeetingEndToEndAreMergedIntoOneSpanningBoth()
        {
            // The second line starts where the first ends and runs in the same direction, so the
            // merged length is 4 + 6 = 10.
            Line merged = MyGeometry.GetLineConsolidated(new Autodesk.Revit.ApplicationServices.Application(), Line.CreateBound(XYZ.Zero, new XYZ(4, 0, 0)), Line.CreateBound(new XYZ(4, 0, 0), new XYZ(10, 0, 0)));
            Assert.NotNull(merged);
            Assert.Equal(10.0, merged.Length, 9);
        }

        [Fact]
        public void ACurveCrossingAFaceGivesTheCrossingPoint()
        {
            CurveLoop loop = new CurveLoop();
            XYZ[] corners = { XYZ.Zero, new XYZ(2, 0, 0), new XYZ(2, 2, 0), new XYZ(0, 2, 0) };
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            Solid box = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, XYZ.BasisZ, 2);
            // The bottom face is picked by its outward normal, −Z.
            Face bottom = box.Faces.Cast<Face>().Single(f => f is PlanarFace && ((PlanarFace)f).Normal.IsAlmostEqualTo(XYZ.BasisZ.Negate()));

            // A vertical line through (1,1) from z −1 to 3 crosses the bottom face once, at z 0.
            List<XYZ> points = MyGeometry.GetIntersections(Line.CreateBound(new XYZ(1, 1, -1), new XYZ(1, 1, 3)), bottom);
            Assert.True(points.Single().IsAlmostEqualTo(new XYZ(1, 1, 0)));
        }

        [Fact]
        public void LinesDrawnInSequenceChainToTheFarEndOfEachLine()
        {
            XYZ a = XYZ.Zero, b = new XYZ(1, 0, 0), c = new XYZ(1, 1, 0);
            MyGeometry.ProceedLinesData data = new MyGeometry.ProceedLinesData(new Autodesk.Revit.ApplicationServices.Application(), new List<Line> { Line.CreateBound(a, b), Line.CreateBound(b, c) });

            // b is shared, so both lines form one chain, with the second kept in its drawn
            // direction b → c.
            List<Curve> chain = data.GetLinesContinuos().Single();

            Assert.Equal(2, chain.Count);
            Assert.True(chain[1].GetEndPoint(0).IsAlmostEqualTo(b) && chain[1].GetEndPoint(1).IsAlmostEqualTo(c));
        }

        [Fact]
        public void CurveLoopsWithReverseKeepEachTriangleWhole()
        {
            // The first triangle's edges are split: its first edge comes first, the other two at
            // the end, so the scan goes backward to close it, then takes the second triangle.
            XYZ a = XYZ.Zero, b = new XYZ(1, 0, 0), c = new XYZ(0, 1, 0);
            XYZ d = new XYZ(5, 0, 0), e = new XYZ(6, 0, 0), f = new XYZ(5, 1, 0);
            List<Line> lines = new List<Line> { Line.CreateBound(a, b), Line.CreateBound(d, e), Line.CreateBound(e, f), Line.CreateBound(f, d), Line.CreateBound(c, a), Line.CreateBound(b, c) };
            Document doc = new Document(new Autodesk.Revit.ApplicationServices.Application(), Path.Combine(Root, "Model.rvt"));

            List<CurveLoop> loops = MyGeometry.GetCurveLoopListWithReverse(doc, lines, ref lines);

            // Each triangle comes back as its own loop of three curves.
            Assert.Equal(new[] { 3, 3 }, loops.Select(l => l.NumberOfCurves()).ToArray());
        }
    }
}

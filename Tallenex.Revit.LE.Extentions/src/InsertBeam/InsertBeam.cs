/*
 * Creates beams for windows, doors, generic models and curtain walls from a set of candidate
 * family types. Insert first builds the candidate list, then visits each related element. Family
 * instances in the three opening categories get one or two beams chosen by FindOptimalBeam. Any
 * other element is read as a wall, and only curtain walls get a beam. Each opening beam is
 * created, tagged with its host's id, rotated and then moved, in that order, through the
 * CreateBeam, RotateBeam and MoveBeam helpers.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LE.Extentions.InsertBeam
{
    public class InsertBeam
    {
        #region Public methods


        /// <summary>
        /// With fixType the given types are the candidates as they are. Otherwise every type of
        /// each given type's family becomes a candidate.
        /// </summary>
        public void Insert(ExternalCommandData commandData, HashSet<Element> relatedElements, HashSet<FamilySymbol> family, string quantity, string SortOptimization,bool fixType)
        {
            List<FamilySymbol> familySymbol = new List<FamilySymbol>();
            // Non-numeric or out-of-range text makes Convert throw; only the values 1 and 2 lead
            // to beams for openings.
            int elementQuantity = Convert.ToInt16(quantity);
            if(fixType == true)
            {
                foreach(var elements in family)
                {
                    FamilySymbol data = elements as FamilySymbol;
                    familySymbol.Add(data);
                }
            }
            else
            {  
                foreach( var elements in family)
                {
                    Family elementFamily = elements.Family;
                    // Two given types from the same family add that family's types to the
                    // candidates twice.
                    for (FamilySymbolSetIterator symbolIterator = elementFamily.Symbols.ForwardIterator(); symbolIterator.MoveNext(); )
                    {
                        FamilySymbol familySymbolElement = symbolIterator.Current as FamilySymbol;
                        familySymbol.Add(familySymbolElement);
                    }
                }
            }

            foreach (var element in relatedElements)
            {
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors || element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    // Elements of these categories that are not family instances get no beam.
                    if (element is FamilyInstance)
                    {
                        FamilyInstance farmingElement = element as FamilyInstance;
                        FamilySymbol familyType = null;
                        FamilySymbol[] familySets ={ null,null };
                        if (elementQuantity == 1)
                        {
                            familyType = FindOptimalBeam._FindOptimalBeam(commandData, farmingElement, familySymbol, SortOptimization);
                        }
                        else if (elementQuantity == 2)
                        {
                            familySets = FindOptimalBeam.FindOptimalBeamSet(commandData, farmingElement, familySymbol, SortOptimization);
                        }

                        // Selection and placement test elementQuantity separately; for one beam,
                        // no suitable type means the element is skipped.
                        if (elementQuantity == 1)
                        {
                            if (familyType == null)
                            {
                                continue;
                            }
                            FamilyInstance newBeam = CreateBeam._CreateBeam(commandData, farmingElement, familyType);
                            int HostId = farmingElement.Id.IntegerValue;
                            // HostID is written only if the beam's family defines it, storing the
                            // opening's element id as an integer.
                            Parameter host = newBeam.get_Parameter("HostID");
                            if (host != null)
                            {
                                host.Set(HostId);
                            }
                            RotateBeam._RotateBeam(commandData, farmingElement, newBeam);
                            MoveBeam._MoveBeam(commandData, farmingElement, newBeam, 0);
                        }
                        else if (elementQuantity == 2)
                        {
                            // When the second type is null, one beam of the first type is placed
                            // as in the single case; when both are null, the element is skipped.
                            if (familySets[1] == null)
                            {
                                if (familySets[0] == null)
                                {
                                    continue;
                                }
                                FamilyInstance newBeam = CreateBeam._CreateBeam(commandData, farmingElement, familySets[0]);
                                int HostId = farmingElement.Id.IntegerValue;
                                Parameter host = newBeam.get_Parameter("HostID");
                                if (host != null)
                                {
                                    host.Set(HostId);
                                }
                                RotateBeam._RotateBeam(commandData, farmingElement, newBeam);
                                MoveBeam._MoveBeam(commandData, farmingElement, newBeam, 0);
                            }
                            else
                            {
                                // wallWidth is the width of the first Structure layer of the host
                                // wall. It stays 0.0 when the host is not a wall, its type has no
                                // compound structure, or no layer has the Structure function.
                                Wall wall = farmingElement.Host as Wall;
                                double wallWidth = 0.0;
                                if (wall != null)
                                {
                                    CompoundStructure cs = wall.WallType.GetCompoundStructure();
                                    if (cs != null)
                                    {
                                        IList<CompoundStructureLayer> layers = cs.GetLayers();

                                        if (layers != null)
                                        {
                                            foreach (CompoundStructureLayer layerInstance in layers)
                                            {
                                                if (layerInstance.Function == MaterialFunctionAssignment.Structure)
                                                {
                                                    wallWidth = layerInstance.Width;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                FamilyInstance newBeam = CreateBeam._CreateBeam(commandData, farmingElement, familySets[0]);
                                FamilyInstance newBeam2 = CreateBeam._CreateBeam(commandData, farmingElement, familySets[1]);

                                int HostId = farmingElement.Id.IntegerValue;
                                Parameter host = newBeam.get_Parameter("HostID");
                                Parameter host2 = newBeam2.get_Parameter("HostID");
                                if (host != null)
                                {
                                    host.Set(HostId);
                                }
                                if (host2 != null)
                                {
                                    host2.Set(HostId);
                                }
                                RotateBeam._RotateBeam(commandData, farmingElement, newBeam);
                                RotateBeam._RotateBeam(commandData, farmingElement, newBeam2);



                                // Each beam's width is read from the b parameter of its chosen
                                // type.
                                double widthFamY1 = familySets[0].get_Parameter("b").AsDouble();
                                double widthFamY2 = familySets[1].get_Parameter("b").AsDouble();
                                double beamWidthSum = widthFamY1 + widthFamY2;
                                double beamWidthRemainder = wallWidth - beamWidthSum;

                                // Equal widths give offsets of plus and minus half the width, e.g.
                                // b = 0.4 gives 0.2 and -0.2. The unequal branches below apply the
                                // same rule: the first beam is offset by half the second width and
                                // the second by minus half the first.
                                if (widthFamY1 == widthFamY2)
                                {
                                    MoveBeam._MoveBeam(commandData, farmingElement, newBeam, widthFamY1 / 2);
                                    MoveBeam._MoveBeam(commandData, farmingElement, newBeam2, -widthFamY1 / 2);
                                }
                                else if (widthFamY1 < widthFamY2)
                                {
                                    // Unequal widths also touch, with the pair centred on the
                                    // layer. Example: b1 = 0.3, b2 = 0.5 gives offsets 0.25 and
                                    // -0.15.
                                    MoveBeam._MoveBeam(commandData, farmingElement, newBeam, widthFamY2 / 2);
                                    MoveBeam._MoveBeam(commandData, farmingElement, newBeam2, -widthFamY1 / 2);
                                }
                                else if (widthFamY1 > widthFamY2)
                                {
                                    // Example: b1 = 0.5, b2 = 0.3 gives offsets 0.15 and -0.25.
                                    MoveBeam._MoveBeam(commandData, farmingElement, newBeam, widthFamY2 / 2);
                                    MoveBeam._MoveBeam(commandData, farmingElement, newBeam2, -widthFamY1 / 2);
                                }
                            }
                        }
                    }
                }
                else
                {
                    FamilySymbol familyType = null;

                    // Every element outside the three opening categories is cast to Wall;
                    // non-curtain walls get no beam.
                    Wall wall = element as Wall;
                    string typeOfWall = wall.WallType.Kind.ToString();
                    //type = 1 curtain wall
                    if (wall.WallType.Kind == WallKind.Curtain)
                    {
                        familyType = FindOptimalBeam.FindCurtainOptimalBeam(commandData, wall, familySymbol, SortOptimization);
                        if (familyType == null)
                        {
                            continue;
                        }

                        // Curtain beams are created and rotated but not moved, and no HostID is
                        // written.
                        FamilyInstance newBeam = CreateBeam.CreateCurtainBeam(commandData, wall, familyType);
                        RotateBeam.RotateCurtainBeam(commandData, wall, newBeam);
                    }
                }

            }
        }
        #endregion
    }
}

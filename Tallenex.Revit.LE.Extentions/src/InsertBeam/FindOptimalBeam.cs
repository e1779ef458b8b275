/*
 * Chooses beam family types from a candidate list by comparing each type's Length with a required
 * span plus two MinSupport lengths. The curtain-wall variant uses the wall length as the span. The
 * other two methods use the opening width from Util.GetWidthAndHeight and also weigh the type's
 * width "b" against the first structural layer of the host wall. _FindOptimalBeam returns one type
 * ranked by length or width, according to SortOptimization "L" or "W". FindOptimalBeamSet tries to
 * find two types whose widths together fit the layer, and falls back to the single-type search. A
 * candidate missing any parameter read by name gives a null Parameter, so AsDouble throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.Revit.LE.Extentions.InsertBeam
{
	internal class FindOptimalBeam
	{
		public static FamilySymbol FindCurtainOptimalBeam(ExternalCommandData commandData, Wall curtainWall, List<FamilySymbol> list, string SortOptimization)
		{
			FamilySymbol result = null;
			double wallLength = 0.0;
			Parameter wallLengthParameter = curtainWall.get_Parameter("Length");
			wallLength = wallLengthParameter.AsDouble();
			double minSpare = double.MaxValue;
			foreach (FamilySymbol elementType in list)
			{
				Parameter lengthParameter = elementType.get_Parameter("Length");
				double beamLength = lengthParameter.AsDouble();
				Parameter minSupportParameter = elementType.get_Parameter("MinSupport");
				double minSupport = minSupportParameter.AsDouble();
				// Spare is the length left after covering the span and both supports: a span of
				// 3.0 with Length 3.5 and MinSupport 0.2 leaves 0.1. Only non-negative spares
				// qualify.
				double spare = beamLength - wallLength - 2.0 * minSupport;
				// The strict comparison keeps the first of several equally good types; null is
				// returned if none fits.
				bool isBetter = spare >= 0.0 && spare < minSpare;
				if (isBetter)
				{
					minSpare = spare;
					result = elementType;
				}
			}
			return result;
		}
		public static FamilySymbol _FindOptimalBeam(ExternalCommandData commandData, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
		{
			Wall wall = element.Host as Wall;
			// Stays 0 when the host is not a wall or has no Structure layer. Every widthDiff is
			// then negative, and the narrowest type ranks closest in width.
			double structureWidth = 0d;
			if (wall != null)
			{
				CompoundStructure compoundStructure = ((Autodesk.Revit.DB.HostObjAttributes)wall.WallType).GetCompoundStructure();
				if (compoundStructure != null)
				{
					IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
					if (layers != null)
					{
						foreach (CompoundStructureLayer layer in layers)
						{
							if (layer.Function == MaterialFunctionAssignment.Structure)
							{
								structureWidth = layer.Width;
								break;
							}
						}
					}
				}
			}
			double width = 0.0;
			double height = 0.0;
			Util.GetWidthAndHeight(element, ref width, ref height);
			double minSpare = double.MaxValue;
			double minWidthDiff = double.MaxValue;
			FamilySymbol result = null;
			foreach (FamilySymbol elementType in list)
			{
				Parameter widthParameter = elementType.get_Parameter("b");
				double beamWidth = widthParameter.AsDouble();
				Parameter lengthParameter = elementType.get_Parameter("Length");
				double beamLength = lengthParameter.AsDouble();
				Parameter minSupportParameter = elementType.get_Parameter("MinSupport");
				double minSupport = minSupportParameter.AsDouble();
				double spare = beamLength - width - 2.0 * minSupport;
				double widthDiff = structureWidth - beamWidth;
				// "W" ranks width closeness first and breaks ties by smaller spare. With a layer
				// width of 4, type A (b 3, spare 2) and type B (b 5, spare 1) are equally close,
				// so B replaces A.
				if (SortOptimization == "W")
				{
					bool isCloserWidth = spare >= 0.0 && Math.Abs(widthDiff) <= minWidthDiff;
					if (isCloserWidth)
					{
						bool isBetterLength = Math.Abs(widthDiff) < minWidthDiff || spare < minSpare;
						if (isBetterLength)
						{
							minWidthDiff = Math.Abs(widthDiff);
							minSpare = spare;
							result = elementType;
						}
					}
				}
				else
				{
					bool isLengthSort = SortOptimization == "L";
					if (isLengthSort)
					{
						// With "L", only types that do not raise the spare are considered for width.
						bool isBetterLength = spare >= 0.0 && spare <= minSpare;
						if (isBetterLength)
						{
							// At equal spare, a type replaces the current one only if it is no
							// farther in width, so the later of two exact ties wins.
							bool isCloserWidth = spare < minSpare || Math.Abs(widthDiff) <= minWidthDiff;
							if (isCloserWidth)
							{
								minSpare = spare;
								minWidthDiff = Math.Abs(widthDiff);
								result = elementType;
							}
						}
					}
				}
			}
			// Null if no type fits or if SortOptimization is neither "L" nor "W".
			return result;
		}

		public static FamilySymbol[] FindOptimalBeamSet(ExternalCommandData commandData, FamilyInstance element, List<FamilySymbol> list, string SortOptimization)
		{
			Wall wall = element.Host as Wall;
			double structureWidth = 0.0;
			// Both slots stay null when the host is not a wall or has no compound structure or
			// layers; the single-type fallback is not tried in those cases.
			FamilySymbol[] result = new FamilySymbol[2];
			bool hasWall = wall != null;
			if (hasWall)
			{
				CompoundStructure compoundStructure = ((Autodesk.Revit.DB.HostObjAttributes)wall.WallType).GetCompoundStructure();
				bool hasStructure = compoundStructure != null;
				if (hasStructure)
				{
					IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
					bool hasLayers = layers != null;
					if (hasLayers)
					{
						foreach (CompoundStructureLayer compoundStructureLayer in layers)
						{
							bool isStructure = compoundStructureLayer.Function == MaterialFunctionAssignment.Structure;
							if (isStructure)
							{
								structureWidth = compoundStructureLayer.Width;
								break;
							}
						}
						double width = 0.0;
						double height = 0.0;
						Util.GetWidthAndHeight(element, ref width, ref height);
						FamilySymbol first = null;
						FamilySymbol second = null;
						// Holds the leftover width of every fitting pair tried so far, so its Min
						// is the best leftover up to the current pair.
						HashSet<double> widthDiffs = new HashSet<double>();
						double minSpare = double.MaxValue;
						double bestLength = 0.0;
						double bestPairWidth = 0.0;
						// For "L", the first pass finds bestLength, the Length of the type with
						// the smallest non-negative spare; it stays 0 if none fits.
						if (SortOptimization == "L")
						{
							foreach (FamilySymbol elementType in list)
							{
								Parameter lengthParameter = elementType.get_Parameter("Length");
								double beamLength = lengthParameter.AsDouble();
								Parameter minSupportParameter = elementType.get_Parameter("MinSupport");
								double minSupport = minSupportParameter.AsDouble();
								double spare = beamLength - width - 2.0 * minSupport;
								bool isBetter = spare >= 0.0 && spare < minSpare;
								if (isBetter)
								{
									minSpare = spare;
									bestLength = beamLength;
								}
							}
						}
						else
						{
							bool isWidthSort = SortOptimization == "W";
							if (isWidthSort)
							{
								// Pairs are ordered and include a type paired with itself, so one
								// type can fill both slots. A pair wider than the layer is skipped.
								for (int i = 0; i < list.Count<FamilySymbol>(); i++)
								{
									Parameter firstWidthParameter = list.ElementAt(i).get_Parameter("b");
									double firstWidth = firstWidthParameter.AsDouble();
									for (int j = 0; j < list.Count<FamilySymbol>(); j++)
									{
										Parameter secondWidthParameter = list.ElementAt(j).get_Parameter("b");
										double secondWidth = secondWidthParameter.AsDouble();
										double widthDiff = structureWidth - firstWidth - secondWidth;
										if (widthDiff < 0)
										{
											continue;
										}
										widthDiffs.Add(Math.Abs(widthDiff));
										// The current leftover was just added, so this is true
										// when it ties or beats all earlier ones. With a layer of
										// 10 and widths 4 and 5, (4,4) leaves 2, (4,5) and (5,4)
										// leave 1, and (5,5) is skipped, giving bestPairWidth 9.
										bool isClosest = widthDiffs.Min<double>() >= Math.Abs(widthDiff);
										if (isClosest)
										{
											bestPairWidth = firstWidth + secondWidth;
										}
									}
								}
							}
						}
						// For "L", both types must have exactly bestLength, fit the layer
						// together, and share MinSupport and depth "d". The last pair meeting
						// these wins.
						if (SortOptimization == "L")
						{
							for (int i = 0; i < list.Count<FamilySymbol>(); i++)
							{
								Parameter firstWidthParameter = list.ElementAt(i).get_Parameter("b");
								double firstWidth = firstWidthParameter.AsDouble();
								Parameter firstDepthParameter = list.ElementAt(i).get_Parameter("d");
								double firstDepth = firstDepthParameter.AsDouble();
								Parameter firstLengthParameter = list.ElementAt(i).get_Parameter("Length");
								double firstLength = firstLengthParameter.AsDouble();
								Parameter firstMinSupportParameter = list.ElementAt(i).get_Parameter("MinSupport");
								double firstMinSupport = firstMinSupportParameter.AsDouble();
								bool firstHasBestLength = firstLength == bestLength;
								if (firstHasBestLength)
								{
									for (int j = 0; j < list.Count<FamilySymbol>(); j++)
									{
										Parameter secondWidthParameter = list.ElementAt(j).get_Parameter("b");
										double secondWidth = secondWidthParameter.AsDouble();
										Parameter secondDepthParameter = list.ElementAt(j).get_Parameter("d");
										double secondDepth = secondDepthParameter.AsDouble();
										Parameter secondLengthParameter = list.ElementAt(j).get_Parameter("Length");
										double secondLength = secondLengthParameter.AsDouble();
										Parameter secondMinSupportParameter = list.ElementAt(j).get_Parameter("MinSupport");
										double secondMinSupport = secondMinSupportParameter.AsDouble();
										bool secondHasBestLength = secondLength == bestLength;
										if (secondHasBestLength)
										{
											double widthDiff = structureWidth - firstWidth - secondWidth;
											bool fits = widthDiff >= 0.0;
											if (fits)
											{
												widthDiffs.Add(Math.Abs(widthDiff));
												// The running minimum also counts fitting pairs that
												// fail the support or depth match, so a matching
												// pair is taken only if no earlier fitting pair left
												// less width.
												bool isMatchingPair = secondMinSupport == firstMinSupport && firstDepth == secondDepth && widthDiffs.Min<double>() >= widthDiff;
												if (isMatchingPair)
												{
													first = list.ElementAt(i);
													second = list.ElementAt(j);
													result[0] = first;
													result[1] = second;
												}
											}
										}
									}
								}
							}
						}
						else
						{
							bool isWidthSort = SortOptimization == "W";
							if (isWidthSort)
							{
								for (int i = 0; i < list.Count<FamilySymbol>(); i++)
								{
									Parameter firstWidthParameter = list.ElementAt(i).get_Parameter("b");
									double firstWidth = firstWidthParameter.AsDouble();
									Parameter firstDepthParameter = list.ElementAt(i).get_Parameter("d");
									double firstDepth = firstDepthParameter.AsDouble();
									Parameter firstLengthParameter = list.ElementAt(i).get_Parameter("Length");
									double firstLength = firstLengthParameter.AsDouble();
									Parameter firstMinSupportParameter = list.ElementAt(i).get_Parameter("MinSupport");
									double firstMinSupport = firstMinSupportParameter.AsDouble();
									for (int j = 0; j < list.Count<FamilySymbol>(); j++)
									{
										Parameter secondWidthParameter = list.ElementAt(j).get_Parameter("b");
										double secondWidth = secondWidthParameter.AsDouble();
										Parameter secondDepthParameter = list.ElementAt(j).get_Parameter("d");
										double secondDepth = secondDepthParameter.AsDouble();
										Parameter secondLengthParameter = list.ElementAt(j).get_Parameter("Length");
										double secondLength = secondLengthParameter.AsDouble();
										Parameter secondMinSupportParameter = list.ElementAt(j).get_Parameter("MinSupport");
										double secondMinSupport = secondMinSupportParameter.AsDouble();
										// For "W", the pair's widths must add up exactly to
										// bestPairWidth under double equality. Among such pairs
										// with equal length, support and depth, the one with the
										// smallest non-negative spare wins, using the first type's
										// values.
										bool isMatchingPair = firstWidth + secondWidth == bestPairWidth && firstLength == secondLength && firstMinSupport == secondMinSupport && firstDepth == secondDepth;
										if (isMatchingPair)
										{
											double spare = firstLength - width - 2.0 * firstMinSupport;
											bool isBetter = spare >= 0.0 && spare < minSpare;
											if (isBetter)
											{
												minSpare = spare;
												first = list.ElementAt(i);
												second = list.ElementAt(j);
												result[0] = first;
												result[1] = second;
											}
										}
									}
								}
							}
						}
						// With no pair, slot 0 gets the single best type (which may itself be
						// null) and slot 1 stays null.
						bool noPairFound = first == null && second == null;
						if (noPairFound)
						{
							first = FindOptimalBeam._FindOptimalBeam(commandData, element, list, SortOptimization);
							result[0] = first;
						}
					}
				}
			}
			return result;
		}
	}
}

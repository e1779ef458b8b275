/*
 * Builds catalog entries for a set of add-in tools, groups them by category in a caller-supplied
 * dictionary, and shows them in a WinForms panel filtered by a category picker.
 * FillEvbeVikProducts and FillBIMEvbeVikProducts each register their own category keys and create
 * one EvbeVikItem control per tool from localized strings and an image resource. Each also seeds
 * an empty combobox with an all-categories entry followed by its own categories.
 * FillFlowLayoutPanelByCategory then reads that shared dictionary on each call and rebuilds the
 * panel's controls from it, so a fill method must run before any panel refresh.
 */
using Tallenex.Revit.SmartBrowser.EvbeVikManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.ParameterUtils;
using Tallenex.Revit.SmartBrowser.Properties;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.Tool4RevitManager {
    /// <summary>
    /// Holds static methods only; all state lives in the dictionary, panel and combobox the caller
    /// passes in.
    /// </summary>
    public class EvbeVikItemManager {
        /// <summary>
        /// The method that will fill the input FlowLayoutPanel with all the EvbeVik Product by category
        /// </summary>
        /// <param name="flowlayoutPanel">Panel to fill</param>
        /// <param name="combobox">ComboBox that displays the product categories</param>
        /// <param name="AllTools">Dictionaly with all products</param>
          public static void FillEvbeVikProducts(ref FlowLayoutPanel flowlayoutPanel, ref ComboBox combobox, ref Dictionary<string, List<EvbeVikItem>> AllTools)
          {   
             
              // Dictionary.Add throws ArgumentException if the key already exists, so this method
              // can run only once per dictionary. This includes a dictionary already filled by
              // FillBIMEvbeVikProducts if any category key is shared.
              AllTools.Add(GlobalParameters.SmartModelling,new List<EvbeVikItem>());
              // Both category lists start empty and receive items below; an item reaches the panel
              // only through one of these lists.
              AllTools.Add(GlobalParameters.FastDocumentation, new List<EvbeVikItem>());
           
              //SmartModelling
              EvbeVikItem CutOpening = new EvbeVikItem( Localization.GetString("labelProductCutOpening"),Localization.GetString("labelProductDescriptionCutOpening"),
                                                               "http://www.addin-catalog.example/Smart-Modeling/Cut-Opening.html", Localization.GetString("buttonReadMore"),Resources.Cut_opening, null);
              // Indexing by key works only because the matching key was added at the top. The same
              // pattern repeats for the seven further SmartModelling items.
              AllTools[GlobalParameters.SmartModelling].Add(CutOpening);

              EvbeVikItem InsertElements = new EvbeVikItem(Localization.GetString("labelProductInsertElements"),Localization.GetString("labelProductDescriptionInsertElements"),
                                                               "http://www.addin-catalog.example/Smart-Modeling/Insert-Elements.html", Localization.GetString("buttonReadMore"),Resources.Insert_Elements, null);
              AllTools[GlobalParameters.SmartModelling].Add(InsertElements);
                                                               
              EvbeVikItem ProductRASManager = new EvbeVikItem(Localization.GetString("labelProductRASManager"),Localization.GetString("labelProductDescriptionRASManager"),
                  "http://www.addin-catalog.example/Smart-Modeling/RAS-Manager.html", Localization.GetString("buttonReadMore"), Resources.Ras_manager, null);
              AllTools[GlobalParameters.SmartModelling].Add(ProductRASManager);

              EvbeVikItem ProductSmartBrowser = new EvbeVikItem(Localization.GetString("labelProductSmartBrowser"), Localization.GetString("labelProductDescriptionSmartBrowser"),
                  "http://www.addin-catalog.example/Smart-Modeling/Smart-Browser.html", Localization.GetString("buttonReadMore"), Resources.Smart_Browser, null);
              AllTools[GlobalParameters.SmartModelling].Add(ProductSmartBrowser);

              EvbeVikItem ProductSmartFloors = new EvbeVikItem(Localization.GetString("labelProductSmartFloors"), Localization.GetString("labelProductDescriptionSmartFloors"),
                  "http://www.addin-catalog.example/Smart-Modeling/Smart-Floors.html", Localization.GetString("buttonReadMore"), Resources.Smart_floors, null);
              AllTools[GlobalParameters.SmartModelling].Add(ProductSmartFloors);

              EvbeVikItem ProductSmartWalls = new EvbeVikItem(Localization.GetString("labelProductSmartWalls"), Localization.GetString("labelProductDescriptionSmartWalls"),
                  "http://www.addin-catalog.example/Smart-Modeling/Smart-Walls.html", Localization.GetString("buttonReadMore"), Resources.Smart_walls, null);
              AllTools[GlobalParameters.SmartModelling].Add(ProductSmartWalls);

              EvbeVikItem ProductSortCope = new EvbeVikItem(Localization.GetString("labelProductSortCope"), Localization.GetString("labelProductDescriptionSortCope"),
                  "http://www.addin-catalog.example/Smart-Modeling/Sort-Cope.html", Localization.GetString("buttonReadMore"), Resources.Sort_Cope, null);
              AllTools[GlobalParameters.SmartModelling].Add(ProductSortCope);

              EvbeVikItem ProductUValue = new EvbeVikItem(Localization.GetString("labelProductUValue"), Localization.GetString("labelProductDescriptionUValue"),
                  "http://www.addin-catalog.example/Smart-Modeling/U-Value.html", Localization.GetString("buttonReadMore"), Resources.U_value, null);
              // After this line the SmartModelling list holds eight items, in the order they were
              // added.
              AllTools[GlobalParameters.SmartModelling].Add(ProductUValue);
              
              //FastDocumentation
              EvbeVikItem DynamicLegend = new EvbeVikItem(Localization.GetString("labelProductDynamicLegend"),Localization.GetString("labelProductDescriptionDynamicLegend"),
                                                        "http://www.addin-catalog.example/Fast-Documentation/Dynamic-Legend.html", Localization.GetString("buttonReadMore"),Resources.Dynamic_Legend, null);
              // FastDocumentation gets five items the same way, ending with the SortMark entry.
              AllTools[GlobalParameters.FastDocumentation].Add(DynamicLegend);
              
              EvbeVikItem QuickDimension = new EvbeVikItem(Localization.GetString("labelProductQuickDimension"),Localization.GetString("labelProductDescriptionQuickDimension"),
                                                       "http://www.addin-catalog.example/Fast-Documentation/Quick-Dimensions.html",Localization.GetString("buttonReadMore"), Resources.Quick_dimentions, null);
              AllTools[GlobalParameters.FastDocumentation].Add(QuickDimension);
              
              EvbeVikItem QuickTable = new EvbeVikItem(Localization.GetString("labelProductQuickTable"),Localization.GetString("labelProductDescriptionQuickTable"),
                                                       "http://www.addin-catalog.example/Fast-Documentation/Quick-Table.html",Localization.GetString("buttonReadMore"), Resources.Quick_table, null);
              AllTools[GlobalParameters.FastDocumentation].Add(QuickTable);

              EvbeVikItem SmartSheets = new EvbeVikItem(Localization.GetString("labelProductSmartSheets"),Localization.GetString("labelProductDescriptionSmartSheets"),
                                                               "http://www.addin-catalog.example/Fast-Documentation/Smart-Sheets.html",Localization.GetString("buttonReadMore"), Resources.Smart_sheets, null);
              AllTools[GlobalParameters.FastDocumentation].Add(SmartSheets);

              EvbeVikItem SortMark = new EvbeVikItem(Localization.GetString("labelProductSortMark"),Localization.GetString("labelProductDescriptionSortMark"),
                                                         "http://www.addin-catalog.example/Fast-Documentation/Sort-Mark.html",Localization.GetString("buttonReadMore"), Resources.Sort_mark, null);
              AllTools[GlobalParameters.FastDocumentation].Add(SortMark);

              
             // The picker is seeded only when empty, so a later call made with a fresh dictionary
             // does not add the categories a second time; a picker that already has entries keeps
             // them unchanged.
             if(combobox.Items.Count == 0)
              {
                // AllCategories goes first so that index 0, selected below, shows every product.
                // The other two entries equal the dictionary keys added above, so picking one
                // finds its list.
                combobox.Items.Add(GlobalParameters.AllCategories);
                combobox.Items.Add(GlobalParameters.SmartModelling);
                combobox.Items.Add(GlobalParameters.FastDocumentation);
                // The picker was empty, so the index moves from none to 0, which raises the
                // combobox's SelectedIndexChanged event and runs any handler attached before this
                // call.
                combobox.SelectedIndex = 0;
              }
        }

        /// <summary>
        /// Works the same way as FillEvbeVikProducts but with its own category set. The same
        /// once-per-dictionary rule applies because of Dictionary.Add.
        /// </summary>
        public static void FillBIMEvbeVikProducts(ref FlowLayoutPanel flowlayoutPanel, ref ComboBox combobox, ref Dictionary<string, List<EvbeVikItem>> AllTools) {
            // All six keys are added before any item, because each later AllTools[key].Add would
            // throw KeyNotFoundException for a key not yet present.
            AllTools.Add(GlobalParameters.BimTreeManager, new List<EvbeVikItem>());
            AllTools.Add(GlobalParameters.MEPEngineeringPro, new List<EvbeVikItem>());
            AllTools.Add(GlobalParameters.SmartBrowserPro, new List<EvbeVikItem>());
            AllTools.Add(GlobalParameters.CutOpeningPro, new List<EvbeVikItem>());
            AllTools.Add(GlobalParameters.SustainableDesign, new List<EvbeVikItem>());
            AllTools.Add(GlobalParameters.WoodFraming, new List<EvbeVikItem>());
          
            EvbeVikItem BimTreeManager = new EvbeVikItem(Localization.GetString("labelProductBimTreeManager"), Localization.GetString("labelProductDescriptionBimTreeManager"),
                                                                 "http://www.vendor-site.example/what-is-bim-tree-manager/information/what-is-bim-tree-manager.html", Localization.GetString("buttonReadMore"), Resources.Bim_tree_manager, null);
            AllTools[GlobalParameters.BimTreeManager].Add(BimTreeManager);

            // MEPEngineeringPro collects three items, shown in this order.
            EvbeVikItem RHeating = new EvbeVikItem(Localization.GetString("labelProductRHeating"), Localization.GetString("labelProductDescriptionRHeating"),
                                                                "http://www.vendor-site.example/r-heating/information/r-heating-software.html", Localization.GetString("buttonReadMore"), Resources.R_heating, null);
            AllTools[GlobalParameters.MEPEngineeringPro].Add(RHeating);

            EvbeVikItem SmartDiffuser = new EvbeVikItem(Localization.GetString("labelProductSmartDiffuser"), Localization.GetString("labelProductDescriptionSmartDiffuser"),
                                                                "http://www.vendor-site.example/smart-diffusers/information/smart-diffusers-software.html", Localization.GetString("buttonReadMore"), Resources.Smart_diffusers, null);
            AllTools[GlobalParameters.MEPEngineeringPro].Add(SmartDiffuser);

            EvbeVikItem SmartSprinkler = new EvbeVikItem(Localization.GetString("labelProductSmartSprinklers"), Localization.GetString("labelProductDescriptionSmartSprinklers"),
                                                                "http://www.vendor-site.example/smart-sprinklers/information/smart-sprinklers-software.html", Localization.GetString("buttonReadMore"), Resources.Smart_sprinkler, null);
            AllTools[GlobalParameters.MEPEngineeringPro].Add(SmartSprinkler);

            EvbeVikItem SmartBrowserPro = new EvbeVikItem(Localization.GetString("labelProductSmartBrowserPro"), Localization.GetString("labelProductDescriptionSmartBrowserPro"),
                                                                "http://www.vendor-site.example/what-is-smart-browser-pro.html", Localization.GetString("buttonReadMore"), Resources.Smart_Browser_pro, null);
            // SmartBrowserPro and CutOpeningPro each hold one item, as does BimTreeManager above,
            // so selecting any of them shows a single control.
            AllTools[GlobalParameters.SmartBrowserPro].Add(SmartBrowserPro);


            EvbeVikItem CutOpeningPro = new EvbeVikItem(Localization.GetString("labelProductCutOpeningPro"), Localization.GetString("labelProductDescriptionCutOpeningPro"),
                                                                "http://www.vendor-site.example/what-is-cut-opening-pro/information/what-is-cut-opening-pro.html", Localization.GetString("buttonReadMore"), Resources.Cut_opening_pro, null);
            AllTools[GlobalParameters.CutOpeningPro].Add(CutOpeningPro);



            // SustainableDesign gets three items, in the order added here.
            EvbeVikItem BuildingCostEstimationPro = new EvbeVikItem(Localization.GetString("labelProductBuildingCostEstimation"), Localization.GetString("labelProductDescriptionBuildingCostEstimation"),
                                                               "http://www.vendor-site.example/Sustainable-Design-Pro/Building-Cost-Estimation.html", Localization.GetString("buttonReadMore"), Resources.Building_Cost_Estimation, null);
            AllTools[GlobalParameters.SustainableDesign].Add(BuildingCostEstimationPro);

            EvbeVikItem BuildingEnergyPro = new EvbeVikItem(Localization.GetString("labelProductBuildingEnergy"), Localization.GetString("labelProductDescriptionBuildingEnergy"),
                                                               "http://www.vendor-site.example/Sustainable-Design-Pro/building-energy.html", Localization.GetString("buttonReadMore"), Resources.Building_Energy, null);
            AllTools[GlobalParameters.SustainableDesign].Add(BuildingEnergyPro);

            EvbeVikItem BuildingEnergyPerformancePro = new EvbeVikItem(Localization.GetString("labelProductBuildingEnergyPerformance"), Localization.GetString("labelProductDescriptionBuildingEnergyPerformance"),
                                                               "http://www.vendor-site.example/Sustainable-Design-Pro/Building-Energy-Performance.html", Localization.GetString("buttonReadMore"), Resources.Building_Energy_Perf, null);
            AllTools[GlobalParameters.SustainableDesign].Add(BuildingEnergyPerformancePro);


            // WoodFraming collects five items, and two of them reuse the strings, link and image
            // of SmartModelling items from FillEvbeVikProducts.
            EvbeVikItem RafterPro = new EvbeVikItem(Localization.GetString("labelProductRafter"), Localization.GetString("labelProductDescriptionRafter"),
                                                                 "http://www.vendor-site.example/rafter/information/rafter-software.html", Localization.GetString("buttonReadMore"), Resources.Rafter_, null);
            AllTools[GlobalParameters.WoodFraming].Add(RafterPro);

            // This is a new EvbeVikItem object, not the one FillEvbeVikProducts creates, so each
            // category list owns its own control. The Contains check in
            // FillFlowLayoutPanelByCategory compares objects, so it treats the two as different
            // items.
            EvbeVikItem ProductSortCope = new EvbeVikItem(Localization.GetString("labelProductSortCope"), Localization.GetString("labelProductDescriptionSortCope"),
                  "http://www.addin-catalog.example/Smart-Modeling/Sort-Cope.html", Localization.GetString("buttonReadMore"), Resources.Sort_Cope, null);
            AllTools[GlobalParameters.WoodFraming].Add(ProductSortCope);

            EvbeVikItem TrussPro = new EvbeVikItem(Localization.GetString("labelProductTruss"), Localization.GetString("labelProductDescriptionTruss"),
                                                                "http://www.vendor-site.example/wood-framing-pro/truss-software.html", Localization.GetString("buttonReadMore"), Resources.Truss_, null);
            AllTools[GlobalParameters.WoodFraming].Add(TrussPro);

            // Likewise a separate object with the same content as the SmartWalls item of
            // FillEvbeVikProducts.
            EvbeVikItem ProductSmartWalls = new EvbeVikItem(Localization.GetString("labelProductSmartWalls"), Localization.GetString("labelProductDescriptionSmartWalls"),
                  "http://www.addin-catalog.example/Smart-Modeling/Smart-Walls.html", Localization.GetString("buttonReadMore"), Resources.Smart_walls, null);
            AllTools[GlobalParameters.WoodFraming].Add(ProductSmartWalls);

            EvbeVikItem WallPro = new EvbeVikItem(Localization.GetString("labelProductWall"), Localization.GetString("labelProductDescriptionWall"),
                                                                 "http://www.vendor-site.example/wall/information/wall-software.html", Localization.GetString("buttonReadMore"), Resources.Wall, null);
            // WallPro closes the list, which makes WoodFraming the largest category this method
            // fills, at five of its fourteen items.
            AllTools[GlobalParameters.WoodFraming].Add(WallPro);

            // If the picker was already filled by FillEvbeVikProducts, these categories never
            // reach it. They stay in the dictionary and still appear under AllCategories.
            if (combobox.Items.Count == 0) {
                // Entry order here is the order the categories appear in the picker: the
                // all-categories entry, then the six keys in the order they were added to
                // AllTools.
                combobox.Items.Add(GlobalParameters.AllCategories);
                combobox.Items.Add(GlobalParameters.BimTreeManager);
                combobox.Items.Add(GlobalParameters.MEPEngineeringPro);
                combobox.Items.Add(GlobalParameters.SmartBrowserPro);
                combobox.Items.Add(GlobalParameters.CutOpeningPro);
                combobox.Items.Add(GlobalParameters.SustainableDesign);
                combobox.Items.Add(GlobalParameters.WoodFraming);
                // As in FillEvbeVikProducts, moving the selection from none to index 0 raises
                // SelectedIndexChanged, so an attached handler can show the all-categories view at
                // once.
                combobox.SelectedIndex = 0;
            }
        }
		
		
        /// <summary>
        /// Method that fills the input flowlayoutpanel with all the EvbeVik Products of the given category
        /// </summary>
        /// <param name="flowLayoutPanel"> FlowLayoutPanel with the products</param>
        /// <param name="categorySelected"> The selected category(eg: Smart Modeling, Fast Documentation</param>
        /// <param name="AllTools"> Dictionary which contains all EvbeVik Products by category</param>
        public static void FillFlowLayoutPanelByCategory(ref FlowLayoutPanel flowLayoutPanel, string categorySelected, Dictionary<string, List<EvbeVikItem>> AllTools)
        {
            // Clear only detaches the controls, and the item objects stay in AllTools. That lets
            // every call rebuild the panel from the dictionary without creating the items again.
            flowLayoutPanel.Controls.Clear();
            // Each refresh resets the flow to left-to-right, so the panel places items in the
            // order they are added below.
            flowLayoutPanel.FlowDirection = FlowDirection.LeftToRight;

            // A known category other than the all-categories entry shows only its own list.
            // Anything else, including the all-categories entry or a string with no key, goes to
            // the else branch and shows every list. For example, picking WoodFraming adds its five
            // items, while picking AllCategories adds every item in the dictionary.
            if (AllTools.ContainsKey(categorySelected) && !categorySelected.Equals(GlobalParameters.AllCategories))
            {
             // Items are added in list order, which the left-to-right flow turns into display
             // order.
             foreach (EvbeVikItem tool4Revit in AllTools[categorySelected])
              {
                  // Null entries are skipped. Contains compares by object, so an item object
                  // listed twice is added once.
                  if (tool4Revit != null && !flowLayoutPanel.Controls.Contains(tool4Revit))
                   {
                      flowLayoutPanel.Controls.Add(tool4Revit);
                   }
              }

            }
            else  
            {
                // Categories come in the dictionary's enumeration order, and the items within each
                // category come in list order.
                foreach (var item in AllTools)
                {
                    // Null or empty lists are skipped without error.
                    if (item.Value != null && item.Value.Count >0)
                    {
                        // This foreach has no braces, so its body is only the if statement below;
                        // any statement added under it needs braces to stay inside the loop.
                        foreach (EvbeVikItem tool4Revit in item.Value)
                        if (tool4Revit != null && !flowLayoutPanel.Controls.Contains(tool4Revit))
                        {
                            flowLayoutPanel.Controls.Add(tool4Revit);
                        }
                    }
              
                }
            }

            if (flowLayoutPanel.Controls.Count <= 4)
            {
                flowLayoutPanel.FlowDirection = FlowDirection.LeftToRight;    
            }

        }
    }
}

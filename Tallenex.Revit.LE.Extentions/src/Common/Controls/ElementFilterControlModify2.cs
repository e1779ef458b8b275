/*
 * Lets a user pick and order the fields of an element filter through two checkbox lists, fields on
 * top and groups with the buttons below. Init first forces the Common group and a Level field into
 * the ElementFilterSelected it is given. It then fills both lists from that object's saved
 * indexes, from the filter's serialized state, or from the selected groups. Checking a group
 * writes the checked fields and groups back into that same object and inserts or removes that
 * group's fields next to fixed anchor rows. OK hands both lists to the filter for serialization,
 * puts back the field and group lists captured in Init, and closes the hosting form with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
	/// <summary>
	/// Each field row keeps the field Name in its Tag and the shown caption in its Text. Every
	/// lookup here (ContainsField, SelectSelected, SelectField, ListViewItemsConains) matches on
	/// the Tag, never on the caption.
	/// </summary>
	public class ElementFilterControlModify2 : UserControl
	{
		/// <summary>
		/// Control texts are passed through Mui.Localization unless DesignMode reports true.
		/// </summary>
		public ElementFilterControlModify2()
		{
			InitializeComponent();
			if (!DesignMode)
			{
				Mui.Localization.SetControlsText(this);
			}
		}

		/// <summary>
		/// Returns the object passed to Init, or null before Init. RefreshFieldData assigns new
		/// Fields and Groups lists to it while groups are checked.
		/// </summary>
		public ElementFilterSelected GetElementFilterSelected
		{
			get { return _filterSelected; }
		}

		/// <summary>
		/// Removes every row whose Tag equals the Name of a filter field that lists group in its
		/// GroupCollection. A field shared with another checked group is removed too. The groupName
		/// argument is not read.
		/// </summary>
		public void RemoveFormListView(ElementFilter filter, string group, string groupName)
		{
			foreach (var item in filter.Fields)
			{
				if (item.GroupCollection.Any(x => x == group))
				{
					foreach (ListViewItem it in listViewFields.Items)
					{
						if (it.Tag.ToString() == item.Name)
							listViewFields.Items.Remove(it);
					}
				}
			}
		}

		/// <summary>
		/// Acts only when group equals the localized caption for groupName. It matches fields whose
		/// GroupCollection holds that caption and removes rows by displayed Text instead of Tag, so
		/// it finds a row only where the caption equals the field Name.
		/// </summary>
		public void RemoveFormListViewByViewIfChecked(ElementFilter filter, string group, string groupName)
		{
			if (@group==Mui.Localization.GetString(groupName))
				foreach (var item in filter.Fields)
				{
					if (item.GroupCollection.Any(x => x == Mui.Localization.GetString(groupName)))
					{
					
						foreach (ListViewItem it in listViewFields.Items)
						{
							if (it.Text == item.Name)
								listViewFields.Items.Remove(it);
						}
					}
				}
		}

		/// <summary>
		/// Places the fields of a just-checked group at a position that depends on the other
		/// selected groups, then re-checks saved selections. With no groups selected, every filter
		/// field is appended. Known groups are inserted just after an anchor row, for example
		/// Mechanical after Level when Common is selected. Without an anchor they start at the top
		/// (index -1). Any other group name is appended at the end.
		/// </summary>
		void InsertIntoListView(string group, ElementFilter filter, ElementFilterSelected filterSelected)
		{
			if(filterSelected.Groups.Count==0)
			{
			foreach (var item in filter.Fields)
			{
				AddNewField(item,false);
			}

			SelectSelected(filterSelected);
			return;
			}

			// Common fields follow the anchor row of the first other group found, tried in the
			// order Architectural, Mechanical, Host. Document and Level, which
			// InsertInListViewAfterIndex always skips, are then inserted on their own at rows 0
			// and 1.
			if (group == "Common")
			{
				// Document and Level are found by exact Name. A field missing from the filter
				// leaves its list empty, and its insert is skipped.
				var eF1 = filter.Fields.Where(x=>x.Name=="Document" ).ToList();
				var eF2 = filter.Fields.Where(x=>x.Name=="Level").ToList();
				if (	filterSelected.Groups.Any(x=>x== "Architectural"))
				{	
					// Common fields go right after the row tagged Room Number. If no row has that
					// tag, only Document and Level are added in this branch.
					foreach (ListViewItem item in listViewFields.Items)
						if (item.Tag.ToString() == "Room Number")
						{
							InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
							break;
						}

						// Document takes row 0 and Level row 1 so they lead the list. The caption
						// falls back from Caption to the mlCode translation to Name, as in
						// AddNewField, and the row stays unchecked until SelectSelected runs.
						if (eF1!=null)
						if(eF1.Count()>0)
						{
							var item = eF1[0];
							ListViewItem _item = new ListViewItem();
							string	captionField = item.Name;
							if (!string.IsNullOrEmpty(item.Caption))
							{
								captionField = item.Caption;
							}
							else
								if (!string.IsNullOrEmpty(item.mlCode))
									captionField = Mui.Localization.GetString(item.mlCode, item.Name);

							_item.Text = captionField;
					
							_item.Tag = item.Name;
						
							_item.Checked = false;
						
							listViewFields.Items.Insert(0, _item);
					
						}

						if (eF2!=null)
						if(eF2.Count()>0)
						{
							var item = eF2[0];
							ListViewItem _item = new ListViewItem();
							string	captionField = item.Name;
							if (!string.IsNullOrEmpty(item.Caption))
							{
								captionField = item.Caption;
							}
							else
								if (!string.IsNullOrEmpty(item.mlCode))
									captionField = Mui.Localization.GetString(item.mlCode, item.Name);

							_item.Text = captionField;
					
							_item.Tag = item.Name;
						
							_item.Checked = false;
						
							listViewFields.Items.Insert(1, _item);
					
						}




				}

				else
					if (	filterSelected.Groups.Any(x=>x== "Mechanical"))
					{	
						foreach (ListViewItem item in listViewFields.Items)
							if (item.Tag.ToString() == "Space Number")
							{
								InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
								break;
							}

							if (eF1!=null)
							if(eF1.Count()>0)
							{
								var item = eF1[0];
								ListViewItem _item = new ListViewItem();
								string	captionField = item.Name;
								if (!string.IsNullOrEmpty(item.Caption))
								{
									captionField = item.Caption;
								}
								else
									if (!string.IsNullOrEmpty(item.mlCode))
										captionField = Mui.Localization.GetString(item.mlCode, item.Name);

								_item.Text = captionField;
					
								_item.Tag = item.Name;
						
								_item.Checked = false;
						
								listViewFields.Items.Insert(0, _item);
					
							}

							if (eF2!=null)
							if(eF2.Count()>0)
							{
								var item = eF2[0];
								ListViewItem _item = new ListViewItem();
								string	captionField = item.Name;
								if (!string.IsNullOrEmpty(item.Caption))
								{
									captionField = item.Caption;
								}
								else
									if (!string.IsNullOrEmpty(item.mlCode))
										captionField = Mui.Localization.GetString(item.mlCode, item.Name);

								_item.Text = captionField;
					
								_item.Tag = item.Name;
						
								_item.Checked = false;
						
								listViewFields.Items.Insert(1, _item);
					
							}
					}
					else
						if (	filterSelected.Groups.Any(x=>x== "Host"))
						{	
							foreach (ListViewItem item in listViewFields.Items)
								if (item.Tag.ToString() == "Host ID")
								{
									InsertInListViewAfterIndex(listViewFields, item.Index, "Common", filter);
									break;
								}

								if (eF1!=null)
								if(eF1.Count()>0)
								{
									var item = eF1[0];
									ListViewItem _item = new ListViewItem();
									string	captionField = item.Name;
									if (!string.IsNullOrEmpty(item.Caption))
									{
										captionField = item.Caption;
									}
									else
										if (!string.IsNullOrEmpty(item.mlCode))
											captionField = Mui.Localization.GetString(item.mlCode, item.Name);

									_item.Text = captionField;
					
									_item.Tag = item.Name;
						
									_item.Checked = false;
						
									listViewFields.Items.Insert(0, _item);
					
								}

								if (eF2!=null)
								if(eF2.Count()>0)
								{
									var item = eF2[0];
									ListViewItem _item = new ListViewItem();
									string	captionField = item.Name;
									if (!string.IsNullOrEmpty(item.Caption))
									{
										captionField = item.Caption;
									}
									else
										if (!string.IsNullOrEmpty(item.mlCode))
											captionField = Mui.Localization.GetString(item.mlCode, item.Name);

									_item.Text = captionField;
					
									_item.Tag = item.Name;
						
									_item.Checked = false;
						
									listViewFields.Items.Insert(1, _item);
					
								}
						}




						else
						{
							foreach (var item in filter.Fields)
								if (item.GroupCollection.Any(x=>x=="Common"))
								{
									InsertInListViewAfterIndex(listViewFields, -1, "Common", filter);
									break;
								}

								if (eF1!=null)
								if(eF1.Count()>0)
								{
									var item = eF1[0];
									ListViewItem _item = new ListViewItem();
									string	captionField = item.Name;
									if (!string.IsNullOrEmpty(item.Caption))
									{
										captionField = item.Caption;
									}
									else
										if (!string.IsNullOrEmpty(item.mlCode))
											captionField = Mui.Localization.GetString(item.mlCode, item.Name);

									_item.Text = captionField;
					
									_item.Tag = item.Name;
						
									_item.Checked = false;
						
									listViewFields.Items.Insert(0, _item);
					
								}

								if (eF2!=null)
								if(eF2.Count()>0)
								{
									var item = eF2[0];
									ListViewItem _item = new ListViewItem();
									string	captionField = item.Name;
									if (!string.IsNullOrEmpty(item.Caption))
									{
										captionField = item.Caption;
									}
									else
										if (!string.IsNullOrEmpty(item.mlCode))
											captionField = Mui.Localization.GetString(item.mlCode, item.Name);

									_item.Text = captionField;
					
									_item.Tag = item.Name;
						
									_item.Checked = false;
						
									listViewFields.Items.Insert(1, _item);
					
								}
						}
			}	


			else
				if (group == "Mechanical")
				{
					if (	filterSelected.Groups.Any(x=>x== "Common"))
					{	
						foreach (ListViewItem item in listViewFields.Items)
							if (item.Tag.ToString() == "Level")
							{
								InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
								break;
							}
					}
					else
						if (	filterSelected.Groups.Any(x=>x== "Architectural"))
						{	
							{	
								foreach (ListViewItem item in listViewFields.Items)
									if (item.Tag.ToString() == "Department")
									{
										InsertInListViewAfterIndex(listViewFields, item.Index, "Mechanical", filter);
										break;
									}
							}
						}
						else
						{
							foreach (var item in filter.Fields)
								if (item.GroupCollection.Any(x=>x=="Mechanical"))
								{
									InsertInListViewAfterIndex(listViewFields, -1, "Mechanical", filter);
									break;
								}

						}
				}


				else
					if (group == "Architectural")
					{
						if (	filterSelected.Groups.Any(x=>x== "Mechanical"))
						{	
							foreach (ListViewItem item in listViewFields.Items)
								if (item.Tag.ToString() == "Space Number")
								{
									InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
									break;
								}
						}
						else
							if (	filterSelected.Groups.Any(x=>x== "Common"))
							{	
								foreach (ListViewItem item in listViewFields.Items)
									try
									{
										if (item.Tag.ToString() == "Level")
										{
											InsertInListViewAfterIndex(listViewFields, item.Index, "Architectural", filter);
											break;
										}
									}
									catch { }
							}
							else
							{
								foreach (var item in filter.Fields)
									if (item.GroupCollection.Any(x=>x=="Architectural"))
									{
										InsertInListViewAfterIndex(listViewFields, -1, "Architectural", filter);
										break;
									}
							}
					}


					else
						if (group == "Host")
						{
							if (	filterSelected.Groups.Any(x=>x== "Common"))
							{	
								foreach (ListViewItem item in listViewFields.Items)
									if (item.Tag.ToString() == "Level")
									{
										InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
										break;
									}
							}
							else
								if (	filterSelected.Groups.Any(x=>x== "Mechanical"))
								{	
									foreach (ListViewItem item in listViewFields.Items)
										if (item.Tag.ToString() == "System Type")
										{
											InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
											break;
										}
								}
								else
									if (	filterSelected.Groups.Any(x=>x== "Architectural"))
									{	
										foreach (ListViewItem item in listViewFields.Items)
											if (item.Tag.ToString() == "Department")
											{
												InsertInListViewAfterIndex(listViewFields, item.Index, "Host", filter);
												break;
											}
									}
									else
									{
										foreach (var item in filter.Fields)
											if (item.GroupCollection.Any(x=>x=="Host"))
											{
												InsertInListViewAfterIndex(listViewFields, -1, "Host", filter);
												break;
											}

									}
						}

						else
						{
							foreach (var item in filter.Fields)
								if (item.GroupCollection.Any(x => x == group)&& item.Name!="res_Quantity")
									AddNewField(item,false);



						}


			// Inserted rows all start unchecked, so rows named in filterSelected.Fields are
			// checked again here.
			SelectSelected(filterSelected);
		}

		/// <summary>
		/// Only turns checks on. Rows not named in filterSelected.Fields keep their current state.
		/// </summary>
		void SelectSelected(ElementFilterSelected filterSelected)
		{
			foreach (ListViewItem it in listViewFields.Items)
				if (filterSelected.Fields.Any(x=>x==it.Tag.ToString()))
					it.Checked = true;

		}


		/// <summary>
		/// Inserts the group's fields one after another from index + 1, in filter.Fields order, so
		/// index -1 means the top. Document, Level and names already listed are skipped, so a
		/// second run adds nothing. For example, with the anchor at row 3 and two new fields, they
		/// land at rows 4 and 5. The listViewFields parameter hides the member of that name, and
		/// every caller passes that member.
		/// </summary>
		void InsertInListViewAfterIndex(ListView listViewFields, int index, string groupName, ElementFilter filter)
		{
			foreach (var item in filter.Fields)
			{
				if (item.GroupCollection.Any(x => x == groupName) && item.Name != "Level" && item.Name != "Document" && !ContainsField(item.Name))
				{
					ListViewItem _item = new ListViewItem();
					string captionField = item.Name;
					if (!string.IsNullOrEmpty(item.Caption))
					{
						captionField = item.Caption;
					}
					else
						if (!string.IsNullOrEmpty(item.mlCode))
							captionField = Mui.Localization.GetString(item.mlCode, item.Name);

					_item.Text = captionField;
				
					_item.Tag = item.Name;
					
					_item.Checked = false;
					
					listViewFields.Items.Insert(++index, _item);
				}
			}
		}

		/// <summary>
		/// Updates the field list after one group row changed its check, reading the group name
		/// from the row's Tag. RefreshFieldData has already stored the checked groups, so an empty
		/// Groups list rebuilds the whole list from all filter fields. Unchecking removes the
		/// group's fields; checking inserts them.
		/// </summary>
		public void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected,
		                            ListViewItem selectedGroupItem)
		{
			string group = selectedGroupItem.Tag.ToString();
			bool selected = selectedGroupItem.Checked;
			if(filterSelected.Groups.Count==0)
			{
				listViewFields.Items.Clear();
				foreach (var item in filter.Fields)
				{
					AddNewField(item,false);
				}
				SelectSelected(filterSelected);
				return;
			}
			if (!selected)
			{

				// Only these eight group names have their fields removed. Any other unchecked
				// group leaves the list unchanged.
				if (@group == "Common")
					RemoveFormListView(filter, group, "globalCaptionCommon");

				if (@group == "Mechanical")
					RemoveFormListView(filter, group, "globalCaptionMechanical");
			
				if (@group == "Architectural")
					RemoveFormListView(filter, group, "globalCaptionArchitectural");
			
				if (@group == "Host")
					RemoveFormListView(filter, group, "globalCaptionHost");
			
				if (@group == "Costs")
					RemoveFormListView(filter, group, "globalCaptionCosts");
			
				if (@group == "Selected Parameters")
					RemoveFormListView(filter, group, "globalCaptionSelectedParemeters");

				if (@group == "Child")
					RemoveFormListView(filter, group, "globalCaptionChild");
			
				if (@group == "Assembly")
					RemoveFormListView(filter, group, "globalCaptionAssembly");

			

			}
			else
			{
				// When the just-checked group is the only one selected, the list is cleared first,
				// so its fields start from an empty list.
				if (filterSelected.Groups.Count == 1)
					listViewFields.Items.Clear();
				
				if (filterSelected.Groups.Count == 0)
					listViewFields.Items.Clear();
				
				InsertIntoListView(group, filter, filterSelected);
			}	
		}

		/// <summary>
		/// Builds the field list by appending each selected group's fields through AddFieldEPP2,
		/// which skips listed names and pre-checks those in _filterSelected.Fields. With Common
		/// selected the order is Document, Level, Mechanical, Architectural, Common, Costs,
		/// Selected Parameters, Assembly. Without Common it is Mechanical, Architectural, Host,
		/// Costs, Selected Parameters, Assembly. Pre-checking reads _filterSelected rather than
		/// this argument; Init and FromXml pass that same object.
		/// </summary>
		public virtual void FillFieldsListView(ElementFilter filter, ElementFilterSelected filterSelected)
		{

			if (filterSelected.Groups.Any(x=>x== "Common"))
			{
				Field documentField = filter.GetField("Document");
				Field levelField = filter.GetField("Level");
				// Adding Document and Level first keeps them at rows 0 and 1. Their later passes
				// through the Common loop add nothing, because the names are already listed.
				AddFieldEPP2(documentField);
				AddFieldEPP2(levelField);


				if (filterSelected.Groups.Any(x=>x== "Mechanical"))
				{
					foreach (Field field in filter.Fields)
					{
						if (field.GroupCollection.Any(x=>x== "Mechanical"))
						{
							AddFieldEPP2(field);
						}
					}
				}

				if (filterSelected.Groups.Any(x=>x== "Architectural"))
				{
					foreach (Field field in filter.Fields)
					{
						if (field.GroupCollection.Any(x=>x== "Architectural"))
						{
							AddFieldEPP2(field);
						}
					}
				}

				if (filterSelected.Groups.Any(x=>x== "Common"))
				{
					foreach (Field field in filter.Fields)
					{
						if (field.GroupCollection.Any(x=>x== "Common"))
						{
							if (field.Name != "Level" || field.Name != "Document")
							{
								AddFieldEPP2(field);

								// Host fields are appended right after the Id field. So with
								// Common selected they appear only if some Common field is named
								// Id.
								if (field.Name == "Id")
								{
									if (filterSelected.Groups.Any(x=>x== "Host"))
									{
										if (filterSelected.Groups.Any(x=>x== "Host"))
										{
											foreach (Field fieldHost in filter.Fields)
											{
												if (fieldHost.GroupCollection.Any(x=>x== "Host"))
												{
													AddFieldEPP2(fieldHost);
												}
											}
										}
									}
								}
							}
						}
					}
				}

				if (filterSelected.Groups.Any(x=>x== "Costs"))
				{
					foreach (Field field in filter.Fields)
					{
						if (field.GroupCollection.Any(x=>x== "Costs"))
						{
							AddFieldEPP2(field);
						}
					}
				}

				if (filterSelected.Groups.Any(x=>x== "Selected Parameters"))
				{
					foreach (Field field in filter.Fields)
					{
						// Quantity and res_Quantity are not offered from Selected Parameters.
						if (field.GroupCollection.Any(x=>x== "Selected Parameters") && field.Name!="Quantity" && field.Name!="res_Quantity")
						{
							AddFieldEPP2(field);
						}
					}
				}



				if (filterSelected.Groups.Any(x=>x== "Assembly"))
				{
					foreach (Field field in filter.Fields)
					{
						if (field.GroupCollection.Any(x=>x== "Assembly"))
						{
							AddFieldEPP2(field);
						}
					}
				}
				// The return keeps the blocks below from running, so with Common selected, Host
				// fields can enter only beside Id.
				return;
			}



			if (filterSelected.Groups.Any(x=>x== "Mechanical"))
			{
				foreach (Field field in filter.Fields)
				{
					if (field.GroupCollection.Any(x=>x== "Mechanical"))
					{
						AddFieldEPP2(field);
					}
				}
			}



			if (filterSelected.Groups.Any(x=>x== "Architectural"))
			{
				foreach (Field field in filter.Fields)
				{
					if (field.GroupCollection.Any(x=>x== "Architectural"))
					{
						AddFieldEPP2(field);
					}
				}
			}


			if (filterSelected.Groups.Any(x=>x== "Host"))
			{
				foreach (Field field in filter.Fields)
				{
					if (field.GroupCollection.Any(x=>x== "Host"))
					{
						AddFieldEPP2(field);
					}
				}
			}



			if (filterSelected.Groups.Any(x=>x== "Costs"))
			{
				foreach (Field field in filter.Fields)
				{
					if (field.GroupCollection.Any(x=>x== "Costs"))
					{
						AddFieldEPP2(field);
					}
				}
			}



			if (filterSelected.Groups.Any(x=>x== "Selected Parameters"))
			{
				foreach (Field field in filter.Fields)
				{
					if (field.GroupCollection.Any(x=>x== "Selected Parameters") && field.Name!="Quantity" && field.Name!="res_Quantity")
					{
						AddFieldEPP2(field);
					}
				}
			}



			if (filterSelected.Groups.Any(x=>x== "Assembly"))
			{
				foreach (Field field in filter.Fields)
				{
					if (field.GroupCollection.Any(x=>x== "Assembly"))
					{
						AddFieldEPP2(field);
					}
				}
			}
		}

		/// <summary>
		/// Uses only the first Field of the list. It is added checked when its Name is in
		/// _filterSelected.Fields, unchecked otherwise, and not at all if already listed. An empty
		/// list makes document[0] throw ArgumentOutOfRangeException.
		/// </summary>
		public void AddFieldEPP(List<Field> document)
		{
			if (document!=null)
			{
				var field = document[0];
				if (_filterSelected.Fields.Any(x=>x== field.Name)&&!ContainsField(field.Name))
				{
					AddNewField(field,true);
				}
				if (!ContainsField(field.Name))
				{
					AddNewField(field,false);
				}
			} 
		}

        /// <summary>
        /// Adds the field once, checked when its Name is in _filterSelected.Fields; the second test
        /// then finds the name present and does nothing. A name already listed keeps its existing
        /// row and check state. It is virtual, so a derived control can change how the 2-argument
        /// FillFieldsListView adds each field.
        /// </summary>
        public virtual void AddFieldEPP2(Field field)
        {
            if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
            {
                AddNewField(field, true);
            }
            if (!ContainsField(field.Name))
            {
                AddNewField(field, false);
            }
        }



		/// <summary>
		/// Ensures Common is among the selected groups and that Fields is neither null nor empty.
		/// If Groups is null or lacks Common, it is replaced by a new list holding only Common,
		/// dropping the rest; for example, {Mechanical} becomes {Common}.
		/// </summary>
		void EnforceCommonGroup(ElementFilterSelected selectedFilter)
		{
			if (selectedFilter.Groups != null)
			{
				var found = false;
				foreach (var group in selectedFilter.Groups)
				{
					if (!string.IsNullOrWhiteSpace(@group))
					{
						if (@group == "Common")
						{
							AddLevelField(selectedFilter);
							found = true;
						}
					}
				}
				if (!found)
				{
					selectedFilter.Groups = new List<string> {"Common"};
					AddLevelField(selectedFilter);
				}
			}
			else
			{
				selectedFilter.Groups = new List<string> {"Common"};
				AddLevelField(selectedFilter);
			}
		}
		
		/// <summary>
		/// Adds Level only when Fields is null or empty. A non-empty list without Level is left as
		/// it is.
		/// </summary>
		static void AddLevelField(ElementFilterSelected selectedFilter)
		{
			if (selectedFilter.Fields != null)
			{
				if (selectedFilter.Fields.Count == 0)
				{
					selectedFilter.Fields.Add("Level");
				}
			}
			else
			{
				selectedFilter.Fields = new List<string> {"Level"};
			}
		}

		/// <summary>
		/// Must run before anything else, since it sets _filter and _filterSelected, which every
		/// other member reads. It captures the Fields and Groups list references after
		/// EnforceCommonGroup so btOK_Click can restore them once RefreshFieldData has assigned new
		/// lists.
		/// </summary>
		public void Init(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			EnforceCommonGroup(filterSelected);

			// While _isLoaded is false, both ItemCheck handlers ignore the checks made while
			// filling the lists.
			_isLoaded = false;
			_filterSelected = filterSelected;
			_filter = filter;
			originalSelectedFields = filterSelected.Fields;
			originalSelectedGroups = filterSelected.Groups;
			listViewFields.Items.Clear();
			listViewGroups.Items.Clear();

			// If FromXml restores nothing, the list is built from the selected groups, then group
			// rows are added, then Selected Parameters rows are refreshed. The refresh must come
			// after AddGroups because it reads the checked group rows.
			if (!FromXml())
			{
				listViewFields.Items.Clear();

				//  Add all lists fields.

				FillFieldsListView(_filter, _filterSelected);

				AddGroups(filter, filterSelected);

				RefreshSelectedParametersFields(filter, filterSelected);
			}
			else
			{

				// FromXml has filled both lists. The Selected Parameters refresh can move rows, so
				// saved positions are applied again afterwards.
				RefreshSelectedParametersFields(filter, filterSelected);
				AddSelectedFieldsWithIndexes(_filterSelected);
			}
			// With no row selected yet, this disables both move buttons.
			SetMoveButtons();
		}

		/// <summary>
		/// Lists the selected groups first, checked and in saved order, then appends every other
		/// group of _filter unchecked; ContainsGroup keeps the second loop from repeating one. A
		/// name whose lookup or caption throws, including a null result from GetGroup, is skipped
		/// by the empty catch.
		/// </summary>
		private void AddGroups(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			foreach (var groupName in filterSelected.Groups)
			{
				try
				{
					var group = filter.GetGroup(groupName);
					var _group = new ListViewItem();
					_group.Text = Mui.Localization.GetString(group.mlCode, group.Name);
					_group.Tag = group.Name;
					_group.Checked = true;
					listViewGroups.Items.Add(_group);
				}
				catch {}
			}

			if (_filter.Groups != null)
			{
				foreach (var group in _filter.Groups)
				{
					try
					{
						if (!ContainsGroup(group.Name))
						{
							var _group1 = new ListViewItem();
							_group1.Text = Mui.Localization.GetString(group.mlCode, group.Name);
							_group1.Tag = group.Name;
							listViewGroups.Items.Add(_group1);
						}
					}
					catch {}
				}
			}
		}

		/// <summary>
		/// Finds the Selected Parameters group row by its displayed text, the localized
		/// globalCaptionSelectedParemeters caption. When that row is checked, its fields are
		/// removed and then inserted again through InsertIntoListView, using the row's Tag as the
		/// group.
		/// </summary>
		private void RefreshSelectedParametersFields(ElementFilter filter, ElementFilterSelected filterSelected)
		{
			foreach (ListViewItem listItem in listViewGroups.Items)
			{
				if (listItem.Text == Mui.Localization.GetString("globalCaptionSelectedParemeters"))
				{
					if (listItem.Checked)
					{
						foreach (ListViewItem item in listViewFields.Items)
						{
							// A row whose Tag names no filter field keeps isShared true and is
							// removed as well.
							bool isShared = true; // assume it is a shared parameter

							foreach (var fieldSearch in _filter.Fields)
							{
								if ((item.Tag as string) == fieldSearch.Name)
								{
									isShared = fieldSearch.GroupCollection.Any(x => x == "Selected Parameters");
									break;
								}
							}
							if (isShared)
								listViewFields.Items.Remove(item);
						}
						InsertIntoListView(listItem.Tag.ToString(), filter, filterSelected);
					}
				}
			}
		}

		/// <summary>
		/// Restores from the filter's serialized data. Each name in DeserializeAllFields().Fields
		/// becomes a field row, checked when it is in _filterSelected.Fields, and each group name
		/// becomes a group row, checked when selected. Returns false when DeserializeAllFields
		/// gives null, so Init builds from the groups instead.
		/// </summary>
		private bool FromXmlOld()
		{
			var allFields = _filter.DeserializeAllFields();
			_filter.DeserializeSelected();
			var _filterFieldFields = _filterSelected;
			if (allFields != null && _filterFieldFields!=null)
			{
				foreach (var fieldName in allFields.Fields)
				{
					var field = _filter.GetField(fieldName);
					// A name the filter cannot resolve, or any failure while adding, is skipped by
					// the empty catch, so one bad entry does not stop the rest.
					try
					{
						if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
						{
							AddNewField(field, true);
						}
						if (!ContainsField(field.Name))
						{
							AddNewField(field, false);
						}
					}
					catch {}
				}
				if (allFields.Groups != null)
				{
					foreach (var groupName in allFields.Groups)
					{
						try
						{
							var group = _filter.GetGroup(groupName);
							if (!ContainsGroup(group.Name))
							{
								var _group = new ListViewItem();
								_group.Text = Mui.Localization.GetString(group.mlCode, group.Name);
								_group.Tag = group.Name;
								if (_filterFieldFields.Groups.Any(x => x == group.Name))
								{
									_group.Checked = true;
								}
								listViewGroups.Items.Add(_group);
							}
						}
						catch {}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Takes the index path only when Indexes has one entry per selected field. Fields is
		/// non-null here because EnforceCommonGroup ran first in Init. Otherwise it falls back to
		/// FromXmlOld; true tells Init the lists are filled.
		/// </summary>
		private bool FromXml()
		{
			if (_filterSelected.Indexes != null && _filterSelected.Indexes.Count == _filterSelected.Fields.Count)
			{
				listViewFields.Items.Clear();
				FillFieldsListView(_filter, _filterSelected);
				AddGroups(_filter, _filterSelected);
				AddSelectedFieldsWithIndexes(_filterSelected);
				return true;
			}
			return FromXmlOld();
		}

		/// <summary>
		/// Indexes[i] is the saved row of Fields[i]. Moves happen in filter.Fields order, so a
		/// later move can shift a row already placed. For example, Fields {A, B} with Indexes {2,
		/// 0} moves A to row 2 and then B to row 0, which pushes A to row 3 if B was below A. The
		/// parameter hides the field of the same name, and callers pass that field.
		/// </summary>
		private void AddSelectedFieldsWithIndexes(ElementFilterSelected _filterSelected)
		{
		 	foreach (var field in _filter.Fields)
			{
				try
				{
					if (_filterSelected.Fields.Any(x => x == field.Name) && ContainsField(field.Name))
					{
						SelectField(field.Name, _filterSelected.Indexes[_filterSelected.Fields.IndexOf(field.Name)]);
					}
				}
				catch {}
			}
		}

		/// <summary>
		/// Moves the row tagged name to newIndex, clamping an index past the end to the last row;
		/// with 5 rows, 9 becomes 4. If two rows share the tag, the last one is moved. Nothing
		/// happens when no row has the tag or it is already in place.
		/// </summary>
		private void SelectField(string name, int newIndex)
		{
			var num = listViewFields.Items.Count;

			if (newIndex >= num)
			{
				newIndex = num - 1;
			}
			
			var sourceIndex = -1;

			foreach (ListViewItem item in listViewFields.Items)
			{
				object tag = item.Tag;
				var name2 = tag as string;
				if (name2 == name)
				{
					sourceIndex = item.Index;
				}
			}

			if (sourceIndex != -1 && sourceIndex != newIndex)
			{
				var listViewItem = listViewFields.Items[sourceIndex];
				listViewFields.Items.RemoveAt(sourceIndex);
				listViewFields.Items.Insert(newIndex, listViewItem);
			}

		}

		/// <summary>
		/// The caption is Caption if set, else the mlCode translation with Name as its fallback,
		/// else Name. A repeated field keeps its first row and that row's check state.
		/// </summary>
		public void AddNewField(Field field, bool itemChecked)
		{
			var _item = new ListViewItem();
			var captionField = field.Name;
			if (!string.IsNullOrEmpty(field.Caption))
			{
				captionField = field.Caption;
			}
			else
				if (!string.IsNullOrEmpty(field.mlCode))
					captionField = Mui.Localization.GetString(field.mlCode, field.Name);

			_item.Text = captionField;
			_item.Tag = field.Name;
			_item.Checked = itemChecked;

			// Duplicates are checked against the Tag, as in ContainsField.
			if (!ListViewItemsConains(_item.Tag as string))
				listViewFields.Items.Add(_item);
		}

		/// <summary>
		/// Same Tag match as ContainsField. A null value also matches rows whose Tag is null or not
		/// a string.
		/// </summary>
		public bool ListViewItemsConains(string value)
		{

			foreach (ListViewItem listViewItem in listViewFields.Items)
				if ((listViewItem.Tag as string) == value)
					return true;

			return false;
		}

		/// <summary>
		/// Uses the raw string as both caption and Tag, with no localization. The row is added only
		/// when ListViewItemsConains already finds that Tag.
		/// </summary>
		private void AddNewFieldString(string field, bool itemChecked)
		{
			var _item = new ListViewItem();
			_item.Text = field;
			_item.Tag = field;
			_item.Checked = itemChecked;
			if (ListViewItemsConains(_item.Tag as string))
				listViewFields.Items.Add(_item);
		}

		/// <summary>
		/// Linear scan by Tag. A row whose Tag is not a string never matches a non-null name.
		/// </summary>
		public bool ContainsField(string name)
		{
			foreach (ListViewItem listViewItem in listViewFields.Items)
			{
				object tag = listViewItem.Tag;
				var name2 = tag as string;
				if (name2 == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same Tag scan as ContainsField, over the group rows.
		/// </summary>
		private bool ContainsGroup(string name)
		{
			foreach (ListViewItem listViewItem in listViewGroups.Items)
			{
				object tag = listViewItem.Tag;
				var name2 = tag as string;
				if (name2 == name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Works only once _isLoaded is true. Unchecking Common is undone at once, so Common stays
		/// selected as EnforceCommonGroup requires; the re-check raises this handler again and
		/// passes through without a refresh. Any other group change stores the checked state and
		/// reshapes the field list. Exceptions are swallowed.
		/// </summary>
		public virtual void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			try
			{
				if (_isLoaded)
				{
					var name = e.Item.Tag as string;
					if (!string.IsNullOrWhiteSpace(@name) && @name == "Common")
					{
						if (!e.Item.Checked)
						{
							e.Item.Checked = true;
							return;
						}
					}
					else
					{
						RefreshFieldData(e.Item);
						// If reshaping left no field checked, the Level row is checked so at least
						// one field stays selected.
						if (listViewFields.CheckedItems.Count == 0)
						{
							ListViewItem forceOn = null;
							foreach (ListViewItem item in listViewFields.Items)
							{
								var pName = item.Tag as string;
								if (!string.IsNullOrWhiteSpace(pName))
								{
									if (pName == "Level")
									{
										forceOn = item;
									}
								}
							}
							if (forceOn != null)
							{
								listViewFields.Items[listViewFields.Items.IndexOf(forceOn)].Checked = true;
							}
						}
					}

				}
			}
			catch { }
		}

		/// <summary>
		/// Copies the checked field tags and checked group tags into new lists on _filterSelected,
		/// then lets FillFieldsListView add or remove the changed group's fields. Because new lists
		/// are assigned, those captured in Init stay untouched.
		/// </summary>
		public void RefreshFieldData(ListViewItem selectedGroupItem)
		{
			var fields = new List<string>();
			foreach (ListViewItem item in listViewFields.Items)
			{
				if (item.Checked)
				{
					fields.Add(item.Tag as string);
				}
			}

			var groups = new List<string>();
			foreach (ListViewItem item in listViewGroups.Items)
			{
				if (item.Checked)
				{
					groups.Add(item.Tag as string);
				}
			}

			_filterSelected.Fields = fields;
			_filterSelected.Groups = groups;

			FillFieldsListView(_filter, _filterSelected, selectedGroupItem);
		}

		private void RemoveNotChecked()
		{
			// Every unchecked field row is removed.
			foreach (ListViewItem item in listViewFields.Items)
			{
				if (!item.Checked)
				{
					listViewFields.Items.Remove(item);
					continue;
				}

				var listGroups = new List<string>();
				foreach (ListViewItem listViewItem in listViewGroups.Items)
				{
					if (listViewItem.Checked)
					{
						listGroups.Add(listViewItem.Tag as string);
					}
				}
				if (listGroups.Count <= 0)
				{
					continue;
				}
				foreach (var group in listGroups)
				{
					foreach (var field2 in _filter.Fields)
					{
						if (field2.Name == item.Tag.ToString())
						{
							bool yes = false;
							
							if (field2.GroupCollection.Count>0)
							{
								for (int i = 0; i < field2.GroupCollection.Count; i++)
								{
									if (field2.GroupCollection[i] == group)
									{
										yes = true;
									}
								}
							}
							//remove os do grupo diferente 
							if (!yes)
							{
								listViewFields.Items.Remove(item);

							}
							else
							{
								listViewFields.Items.Remove(item);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves each selected row up one place, in selection order; a row at index 0 stays, and
		/// Insert returns the row so it can be selected again. Selected rows 2 and 3 become 1 and
		/// 2.
		/// </summary>
		private void btMoveUp_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem selectedItem in listViewFields.SelectedItems)
			{
				if (selectedItem.Index > 0)
				{
					var index = selectedItem.Index;
					var item = selectedItem;
					listViewFields.Items.RemoveAt(index);
					listViewFields.Items.Insert(index - 1, item).Selected = true;
				}
			}
			SetMoveButtons();
		}

		/// <summary>
		/// Walks the selection from last to first and moves each row down one; the last row stays.
		/// Selected rows 2 and 3 become 3 and 4.
		/// </summary>
		private void btMoveDown_Click(object sender, EventArgs e)
		{
			for (var i = listViewFields.SelectedItems.Count - 1; i >= 0; i--)
			{
				var item = listViewFields.SelectedItems[i];
				if (item.Index < listViewFields.Items.Count - 1)
				{
					var index = item.Index;
					var _item = item;
					listViewFields.Items.RemoveAt(index);
					listViewFields.Items.Insert(index + 1, _item).Selected = true;
				}
			}
			SetMoveButtons();
		}

		/// <summary>
		/// Both buttons start enabled. Up is disabled when any selected row is first, down when any
		/// selected row is last, and both when nothing is selected. In a one-row list with that row
		/// selected, both end disabled.
		/// </summary>
		public void SetMoveButtons()
		{
			buttonMoveUp.Enabled = true;
			buttonMoveDown.Enabled = true;
			if (listViewFields.SelectedItems.Count == 0)
			{
				buttonMoveUp.Enabled = false;
				buttonMoveDown.Enabled = false;
				return;
			}
			foreach (ListViewItem item in listViewFields.SelectedItems)
			{
				if (item.Index == 0)
				{
					buttonMoveUp.Enabled = false;
				}
				if (item.Index == listViewFields.Items.Count - 1)
				{
					buttonMoveDown.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Hands both lists to _filter. SerializeAllFields runs only when Indexes is missing or its
		/// count differs from Fields, because the if governs the next statement despite the blank
		/// line. _filterSelected then gets back the lists it held after Init.
		/// </summary>
		private void btOK_Click(object sender, EventArgs e)
		{
			_filter.SerializeSelected(listViewFields, listViewGroups);
			if (_filterSelected.Indexes == null || _filterSelected.Indexes.Count != _filterSelected.Fields.Count)

			_filter.SerializeAllFields(listViewFields, listViewGroups);
			_filterSelected.Fields = originalSelectedFields;
			_filterSelected.Groups = originalSelectedGroups;
			var form = FindForm();
			form.DialogResult = DialogResult.OK;
			form.Close();
		}

		/// <summary>
		/// Keeps the move buttons in step with every selection change, including changes made by
		/// the move buttons.
		/// </summary>
		public virtual void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			SetMoveButtons();
		}

		/// <summary>
		/// ItemCheck fires before the check changes, so CheckedItems still holds the old state. The
		/// selection is always cleared first; with _isLoaded true, checking a row selects it.
		/// Unchecking the last checked row is refused when it is Level, by setting NewValue back to
		/// Checked. Exceptions are swallowed.
		/// </summary>
		public virtual void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			try
			{
				foreach (ListViewItem listViewItemItem in listViewFields.SelectedItems)
				{
					listViewItemItem.Selected = false;
				}

				if (e.CurrentValue == CheckState.Unchecked && _isLoaded)
				{
					listViewFields.Items[e.Index].Selected = true;
				}
				else
				{
					if (_isLoaded)
					{
						var name = listViewFields.Items[e.Index].Tag as string;
						if (!string.IsNullOrWhiteSpace(@name))
						{
							if (@name == "Level")
							{
								if (e.NewValue == CheckState.Unchecked && listViewFields.CheckedItems.Count == 1)
								{
									e.NewValue = CheckState.Checked;
								}
							}
							else
							{
								// Unchecking the last checked non-Level row checks Level instead.
								// For example, with only A checked, unchecking A leaves Level as
								// the one checked field.
								if (listViewFields.CheckedItems.Count == 1 && e.NewValue == CheckState.Unchecked)
								{
									ListViewItem forceOn = null;
									foreach (ListViewItem item in listViewFields.Items)
									{
										var pName = item.Tag as string;
										if (!string.IsNullOrWhiteSpace(pName))
										{
											if (pName == "Level")
											{
												forceOn = item;
											}
										}
									}
									if (forceOn != null)
									{
										listViewFields.Items[listViewFields.Items.IndexOf(forceOn)].Checked = true;
									}
								}
							}
						}
					}
				}
			}
			catch { }
		}

		private void ElementFilterControl_Load(object sender, EventArgs e)
		{
			_sys = true;
		}

		private void listViewGroups_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void listViewGroups_Click(object sender, EventArgs e)
		{
			_sys = false;
		}

		/// <summary>
		/// Closes the host form without serializing. _filterSelected keeps whatever Fields and
		/// Groups RefreshFieldData last assigned.
		/// </summary>
		private void btCancel_Click(object sender, EventArgs e)
		{
			var form = FindForm();
			form.Close();
		}
		private void bottomnPanel_Paint(object sender, PaintEventArgs e){}

		/// <summary>
		/// Widens splitContainer1 only when the panel is wider than 168 pixels. Narrower widths
		/// leave it unchanged.
		/// </summary>
		private void tableLayoutPanel2_Resize(object sender, EventArgs e)
		{
			if (tableLayoutPanel2.Width > 168)
			{
				splitContainer1.Width = tableLayoutPanel2.Width;
			}
		}

		private void listViewGroups_Click_1(object sender, EventArgs e)
		{
			listViewGroups_SelectedIndexChanged(sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout in code. The fields list fills the top panel of a horizontal split.
		/// The fixed bottom panel holds the groups list and a 2x2 grid of MoveUp, MoveDown, OK and
		/// Cancel. It wires ItemCheck and ItemSelectionChanged on the fields list, ItemChecked,
		/// SelectedIndexChanged and Click on the groups list, and the four button clicks.
		/// </summary>
		private void InitializeComponent()
		{
			splitContainer1 = new SplitContainer();
			tableLayoutPanel3 = new TableLayoutPanel();
			listViewFields = new ListView();
			columnHeader1 = new ColumnHeader();
			tableLayoutPanel1 = new TableLayoutPanel();
			listViewGroups = new ListView();
			bottomnPanel = new Panel();
			tableLayoutPanel2 = new TableLayoutPanel();
			buttonMoveUp = new Button();
			buttonCancel = new Button();
			buttonMoveDown = new Button();
			buttonOK = new Button();
			tlpMain = new TableLayoutPanel();
			((ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			tableLayoutPanel3.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			bottomnPanel.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			tlpMain.SuspendLayout();
			SuspendLayout();
			splitContainer1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
			splitContainer1.FixedPanel = FixedPanel.Panel2;
			splitContainer1.Location = new Point(3, 3);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Orientation = Orientation.Horizontal;
			splitContainer1.Panel1.Controls.Add(tableLayoutPanel3);
			splitContainer1.Panel1.RightToLeft = RightToLeft.No;
			splitContainer1.Panel2.Controls.Add(tableLayoutPanel1);
			splitContainer1.Panel2.RightToLeft = RightToLeft.No;
			splitContainer1.Size = new Size(162, 453);
			splitContainer1.SplitterDistance = 241;
			splitContainer1.TabIndex = 6;
			tableLayoutPanel3.AutoSize = true;
			tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel3.ColumnCount = 1;
			tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tableLayoutPanel3.Controls.Add(listViewFields, 0, 0);
			tableLayoutPanel3.Dock = DockStyle.Fill;
			tableLayoutPanel3.Location = new Point(0, 0);
			tableLayoutPanel3.Name = "tableLayoutPanel3";
			tableLayoutPanel3.RowCount = 1;
			tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
			tableLayoutPanel3.Size = new Size(162, 241);
			tableLayoutPanel3.TabIndex = 6;
			listViewFields.CheckBoxes = true;
			listViewFields.Columns.AddRange(new[] {columnHeader1});
			listViewFields.Dock = DockStyle.Fill;
			listViewFields.FullRowSelect = true;
			listViewFields.HeaderStyle = ColumnHeaderStyle.None;
			listViewFields.HideSelection = false;
			listViewFields.Location = new Point(3, 3);
			listViewFields.Name = "listViewFields";
			listViewFields.Size = new Size(156, 235);
			listViewFields.TabIndex = 4;
			listViewFields.UseCompatibleStateImageBehavior = false;
			listViewFields.View = View.Details;
			listViewFields.ItemCheck += listViewFields_ItemCheck;
			listViewFields.ItemSelectionChanged += listViewFields_ItemSelectionChanged;
			columnHeader1.Width = 150;
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Controls.Add(listViewGroups, 0, 0);
			tableLayoutPanel1.Controls.Add(bottomnPanel, 0, 1);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 2;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			tableLayoutPanel1.Size = new Size(162, 208);
			tableLayoutPanel1.TabIndex = 1;
			listViewGroups.CheckBoxes = true;
			listViewGroups.Dock = DockStyle.Fill;
			listViewGroups.FullRowSelect = true;
			listViewGroups.HideSelection = false;
			listViewGroups.Location = new Point(3, 3);
			listViewGroups.Name = "listViewGroups";
			listViewGroups.Size = new Size(156, 144);
			listViewGroups.TabIndex = 4;
			listViewGroups.UseCompatibleStateImageBehavior = false;
			listViewGroups.View = View.List;
			listViewGroups.ItemChecked += listViewGroups_ItemChecked;
			listViewGroups.SelectedIndexChanged += listViewGroups_SelectedIndexChanged;
			listViewGroups.Click += listViewGroups_SelectedIndexChanged;
			bottomnPanel.Anchor = AnchorStyles.Bottom;
			bottomnPanel.AutoSize = true;
			bottomnPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			bottomnPanel.Controls.Add(tableLayoutPanel2);
			bottomnPanel.Location = new Point(0, 150);
			bottomnPanel.Margin = new Padding(0);
			bottomnPanel.Name = "bottomnPanel";
			bottomnPanel.Size = new Size(162, 58);
			bottomnPanel.TabIndex = 5;
			tableLayoutPanel2.AutoSize = true;
			tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel2.ColumnCount = 2;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.Controls.Add(buttonMoveUp, 0, 0);
			tableLayoutPanel2.Controls.Add(buttonCancel, 1, 1);
			tableLayoutPanel2.Controls.Add(buttonMoveDown, 1, 0);
			tableLayoutPanel2.Controls.Add(buttonOK, 0, 1);
			tableLayoutPanel2.Location = new Point(0, 0);
			tableLayoutPanel2.Margin = new Padding(0);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 2;
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.Size = new Size(162, 58);
			tableLayoutPanel2.TabIndex = 2;
			buttonMoveUp.AutoSize = true;
			buttonMoveUp.Location = new Point(3, 3);
			buttonMoveUp.MinimumSize = new Size(75, 23);
			buttonMoveUp.Name = "buttonMoveUp";
			buttonMoveUp.Size = new Size(75, 23);
			buttonMoveUp.TabIndex = 0;
			buttonMoveUp.Text = "btMoveUp";
			buttonMoveUp.UseVisualStyleBackColor = true;
			buttonMoveUp.Click += btMoveUp_Click;
			buttonCancel.AutoSize = true;
			buttonCancel.Location = new Point(84, 32);
			buttonCancel.MinimumSize = new Size(75, 23);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.TabIndex = 1;
			buttonCancel.Text = "Cancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += btCancel_Click;
			buttonMoveDown.AutoSize = true;
			buttonMoveDown.Location = new Point(84, 3);
			buttonMoveDown.MinimumSize = new Size(75, 23);
			buttonMoveDown.Name = "buttonMoveDown";
			buttonMoveDown.Size = new Size(75, 23);
			buttonMoveDown.TabIndex = 0;
			buttonMoveDown.Text = "btMoveDo";
			buttonMoveDown.UseVisualStyleBackColor = true;
			buttonMoveDown.Click += btMoveDown_Click;
			buttonOK.AutoSize = true;
			buttonOK.Location = new Point(3, 32);
			buttonOK.MinimumSize = new Size(75, 23);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new Size(75, 23);
			buttonOK.TabIndex = 0;
			buttonOK.Text = "OK";
			buttonOK.UseVisualStyleBackColor = true;
			buttonOK.Click += btOK_Click;
			tlpMain.ColumnCount = 1;
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
			tlpMain.Controls.Add(splitContainer1, 0, 0);
			tlpMain.Dock = DockStyle.Fill;
			tlpMain.Location = new Point(0, 0);
			tlpMain.Name = "tlpMain";
			tlpMain.RowCount = 1;
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 394f));
			tlpMain.Size = new Size(168, 459);
			tlpMain.TabIndex = 7;
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tlpMain);
			Margin = new Padding(3, 3, 3, 0);
			Name = "ElementFilterControlModify2";
			Size = new Size(168, 459);
			Load += ElementFilterControl_Load;
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel1.PerformLayout();
			splitContainer1.Panel2.ResumeLayout(false);
			splitContainer1.Panel2.PerformLayout();
			((ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			tableLayoutPanel3.ResumeLayout(false);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			bottomnPanel.ResumeLayout(false);
			bottomnPanel.PerformLayout();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			tlpMain.ResumeLayout(false);
			ResumeLayout(false);
		}

private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

/// <summary>
/// Group rows keep the group Name in Tag and the localized caption in Text. Checked rows are the
/// selected groups.
/// </summary>
internal ListView listViewGroups;

		internal Panel bottomnPanel;
		private TableLayoutPanel tableLayoutPanel2;
		private Button buttonMoveUp;
		private Button buttonCancel;
		private Button buttonMoveDown;
		private Button buttonOK;
		private TableLayoutPanel tableLayoutPanel3;
		/// <summary>
		/// Row order here is the order the user sets with the move buttons and the order passed to
		/// SerializeSelected.
		/// </summary>
		public System.Windows.Forms.ListView listViewFields;
		private ColumnHeader columnHeader1;
		private TableLayoutPanel tlpMain;
		public SplitContainer splitContainer1;
		private bool _sys = true;
		private ElementFilter _filter;
		/// <summary>
		/// The object passed to Init. RefreshFieldData assigns new lists to its Fields and Groups
		/// as groups are checked.
		/// </summary>
		public ElementFilterSelected _filterSelected;
		/// <summary>
		/// Gate for both check handlers. Init sets it to false so rows can be filled without
		/// triggering refreshes.
		/// </summary>
		public bool _isLoaded;
		/// <summary>
		/// List references captured in Init and restored to _filterSelected by btOK_Click.
		/// </summary>
		private List<string> originalSelectedFields;
		private List<string> originalSelectedGroups;
		private IContainer components;
	}
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using RaldaLia.ModelExporter.HardCore.Interfaces;
using RaldaLia.ModelExporter.HardCore.Models;
using RaldaLia.ModelExporter.HardCore.UserInterface;

namespace Tallenex.BimNavigator
{
    /// <summary>
    /// View model for Soi grid view
    /// </summary>
    public class SoiViewModel : ChangingModel
    {
        private SoiModel selectedSoi;
        private SoiModel editingSoi;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoiViewModel"/> class.
        /// </summary>
        public SoiViewModel(
            GenericObservableCollectionModel<SoiModel> soi,
            GenericObservableCollectionModel<CategoryModel> categories,
            IElementTable table)
        {
            Soi = soi;
            GroupedSoi = new ListCollectionView(soi.Coll);
            // Groups by the Category property. SpecialSave copies the name into Category, so
            // updated sets end up grouped under their own name.
            GroupedSoi.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            // Start with the categories selected now and every parameter header of the table,
            // copied into new collections so later changes to those sources do not reach this set.
            editingSoi = new SoiModel
            {
                Name = string.Empty,
                Categories = new ObservableCollection<CategoryModel>(categories.SelectedCollection),
                Parameters = new ObservableCollection<IParamHeader>(table.ParamHeaders),
            };
            Categories = categories;
            // Selecting a set edits a clone, keeping the stored set unchanged until SpecialSave.
            // Clearing the selection leaves the last EditingSoi in place.
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "SelectedSoi")
                {
                    if (SelectedSoi != null)
                    {
                        EditingSoi = SelectedSoi.Clone();
                    }
                }
            };
            this.CreateSoi = new GenericCommand(
                (p) =>
            {
                EditingSoi = new SoiModel
                {
                    Name = string.Empty,
                    Categories = new ObservableCollection<CategoryModel>(this.Categories.SelectedCollection),
                    Parameters = new ObservableCollection<IParamHeader>(table.ParamHeaders),
                };
            });
            this.DeleteSoi = new GenericCommand(
                (p) =>
                {
                    // Does nothing when nothing is selected or the selection is no longer in the
                    // list.
                    if (this.Soi.Coll.Contains(this.SelectedSoi))
                    {
                        this.Soi.Coll.Remove(this.SelectedSoi);
                    }
                });
            this.UpdateSoi = new GenericCommand(
                (p) =>
                {
                    // Only EditingSoi is reset to the current selection and headers; the stored
                    // set changes only on SpecialSave. Needs a selected set.
                    if (this.SelectedSoi != null)
                    {
                        this.EditingSoi.Categories = new ObservableCollection<CategoryModel>(categories.SelectedCollection);
                        this.EditingSoi.Parameters = new ObservableCollection<IParamHeader>(table.ParamHeaders);
                    }
                });
            this.MergeWithCurrentSet = new GenericCommand(
                (p) =>
                {
                    if (this.SelectedSoi != null)
                    {
                        // Union keeps the current selection first, then adds the set's items not
                        // already present: current {A, B} with set {B, C} gives {A, B, C}.
                        this.EditingSoi.Categories = new ObservableCollection<CategoryModel>(categories.SelectedCollection.Union(this.SelectedSoi.Categories));
                        this.EditingSoi.Parameters = new ObservableCollection<IParamHeader>(table.ParamHeaders.Union(this.selectedSoi.Parameters));
                    }
                });
            this.SpecialSave = new GenericCommand(
                (p) =>
                {
                    // Found in the list: copy the editing values onto SelectedSoi, which must then
                    // be non-null. Otherwise a clone is added, so further edits to EditingSoi do
                    // not alter the stored set.
                    if (this.Soi.Coll.Contains(this.EditingSoi))
                    {
                        this.SelectedSoi.Id = this.EditingSoi.Id;
                        this.SelectedSoi.Name = this.EditingSoi.Name;
                        this.SelectedSoi.Category = this.EditingSoi.Name;
                        this.SelectedSoi.Description = this.EditingSoi.Description;
                        this.SelectedSoi.Categories = new ObservableCollection<CategoryModel>(this.EditingSoi.Categories);
                        this.selectedSoi.Parameters = new ObservableCollection<IParamHeader>(this.EditingSoi.Parameters);
                    }
                    else
                    {
                        this.Soi.Coll.Add(this.EditingSoi.Clone());
                    }

                    this.GroupedSoi.CommitEdit();
                    // Refresh rebuilds the groups; an item whose Category changed in place does
                    // not move to another group by itself.
                    this.GroupedSoi.Refresh();
                });
        }

        /// <summary>
        /// Gets the list of soi to display.
        /// </summary>
        public GenericObservableCollectionModel<SoiModel> Soi { get; private set; }

        /// <summary>
        /// Gets or sets the list of categories.
        /// </summary>
        public GenericObservableCollectionModel<CategoryModel> Categories { get; set; }

        /// <summary>
        /// Gets or sets the headers to display.
        /// </summary>
        public ObservableCollection<IParamHeader> Headers { get; private set; }

        /// <summary>
        /// Gets the current grouping soi.
        /// </summary>
        public ListCollectionView GroupedSoi { get; private set; }


        /// <summary>
        /// Gets the by which soi should be grouped.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> GroupingCategories => this.Soi.Coll.Select(x => x.Category).Distinct();

        /// <summary>
        /// Gets or sets selected soi which can be editing.
        /// </summary>
        public SoiModel EditingSoi
        {
            get
            {
                return this.editingSoi;
            }

            set
            {
                this.editingSoi = value;
                this.OnPropertyChanged("EditingSoi");
            }
        }

        /// <summary>
        /// Gets or sets selected soi which can be editing.
        /// </summary>
        public SoiModel SelectedSoi
        {
            get
            {
                return this.selectedSoi;
            }

            set
            {
                this.selectedSoi = value;
                this.OnPropertyChanged("SelectedSoi");
            }
        }

        /// <summary>
        /// Gets or sets command to create new soi.
        /// </summary>
        public ICommand CreateSoi { get; set; }

        /// <summary>
        /// Gets or sets comand to delete selected soi.
        /// </summary>
        public ICommand DeleteSoi { get; set; }

        /// <summary>
        /// Gets or sets command to update editing soi.
        /// </summary>
        public ICommand UpdateSoi { get; set; }

        /// <summary>
        /// Special merge for editing and selected soi.
        /// </summary>
        public ICommand SpecialSave { get; set; }

        /// <summary>
        /// Gets the method for merging current set and soi.
        /// </summary>
        public ICommand MergeWithCurrentSet { get; private set; }
    }
}

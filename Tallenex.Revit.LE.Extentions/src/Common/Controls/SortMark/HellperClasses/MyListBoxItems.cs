/*
 * A serializable list of MyListBoxItem that copies its items to and from WinForms list box and
 * combo box collections and finds items by key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses
{
  [Serializable]
  public class MyListBoxItems : List<MyListBoxItem>
  {
    #region Constructors
    public MyListBoxItems() : base() { }

    /// <summary>
    /// Each entry is cast to MyListBoxItem, so a collection holding other object types throws
    /// InvalidCastException.
    /// </summary>
    public MyListBoxItems(ListBox.ObjectCollection listBoxItems)
    {
      foreach (MyListBoxItem item in listBoxItems)
        this.Add(item);
    }

    public MyListBoxItems(ListBox.SelectedObjectCollection listBoxItems)
    {
      foreach (MyListBoxItem item in listBoxItems)
        this.Add(item);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Add new MyListBoxItem
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="value">value</param>
    public void Add(object key, string value)
    {
      MyListBoxItem sortGridItem = new MyListBoxItem(key, value);
      this.Add(sortGridItem);
    }

    /// <summary>
    /// Each ToListBoxItems and ToComboBoxItems overload clears the target and adds this list's
    /// items in order; the ref forms behave the same as the plain ones.
    /// </summary>
    public void ToListBoxItems(ref ListBox.ObjectCollection listBoxItems)
    {
      listBoxItems.Clear();
      foreach (MyListBoxItem item in this)
        listBoxItems.Add(item);
    }

    public void ToListBoxItems(ListBox.ObjectCollection listBoxItems)
    {
      listBoxItems.Clear();
      foreach (MyListBoxItem item in this)
        listBoxItems.Add(item);
    }

    public void ToListBoxItems(ref ListBox.SelectedObjectCollection listBoxItems)
    {
      listBoxItems.Clear();
      foreach (MyListBoxItem item in this)
        listBoxItems.Add(item);
    }

    public void ToListBoxItems(ListBox.SelectedObjectCollection listBoxItems)
    {
      listBoxItems.Clear();
      foreach (MyListBoxItem item in this)
        listBoxItems.Add(item);
    }

    public void ToComboBoxItems(ref ComboBox.ObjectCollection comboBoxItems)
    {
      comboBoxItems.Clear();
      foreach (MyListBoxItem item in this)
        comboBoxItems.Add(item);
    }

    /// <summary>
    /// Returns the first item whose Key equals key by Equals, or null if none does.
    /// </summary>
    public MyListBoxItem GetItem(object key)
    {
      foreach (MyListBoxItem item in this)
        if (item.Key.Equals(key))
          return item;
      return null;
    }

    public void SetItem(object key, object value)
    {
      bool itemExist = false;
      foreach (MyListBoxItem item in this)
      {
        if (item.Key.Equals(key))
        {
          itemExist = true;
        }
      }
    }

    #endregion

  }
}

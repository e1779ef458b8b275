/*
 * Pairs any key object with the text a list box shows for it. ToString returns that text, while
 * equality looks at the keys only, so items with equal keys but different text are equal.
 */
using System;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.HellperClasses
{
    /// <summary>
    ///  Structure for storing content for list box
    /// </summary>
    [Serializable()]
    public class MyListBoxItem
    {
        #region Private fields

        private object m_key;
        private string m_value;

        #endregion Private fields


        #region Properties

        /// <summary>
        /// Any object -- can be string, int, real, or some
        /// complex type
        /// </summary>
        public object Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        /// <summary>
        /// String, shown in ListBox
        /// </summary>
        public string Value
        {
            get { return m_value; }
            // A null assignment is ignored and the previous text stays, so constructing with a
            // null value leaves the placeholder text.
            set { if (value != null) { m_value = value; } }
        }

        #endregion Properties


        #region Constructors

        /// <summary>
        /// Simple constructor
        /// </summary>
        public MyListBoxItem()
        {
            m_key = "Key object";
            m_value = "Display value string";
        }

        public MyListBoxItem(object key, string value) : this()
        {
            this.Key = key;
            this.Value = value;
        }

        #endregion Constructors


        #region Methods

        public override string ToString()
        {
            return this.Value;
        }

        #region Equals checking methods

        public override bool Equals(object obj)
        {
            if (obj == null)
                return this == null;

            if (Microsoft.VisualBasic.Information.IsDBNull(obj))
                return Microsoft.VisualBasic.Information.IsDBNull(this);

            if (obj is MyListBoxItem)
            {
                MyListBoxItem itm = (MyListBoxItem)obj;
                // When both keys are set, the items are equal only if the keys have exactly the
                // same runtime type and Key.Equals agrees, so int 5 and long 5 differ. Otherwise
                // they are equal only when both keys are null.
                if ((itm.Key != null) & (this.Key != null))
                    if (object.ReferenceEquals(itm.Key.GetType(), this.Key.GetType()))
                        return itm.Key.Equals(this.Key);
                    else
                        return false;
                else
                    return (itm.Key == null) & (this.Key == null);
            }
            // Any object that is not a MyListBoxItem is unequal, even a string matching Value.
            return false;
        }
        

        #endregion Equals checking methods

        #endregion Methods
    }
}

/*
 * A serializable pair of a key and display text for list boxes. ToString shows the text, while
 * Equals compares only the keys, so items with equal keys but different text count as equal.
 */
using System;
using Microsoft.VisualBasic;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses
{
    [Serializable()]
    public class MyListBoxItem
    {

		private object m_key;
		private string m_value;


		public object Key
		{
			get { return m_key; }
			set { m_key = value; }
		}

		public string Value
		{
			get { return m_value; }
			// Null is ignored, so the previous text stays.
			set { if (!(value == null)) { m_value = value; } }
		}


		public MyListBoxItem()
		{
			m_key = "Key object";
			m_value = "Display value string";
		}

		public MyListBoxItem(object key, string value) : this()
		{
			Key = key;
			Value = value;
		}


		public override string ToString()
		{
			return Value;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return this == null;
			}
			else if (Information.IsDBNull(obj))
			{
				return Information.IsDBNull(this);
			}
			else if (obj is MyListBoxItem)
			{
				MyListBoxItem other = (MyListBoxItem)obj;
				if (!(other.Key == null) & !(Key == null))
				{
					// Keys of different runtime types never match, for example a boxed int 1
					// against a long 1.
					if (!ReferenceEquals(other.Key.GetType(), Key.GetType()))
						return false;

					return other.Key.Equals(Key);
				}
				else
				{
					return other.Key == null & Key == null;
				}
			}
			return false;
		}
	}
}

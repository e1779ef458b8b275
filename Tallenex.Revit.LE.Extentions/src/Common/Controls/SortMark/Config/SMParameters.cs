/*
 * A serializable list of SMParameter entries. It converts to and from MyListBoxItems and can be
 * trimmed to a set of available parameters or to entries that still exist. Lookups by ID compare
 * SMParameterId.Value, while membership checks use List.Contains and so depend on SMParameter's
 * equality.
 */
using Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.HellperClasses;
using System;
using System.Collections.Generic;


namespace Tallenex.Revit.LE.Extentions.Common.Controls.SortMark.Config
{
    [Serializable]
    public class SMParameters : List<SMParameter>
    {
        public SMParameters() { }
        /// <summary>
        /// Each Key is cast with 'as', so a key that is not an SMParameter is added as a null
        /// entry.
        /// </summary>
        public SMParameters(MyListBoxItems items) : this()
        {
            foreach (MyListBoxItem item in items)
            {
                base.Add(item.Key as SMParameter);
            }
        }

        /// <summary>
        /// Linear search that returns the first entry whose ID value matches, or null.
        /// </summary>
        public SMParameter GetItem(SMParameterId ID)
        {
            foreach (SMParameter p in this)
            {
                if (p.ID().Value == ID.Value)
                {
                    return p;
                }
            }
            return null;
        }

        public void SetItem(SMParameterId ID, SMParameter value)
        {
            bool set = false;
            foreach (SMParameter p in this)
            {
                if (p.ID().Value == ID.Value)
                {
                    set = true;
                }
            }
        }

        public MyListBoxItems ToMyListBoxItems()
        {
            MyListBoxItems items = new MyListBoxItems();
            foreach (SMParameter param in this)
            {
                items.Add(param.ToListBoxItem());
            }
            return items;
        }

        public void AddIfNotContains(SMParameter param)
        {
            if (!Contains(param))
            {
                base.Add(param);
            }
        }

        public void AddRangeIfNotContains(SMParameters @params)
        {
            foreach (SMParameter param in @params)
            {
                if (!Contains(param))
                {
                    base.Add(param);
                }
            }
        }
        /// <summary>
        /// Entries missing from availableParams are collected and removed after the loop, so
        /// indexes stay valid during the scan. Entries that are present are replaced in place by
        /// the availableParams instance with the same ID.
        /// </summary>
        public void FixAndRemoveNonAvailable(SMParameters availableParams)
        {
            SMParameters removeParams = new SMParameters();
            for (int i = 0; i <= base.Count - 1; i++)
            {
                SMParameter p = base[i];
                if (!availableParams.Contains(p))
                {
                    removeParams.Add(p);
                }
                else
                {
                    base[i] = availableParams.GetItem(p.ID());
                }
            }
            foreach (SMParameter p in removeParams)
            {
                Remove(p);
            }
        }

        /// <summary>
        /// Entries whose Exists is false are gathered first and removed afterwards, because
        /// changing the list inside foreach would throw.
        /// </summary>
        public void RemoveNotExisting()
        {
            SMParameters removeParams = new SMParameters();
            foreach (SMParameter p in this)
            {
                if (!p.Exists)
                {
                    removeParams.Add(p);
                }
            }
            foreach (SMParameter p in removeParams)
            {
                Remove(p);
            }
        }



    }

}

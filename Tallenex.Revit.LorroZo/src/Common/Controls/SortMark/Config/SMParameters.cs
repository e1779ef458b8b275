using System;
using System.Linq;
using System.Collections.Generic;

using Tallenex.Revit.LorroZo.Common.Controls.SortMark.HellperClasses;

namespace Tallenex.Revit.LorroZo.Common.Controls.SortMark.Config
{
    /// <summary>
    /// Config SMParameters container
    /// </summary>
    [Serializable()]
    public class SMParameters : List<SMParameter>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SMParameters() : base() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="items"></param>
        public SMParameters(MyListBoxItems items) : this()
        {
            // The cast uses as, so an item whose Key is not an SMParameter adds null to the list.
            foreach (MyListBoxItem item in items)
                base.Add(item.Key as SMParameter);
        }

        /// <summary>
        /// GetItem
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public SMParameter GetItem(SMParameterId ID)
        {
            foreach (SMParameter param in this)
            {
                // Matches on the ID Value; with duplicate IDs the first match wins, and null is
                // returned when none match.
                if (param.ID().Value == ID.Value)
                    return param;
            }
            return null;
        }

        /// <summary>
        /// SetItem
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="value"></param>
        public void SetItem(SMParameterId ID, SMParameter value)
        {
            // Only marks whether the ID is present; the list is not changed.
            bool found = false;
            foreach (SMParameter param in this)
            {
                if (param.ID().Value == ID.Value)
                    found = true;
            }
        }

        /// <summary>
        /// ToMyListBoxItems
        /// </summary>
        /// <returns></returns>
        public MyListBoxItems ToMyListBoxItems()
        {
            MyListBoxItems items = new MyListBoxItems();

            foreach (SMParameter param in this)
                items.Add(param.ToListBoxItem());

            return items;
        }

        /// <summary>
        /// Adds params, if colection does not already conatins it.
        /// </summary>
        /// <param name="param"></param>
        public void AddIfNotContains(SMParameter param)
        {
            // Contains relies on SMParameter equality, so what counts as a duplicate depends on
            // how SMParameter defines Equals.
            if (!Contains(param))
                Add(param);
        }

        /// <summary>
        /// Adds @params, if colection does not already conatins it.
        /// </summary>
        /// <param name="params"></param>
        public void AddRangeIfNotContains(SMParameters @params)
        {
            foreach (SMParameter param in @params)
            {
                if (!Contains(param))
                    Add(param);
            }
        }

        /// <summary>
        /// Fix and remove non available.
        /// </summary>
        /// <param name="availableParams"></param>
        public void FixAndRemoveNonAvailable(SMParameters availableParams)
        {
            SMParameters toRemove = new SMParameters();

            for (int i = 0; i < this.Count; i++)
            {
                SMParameter param = this[i];
                // Parameters still available are replaced in place by the instance from
                // availableParams, so later reads see that object.
                if (!availableParams.Contains(param))
                {
                    toRemove.Add(param);
                }
                else
                {
                    this[i] = availableParams.GetItem(param.ID());
                }
            }

            // Removal is deferred so that indexes in the loop above stay valid. Remove deletes the
            // first equal element each time.
            foreach (SMParameter param in toRemove)
                Remove(param);
        }

        /// <summary>
        /// Removes not existing
        /// </summary>
        public void RemoveNotExisting()
        {
            SMParameters toRemove = new SMParameters();

            // Collected first, then removed, because removing from a List during foreach throws.
            foreach (SMParameter param in this)
            {
                if (!param.Exists)
                    toRemove.Add(param);
            }

            foreach (SMParameter param in toRemove)
                Remove(param);
        }
    }
}

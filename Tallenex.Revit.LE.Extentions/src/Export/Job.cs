/*
 * Describes an estimating job with a code, a unit, a name and its resources, each with a type,
 * norm and price. GetAmount converts measured quantities into the job's unit. The other methods
 * multiply norms by that amount to give labour hours, cost for one resource type, or total cost.
 */
using System;
using System.Collections.Generic;

namespace Tallenex.Revit.LE.Extentions.Export
{
    public class Job
    {
        public String Code;
        public String Unit;
        public String Name;
        public List<Resource> Resources;

        public Job()
        {
            // The 7 is only an initial list capacity, and more resources can be added.
            Resources = new List<Resource>(7);
        }

        /// <summary>
        /// Only resources of type 1 count toward hours. For example, norms of 0.5 and 1.2 with an
        /// amount of 2 give 3.4 hours.
        /// </summary>
        public double GetHours(double amount)
        {
            double hours = 0;
            foreach (Resource rs in Resources)
            {
                if (rs.Type == 1)
                {
                    hours += rs.Norm * amount;
                }
            }
            return hours;
        }

        /// <summary>
        /// The sum is Price × Norm × amount over resources whose Type equals resource. Price 10,
        /// norm 0.5 and amount 4 give 20.
        /// </summary>
        public double GetResourcePrice(double amount, int resource)
        {
            double hours = 0;
            foreach (Resource rs in Resources)
            {
                if (rs.Type == resource)
                {
                    hours += rs.Price * rs.Norm * amount;
                }
            }
            return hours;
        }

        /// <summary>
        /// Sums Price × Norm × amount over every resource, whatever its type.
        /// </summary>
        public double GetPrice(double amount)
        {
            double price = 0;
            foreach (Resource rs in Resources)
            {
                price += rs.Price * rs.Norm * amount;
            }
            return price;
        }

        /// <summary>
        /// Picks the quantity that matches Unit and scales it by the unit's multiple. For example,
        /// "10 m3" with a volume of 25 gives 2.5. Matching is exact and case-sensitive, so an
        /// unknown unit returns 0. Unit must not be null, because calling Equals on it would throw.
        /// </summary>
        public double GetAmount(double volume, double area, double length, double weight, double count)
        {
            double amount = 0;
            if (Unit.Equals("m3"))
            {
                amount = volume;
            }
            if (Unit.Equals("10 m3"))
            {
                amount = volume / 10;
            }
            if (Unit.Equals("100 m3"))
            {
                amount = volume / 100;
            }
            if (Unit.Equals("m2"))
            {
                amount = area;
            }
            if (Unit.Equals("10 m2"))
            {
                amount = area / 10;
            }
            if (Unit.Equals("100 m2"))
            {
                amount = area / 100;
            }
            if (Unit.Equals("m"))
            {
                amount = length;
            }
            if (Unit.Equals("10 m"))
            {
                amount = length / 10;
            }
            if (Unit.Equals("100 m"))
            {
                amount = length / 100;
            }
            if (Unit.Equals("vnt."))
            {
                amount = count;
            }
            if (Unit.Equals("10 vnt."))
            {
                amount = count / 10;
            }
            if (Unit.Equals("100 vnt."))
            {
                amount = count / 100;
            }
            if (Unit.Equals("t"))
            {
                amount = weight;
            }
            return amount;
        }
    }
}

/*
 * Holds priority bands and maps a value to the band it falls in. fmPrior is one band with a level,
 * bounds and text. fmPriority keeps these bands in a list that addPriority appends to and
 * getPriority scans in insertion order.
 */
using System;
using System.Collections.Generic;

namespace FM_Library
{
    [Serializable()]
    public class fmPrior
    {
        public fmPriorityEnum Priority = fmPriorityEnum.P_Normal;
        public double MaxValue = 0.0d;
        public double MinValue = 0.0d;
        public string Message = "";

        public fmPrior()
        {
            MaxValue = 0.0d;
            MinValue = 0.0d;
            Priority = fmPriorityEnum.P_Normal;
        }

        public fmPrior(fmPriorityEnum prior, double max, double min, string message)
        {
            MaxValue = max;
            MinValue = min;
            Priority = prior;
            Message = message;
        }
    }

    [Serializable()]
    public class fmPriority
    {
        public List<fmPrior> Priorities;

        public fmPriority()
        {
            Priorities = new List<fmPrior>();
        }

        /// <summary>
        /// Uses range mode: MinValue inclusive, MaxValue exclusive.
        /// </summary>
        public fmPriorityEnum getPriority(double Value, out string message)
        {
            message = "";
            return getPriority(Value,false,true,out message);
        }

        public fmPriorityEnum getPriority(double Value, bool Equals, bool AlarmOnExclude, out string message)
        {
            fmPriorityEnum ret = fmPriorityEnum.P_Normal;            

            if (!AlarmOnExclude)
                ret = fmPriorityEnum.P_Normal;
                   
            message = "";
            // The first match in list order wins, so overlapping bands resolve to the one added
            // first. With bands [0,10) and [5,20), 7 takes the first band, 10 the second, and 20
            // neither, giving P_Normal.
            for (int i = 0; i < Priorities.Count; i++)
            {
                if (!Equals)
                {
                    if (Value >= Priorities[i].MinValue && Value < Priorities[i].MaxValue)
                    {
                        ret = Priorities[i].Priority;
                        message = Priorities[i].Message;
                        break;
                    }
                }
                else
                {
                    // Exact mode compares only against MinValue.
                    if (Value == Priorities[i].MinValue)
                    {
                        ret = Priorities[i].Priority;
                        message = Priorities[i].Message;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Appends without checking overlap or order and always returns true; max comes before min
        /// in the arguments.
        /// </summary>
        public bool addPriority(fmPriorityEnum Prior, double max, double min, string message)
        {
            bool ret = false;
            fmPrior tmp = new fmPrior(Prior, max, min, message);
            Priorities.Add(tmp);
            ret = true;
            return ret;
        }
    }
}

/*
 * Base for the period types: start and end come from the first and last activity when the list has
 * entries, and from stored values otherwise. Duration is computed from these dates on first read
 * and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public abstract class AbstractPeriod : IPeriod
    {
        protected DateTime _startDate;
        protected DateTime _endDate;
        protected TimeSpan _duration;

        protected AbstractPeriod()
        {
            Activities = new List<IValidatableActivity>();
        }

        public DateTime StartDateUTC
        {
            get
            {
                // Expects the activities in time order; while the list has entries, each read
                // overwrites any value that was set.
                if (Activities != null && Activities.Any())
                    _startDate = Activities.FirstOrDefault().StartDateUTC;
                return _startDate;
            }
            set { _startDate = value; }
        }

        public DateTime EndDateUTC
        {
            get
            {
                if (Activities != null && Activities.Any())
                    _endDate = Activities.LastOrDefault().EndDateUTC;
                return _endDate;
            }
            set { _endDate = value; }
        }

        public TimeSpan Duration
        {
            get
            {
                // Zero counts as not yet computed, so later changes to the activities show up only
                // after UpdateDuration runs.
                if (_duration == default(TimeSpan))
                {
                    _duration = EndDateUTC - StartDateUTC;
                }
                return _duration;
            }
            set { _duration = value; }
        }

        public IList<IValidatableActivity> Activities { get; set; }

        public virtual void UpdateDuration()
        {
            _duration = EndDateUTC - StartDateUTC;
        }
    }
}

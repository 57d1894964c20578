/*
 * NotifyAlways carries no data; NotifyExcluding carries the event ids to skip. The single-Guid
 * constructor wraps the id in a one-item sequence. The sequence is stored as given, so a lazy
 * sequence is enumerated by whoever reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Torritix.Enterprise.Client.Framework.Notification
{
    public sealed class NotifyAlways : NotifyingMode { }
    public sealed class NotifyExcluding : NotifyingMode
    {
        public IEnumerable<Guid> EventIdList { get; }
        public NotifyExcluding(params Guid[] eventIdArray) : this((IEnumerable<Guid>)eventIdArray) { }
        public NotifyExcluding(IEnumerable<Guid> eventIdList)
        {
            EventIdList = eventIdList;
        }
        public NotifyExcluding(Guid eventId)
        {
            EventIdList = Enumerable.Repeat(eventId, 1);
        }
    }
}

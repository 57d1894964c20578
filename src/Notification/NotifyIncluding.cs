/*
 * A notifying mode that lists event ids to include. NotifyingMode's constructor is protected, so
 * only subclasses can be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework.Notification
{
	public sealed class NotifyIncluding : NotifyingMode
	{
		public IEnumerable<Guid> EventIdList { get; }

		/// <summary>
		/// The cast sends the array to the IEnumerable constructor instead of back into this one.
		/// </summary>
		public NotifyIncluding(params Guid[] eventIdArray) : this((IEnumerable<Guid>) eventIdArray)
		{
		}

		public NotifyIncluding(IEnumerable<Guid> eventIdList)
		{
			EventIdList = eventIdList;
		}

		public NotifyIncluding(Guid eventId)
		{
			EventIdList = Enumerable.Repeat(eventId, 1);
		}
	}

	public class NotifyingMode
	{
		protected NotifyingMode()
		{
		}
	}
}

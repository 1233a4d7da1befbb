/*
 * Pairs a variable's unique id with a settable error flag for one list entry.
 */
using System;
using MasterModbus.Presentation.Properties;

namespace MasterModbus.Presentation.Adapters
{
	internal sealed class  ListItemViewModel
	{
		public ListItemViewModel(Guid variableUniqueId)
		{
			this.VariableUniqueId = variableUniqueId;
		}

		public Guid VariableUniqueId { get; }
		public bool IsError { get; set; }
	}
}

using System;
using MasterModbus.Presentation.Properties;

namespace MasterModbus.Presentation.Adapters
{
	internal sealed class  ListItemViewModel
	{
		public ListItemViewModel(Guid variableuniqueId)
		{
			this.VariableUniqueId = variableuniqueId;
		}

		public Guid VariableUniqueId { get; }
		public bool IsError { get; set; }
	}
}

// Part of the stand-in for the IDE (not in the project): its picker of a logic-context variable, which answers
// SelectVariableCommand. A dialog lists the variables of the preferred types with "not set" first and the current
// one selected; OK answers the chosen variable (an empty id for "not set"), Cancel leaves no result (cancelled).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommandProcessor;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Commands;

namespace JalmenexHost
{
    public partial class ModuleHost
    {
        partial void SelectVariable(SelectVariableCommand command, ref CommandResult result)
        {
            var variables = new[] { new VariableDescriptor(Guid.Empty, "Не задано") }
                .Concat(LogicContext.AllVariables
                    .Where(variable => command.PreferTypes.Contains(variable.Type))
                    .Select(variable => new VariableDescriptor(variable.UniqueId, variable.Name)))
                .ToList();

            using (var picker = new VariablePicker(variables))
            {
                picker.List.SelectedIndex = Math.Max(0, variables.FindIndex(v => v.UniqueId == command.CurrentVariableUniqueId));
                if (picker.ShowDialog(Owner) == DialogResult.OK)
                {
                    result = new SelectVariableResult(variables[picker.List.SelectedIndex]);
                }
            }
        }
    }

    /// <summary>The dialog of the variable picker.</summary>
    public class VariablePicker : Form
    {
        public VariablePicker(IEnumerable<VariableDescriptor> variables)
        {
            Text = "Выбор переменной";
            ClientSize = new Size(300, 320);
            StartPosition = FormStartPosition.CenterParent;
            List = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            List.Items.AddRange(variables.Select(variable => (object)(variable.Name ?? "")).ToArray());
            List.DoubleClick += (sender, e) => DialogResult = DialogResult.OK;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(List);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ListBox List { get; }
    }
}

/*
 * Creates the toolbar commands that add and remove variables of a slave device. Each click asks
 * the presenter to change the device view model that the bound view holds at the moment of the
 * click. An expected refusal becomes a warning command for the injected processor. Any other
 * exception is shown in an error message box, with the view as owner when it is a window.
 */
namespace MasterModbus.Presentation.Details
{
    using System;

    using CommandProcessor;
    using MasterModbus.Application;
    using MasterModbus.Presentation.Adapters;
    using MasterModbus.Presentation.Properties;

    using Nevron.UI.WinForm.Controls;

    using Jalmenex.ExternalInterfaces;

    using ProgramRelayFbd.Messages.Commands;

    using MVP;

    using Command = Nevron.UI.WinForm.Controls.NCommand;

    internal sealed class ToolbarCommandFactory
    {
        /// <summary>
        /// Receives only the warning commands for refused additions and removals; other errors
        /// bypass it.
        /// </summary>
        private readonly ICommandProcessor _logicCommandProcessor;

        public ToolbarCommandFactory(ICommandProcessor logicCommandProcessor)
        {
            _logicCommandProcessor = logicCommandProcessor;
        }

        /// <summary>
        /// Both arguments are captured by the click handler and used again on every click.
        /// </summary>
        internal Command CreateAddVariableCommand(SlaveDevicePresenter presenter, IBindableView<SlaveDeviceViewModel> bindableView)
        {
            var command = new Command(new NCommandProperties { Text = Resources.AddVariableCommandText })
            {
                Properties =
                    {
                        ImageInfo =
                            {
                                Image = Jalmenex.ExternalInterfaces.Properties.Resources.AddVar_16
                            }
                    }
            };
            command.Click += (sender, args) =>
                             {
                                 try
                                 {
                                     // DeviceViewModel is read when the command is clicked, not
                                     // when it is built, so the command follows later changes to
                                     // the view's model.
                                     presenter.AddNewVariableToDevice(bindableView.DeviceViewModel);
                                 }
                                 catch (VariableCannotAddException exception)
                                 {
                                     _logicCommandProcessor.Handle(DisplayWarningCommand.FromException(exception));
                                 }
                                 catch (Exception exception)
                                 {
                                     // The view becomes the dialog owner only if it implements
                                     // IWin32Window; otherwise the as cast yields null and null is
                                     // passed.
                                     MessageBoxEx.ShowBaseErrorWithDetails(exception, Resources.MasterContextTitle, null, bindableView as System.Windows.Forms.IWin32Window, null);
                                 }
                             };
            return command;
        }

        internal Command CreateRemoveVariableCommand(SlaveDevicePresenter presenter, IBindableView<SlaveDeviceViewModel> bindableView)
        {
            var command = new Command(new NCommandProperties { Text = Resources.RemoveVariableCommandText })
            {
                Properties =
                    {
                        ImageInfo =
                            {
                                Image = Jalmenex.ExternalInterfaces.Properties.Resources.Delete_16
                            }
                    }
            };
            command.Click += (sender, args) =>
                             {
                                 try
                                 {
                                     // Mirrors the add command: the view model is read at click
                                     // time, and a VariableCannotRemoveException becomes a warning
                                     // instead of an error box.
                                     presenter.RemoveVariableFromDevice(bindableView.DeviceViewModel);
                                 }
                                 catch (VariableCannotRemoveException exception)
                                 {
                                     _logicCommandProcessor.Handle(DisplayWarningCommand.FromException(exception));
                                 }
                                 catch (Exception exception)
                                 {
                                     MessageBoxEx.ShowBaseErrorWithDetails(exception, Resources.MasterContextTitle, null, bindableView as System.Windows.Forms.IWin32Window, null);
                                 }
                             };

            return command;
        }
    }
}

// Stand-in for the message boxes, images and exceptions of Jalmenex.ExternalInterfaces, the IDE's plug-in API
// (not in the project), and for the interfaces the plug-ins import from the maker's Jalmenex.General library.
using System;
using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>The IDE's message images.</summary>
    public enum JalmenexSystemImages
    {
        Information,
        Exclamation,
        Error
    }

    /// <summary>The IDE's message box: a WinForms MessageBox with the IDE's images.</summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, JalmenexSystemImages image)
        {
            return MessageBox.Show(owner, text, caption, buttons, ToIcon(image));
        }

        public static DialogResult ShowBaseErrorWithDetails(Exception exception, string caption, string text, IWin32Window owner, string details)
        {
            return MessageBox.Show(owner, $"{text ?? exception.GetBaseException().Message}{Environment.NewLine}{Environment.NewLine}{details ?? exception.ToString()}",
                caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static MessageBoxIcon ToIcon(JalmenexSystemImages image)
        {
            switch (image)
            {
                case JalmenexSystemImages.Information:
                    return MessageBoxIcon.Information;
                case JalmenexSystemImages.Exclamation:
                    return MessageBoxIcon.Exclamation;
                default:
                    return MessageBoxIcon.Error;
            }
        }
    }

    /// <summary>The device could not be reached.</summary>
    public class DeviceOfflineException : Exception
    {
        public DeviceOfflineException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The host does not implement the interface <typeparamref name="T"/> that a module needs.</summary>
    public class NotImplementInterfaceException<T> : Exception
    {
        public NotImplementInterfaceException()
            : base($"The host does not implement {typeof(T).FullName}.")
        {
        }
    }

    /// <summary>A device clock's date and time with its time zone.</summary>
    public class RealDateTime
    {
        public RealDateTime(DateTime date, TimeZoneInfo timeZone)
        {
            Date = date;
            TimeZone = timeZone;
        }

        public DateTime Date { get; }

        public TimeZoneInfo TimeZone { get; }
    }
}

namespace Jalmenex.ExternalInterfaces.BoundaryObjects
{
    /// <summary>The device a model is created for.</summary>
    public class DeviceInfo
    {
        public DeviceInfo(Guid uniqueId)
        {
            UniqueId = uniqueId;
        }

        public Guid UniqueId { get; }
    }
}

namespace Jalmenex.General
{
    /// <summary>The host shows a message to the user.</summary>
    public interface IShowingMessage
    {
        void ShowMessage(string messageText, MessageBoxButtons buttons, Jalmenex.ExternalInterfaces.JalmenexSystemImages image);
    }
}

namespace Jalmenex.General.Interfaces
{
    /// <summary>A node container told by the host when its node is selected and left.</summary>
    public interface IActivatedView
    {
        void OnActivatedView();

        void OnDeactivatedView();
    }
}

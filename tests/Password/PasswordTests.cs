/*
 * Drives the password panel through HostRun against an in-memory Device, then checks which control
 * it shows, the messages the host collects and the password the device ends up with. Each test
 * starts a host on the "PasswordView" node, types into and clicks controls found by name, and
 * asserts on run.Shown, run.Host.Messages and the Device. SetPassword takes the new password first
 * and the current one second. A wrong current password throws CryptographicException, so several
 * tests end by calling it with the expected password to prove what is stored.
 */
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using JalmenexHost;
using PasswordModule.PresentationLayer;
using Xunit;

namespace Tests.Password
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel with each other, so these WinForms
    /// hosts do not overlap with other classes in the "WinForms" collection.
    /// </summary>
    [Collection("WinForms")]
    public class PasswordTests
    {
        private static HostRun Start(Device device) => new HostRun("PasswordView", device);

        /// <summary>
        /// Sets a first password with an empty current password, so the test starts from a
        /// protected device.
        /// </summary>
        private static Device DeviceWithPassword(string password)
        {
            var device = new Device();
            device.SetPassword(password, string.Empty);
            return device;
        }

        [Fact]
        public void HostShowsPasswordNodeWithItsPanel()
        {
            using (var run = Start(new Device()))
            {
                Assert.Equal("Пароль", run.Node.Text);
                Assert.True(run.Content.Visible);
                Assert.Contains(run.All.OfType<Label>(), label => label.Visible && label.Text.StartsWith("Использование пароля"));
            }
        }

        [Theory]
        [InlineData(false, typeof(NewPasswordControl))]
        [InlineData(true, typeof(ChangePasswordView))]
        public void PanelShowsTheControlForTheDevicePasswordState(bool protectedDevice, System.Type expected)
        {
            using (var run = Start(protectedDevice ? DeviceWithPassword("1") : new Device()))
            {
                Assert.IsType(expected, run.Shown);
            }
        }

        [Fact]
        public void FirstPasswordIsWrittenToTheDevice()
        {
            var device = new Device();
            using (var run = Start(device))
            {
                run.Type("NewPasswordBox", "secret");
                run.Type("ConfirmPasswordBox", "secret");
                run.Click("WriteButton");

                // The write must leave the device protected and switch the panel to the change
                // view. The closing SetPassword throws unless "secret" is what was stored.
                Assert.False(device.IsNotPasswordProtected());
                Assert.IsType<ChangePasswordView>(run.Shown);
                Assert.Equal(new[] { "Пароль задан" }, run.Host.Messages);
                device.SetPassword(string.Empty, "secret");
            }
        }

        [Fact]
        public void PasswordIsChangedWithTheRightOldPassword()
        {
            var device = DeviceWithPassword("old");
            using (var run = Start(device))
            {
                run.Type("OldPasswordBox", "old");
                run.Type("NewPasswordBox", "new");
                run.Type("ConfirmPasswordBox", "new");
                run.Click("ChangeButton");

                Assert.Equal(new[] { "Новый пароль записан в устройство." }, run.Host.Messages);
                // The replaced password no longer matches, and the closing call with "new"
                // succeeds only if the change was written.
                Assert.Throws<CryptographicException>(() => device.SetPassword(string.Empty, "old"));
                device.SetPassword(string.Empty, "new");
            }
        }

        [Fact]
        public void WrongOldPasswordIsReportedAndLeavesThePassword()
        {
            var device = DeviceWithPassword("old");
            using (var run = Start(device))
            {
                run.Type("OldPasswordBox", "wrong");
                run.Type("NewPasswordBox", "new");
                run.Type("ConfirmPasswordBox", "new");
                run.Click("ChangeButton");

                // A wrong old password produces exactly one message and clears the old-password
                // box for another attempt. The closing call proves "old" is still stored.
                Assert.StartsWith("Старый пароль введен неверно", run.Host.Messages.Single());
                Assert.Equal(string.Empty, run.Find<TextBox>("OldPasswordBox").Text);
                device.SetPassword(string.Empty, "old");
            }
        }

        [Fact]
        public void PasswordIsReset()
        {
            var device = DeviceWithPassword("old");
            using (var run = Start(device))
            {
                // A reset asks only for the current password. Afterwards the device is unprotected
                // and the panel falls back to the first-password control.
                run.Type("ResetPasswordBox", "old");
                run.Click("ResetButton");

                Assert.True(device.IsNotPasswordProtected());
                Assert.IsType<NewPasswordControl>(run.Shown);
                Assert.Equal(new[] { "Пароль устройства успешно сброшен." }, run.Host.Messages);
            }
        }

        [Theory]
        [InlineData(false, "a", "b", "Пароли не совпадают.")]
        [InlineData(false, "a", "", "")]
        [InlineData(true, "a", "b", "Пароли не совпадают.")]
        [InlineData(true, "a", "", "")]
        public void MismatchedOrEmptyConfirmationIsFlagged(bool protectedDevice, string newPassword, string confirmation, string error)
        {
            using (var run = Start(protectedDevice ? DeviceWithPassword("old") : new Device()))
            {
                if (protectedDevice)
                {
                    run.Type("OldPasswordBox", "old");
                }
                run.Type("NewPasswordBox", newPassword);
                run.Type("ConfirmPasswordBox", confirmation);

                var view = run.Shown;
                // The ErrorProvider is a non-public instance field of the shown view, so
                // reflection is needed to read the text attached to the confirmation box.
                var errors = (ErrorProvider)view.GetType().GetField("ErrorProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
                // A mismatch sets error text, while an empty confirmation leaves it empty. In both
                // cases the write or change button stays disabled, as the next assert checks.
                Assert.Equal(error, errors.GetError(run.Find<TextBox>("ConfirmPasswordBox")));
                Assert.False(run.Find<Button>(protectedDevice ? "ChangeButton" : "WriteButton").Enabled);
            }
        }

        [Fact]
        public void OfflineDeviceShowsRetryWhichChecksAgain()
        {
            // Starting offline shows the retry control. Bringing the device back and clicking
            // retry runs the check again, and it then finds no password.
            var device = new Device { Offline = true };
            using (var run = Start(device))
            {
                Assert.IsType<RetryPasswordCheckControl>(run.Shown);

                device.Offline = false;
                run.Click("RetryButton");

                Assert.IsType<NewPasswordControl>(run.Shown);
            }
        }

        [Fact]
        public void OfflineDeviceRefusesTheWriteWithAMessage()
        {
            var device = new Device();
            using (var run = Start(device))
            {
                // The device goes offline only after the panel has loaded, so the first-password
                // control is shown but the write fails. The button stays enabled for another try.
                device.Offline = true;
                run.Type("NewPasswordBox", "secret");
                run.Type("ConfirmPasswordBox", "secret");
                run.Click("WriteButton");

                Assert.StartsWith("Не удалось записать новый пароль", run.Host.Messages.Single());
                Assert.True(run.Find<Button>("WriteButton").Enabled);
            }
        }
    }
}

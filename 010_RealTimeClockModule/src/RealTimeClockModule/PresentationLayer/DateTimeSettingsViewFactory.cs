/*
 * Builds a new DateTimeSettingsView on each call, handing it the given presenter.
 */
using RealTimeClockModule.ApplicationLayer;

namespace RealTimeClockModule.PresentationLayer
{
    public class DateTimeSettingsViewFactory : IDateTimeSettingsViewFactory
    {
        public IDateTimeSettingsView CreateDateTimeSettingsView(DateTimeSettingsPresenter presenter) => new DateTimeSettingsView(presenter);
    }
}

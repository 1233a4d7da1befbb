/*
 * Creates a view bound to the presenter that will drive it.
 */
namespace RealTimeClockModule.ApplicationLayer
{
    public interface IDateTimeSettingsViewFactory
    {
        IDateTimeSettingsView CreateDateTimeSettingsView(DateTimeSettingsPresenter presenter);
    }
}

namespace MasterModbus.Presentation.MVP
{
    /// <summary>
    /// Представление, привязанное к модели представления устройства.
    /// </summary>
    public interface IBindableView<T>
    {
        T DeviceViewModel { get; set; }
    }
}

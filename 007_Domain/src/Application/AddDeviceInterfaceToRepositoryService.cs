/*
 * Copies the interface descriptions reported by the output adapter into an interface repository,
 * turning each one into an interface model built from its name, maximum device count and display
 * name.
 */
namespace MasterModbus.Application
{
    using System.Linq;
    using Data;
    using Domain;

    internal sealed class AddDeviceInterfaceToRepositoryService
    {
        private readonly IOutputAdapter _logicContextAdapter;

        internal AddDeviceInterfaceToRepositoryService(IOutputAdapter logicContextAdapter)
        {
            this._logicContextAdapter = logicContextAdapter;
        }

        public void AddTo(InterfaceRepository interfaceRepository)
        {
            foreach (var item in
                this._logicContextAdapter.GetInterfaceDescriptions()
                    .Select(item => new InterfaceModel(item.Name, item.MaxDeviceCount, item.DisplayName)))
            {
                // InterfaceRepository.Store uses Dictionary.Add, so a name that is already stored
                // makes it throw.
                interfaceRepository.Store(item);
            }
        }
    }
}

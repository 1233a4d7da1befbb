/*
 * In-memory store of interface models keyed by unique name. Store throws on a repeated name
 * because it uses Dictionary.Add, and GetAll returns the dictionary's live value collection.
 */
namespace MasterModbus.Data
{
    using System.Collections.Generic;
    using Domain;

    internal sealed class InterfaceRepository : IInterfaceRepository
    {
        private readonly Dictionary<string, InterfaceModel> _interfaces;

        public InterfaceRepository()
        {
            this._interfaces = new Dictionary<string, InterfaceModel>();
        }

        public IEnumerable<InterfaceModel> GetAll()
        {
            return this._interfaces.Values;
        }

        public void Store(InterfaceModel aggregate)
        {
            this._interfaces.Add(aggregate.UniqueName, aggregate);
        }
    }
}

/*
 * In-memory store of variable models keyed by unique id. Lookups return null for an unknown id,
 * Add throws on a repeated id, and GetAll exposes the live value collection.
 */
namespace MasterModbus.Data
{
    using System;
    using System.Collections.Generic;
    using Domain;

    internal sealed class VariableModelRepository : IVariableModelRepository
    {
        private readonly Dictionary<Guid, VariableModel> _models = new Dictionary<Guid, VariableModel>();

        public VariableModel GetByUniqueId(Guid modelUniqueId)
        {
            return this._models.TryGetValue(modelUniqueId, out var loadedModel) ? loadedModel : null;
        }

        public void Add(VariableModel model)
        {            
            this._models.Add(model.UniqueId, model);
        }

        public void RemoveByUniqueId(Guid variableUniqueId)
        {
            if (variableUniqueId == default)
            {
                throw new ArgumentNullException(nameof(variableUniqueId));
            }

            // Removing an absent id does nothing; only Guid.Empty throws.
            this._models.Remove(variableUniqueId);
        }

        public IEnumerable<VariableModel> GetAll()
        {
            return this._models.Values;
        }
    }
}
